/*
 * Lazily builds a single NHibernate session factory from the default configuration on first use,
 * then opens a new session from it on each call.
 */
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Context;

namespace PSAdmin.Data
{
    public class NHibernateHelper
    {
        private static ISessionFactory _sessionFactory;
        private static readonly object _lock = new object();

        private static ISessionFactory SessionFactory
        {
            get
            {
                // The lock is taken on every read, so two first callers cannot both build a
                // factory; later calls just get the cached one.
                lock (_lock)
                {
                    if (_sessionFactory == null)
                    {
                        var configuration = new Configuration();
                        configuration.Configure();
                        _sessionFactory = configuration.BuildSessionFactory();
                    }
                    return _sessionFactory;
                }
            }
        }

        public static ISession OpenSession()
        {
            
            return SessionFactory.OpenSession();
        }
    }
}
