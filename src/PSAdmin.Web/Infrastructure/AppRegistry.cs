/*
 * Maps the application's interfaces to their implementations for StructureMap. ISession is built
 * on demand from the session factory's current-session context, so it needs a session bound first,
 * as Global does per request and at startup. A scan then registers every IStartUpTask and applies
 * default naming conventions.
 */
using NHibernate;
using PSAdmin.Data.Repositories;
using PSAdmin.Services;
using PSAdmin.Core.Interfaces;
using StructureMap;
using StructureMap.Query;

namespace PSAdmin.Web.Infrastructure
{
    public class AppRegistry : StructureMap.Registry
    {
        public AppRegistry()
        {
            For<ISessionStore>().Use<HttpSessionStore>();	

            For<ISession>().Use("Current session", x =>
                Global.SessionFactory.GetCurrentSession());

            For<IPSScriptRepository>().Use<PSScriptRepository>();
            For<IUserRoleRepository>().Use<UserRoleRepository>();
            For<IUserEventRepository>().Use<UserEventRepository>();


            For<ILoggerService>().Use<Log4NetLoggerService>();
            For<ITemplateService>().Use<NVelocityTemplateService>();
            For<IScriptService>().Use<PSScriptService>();

            // The scan covers the services assembly, this web assembly and the one named
            // "PSAdmin.Extensions".
            Scan(sc =>
                     {
                         sc.Assembly(typeof (NVelocityTemplateService).Assembly);

                         sc.TheCallingAssembly();
                         sc.Assembly("PSAdmin.Extensions");
                         sc.AddAllTypesOf<IStartUpTask>();
                         sc.WithDefaultConventions();

                     });
        }
    }
}
