/*
 * Stores, reads and removes values in the ASP.NET session of the current HTTP request, so it works
 * only while HttpContext.Current has a session.
 */
using System.Web;
using PSAdmin.Core.Interfaces;
using System.Collections.Generic;
namespace PSAdmin.Web.Infrastructure
{
    public class HttpSessionStore : ISessionStore
    {
        #region ISessionStore Members

        public void Delete(string key)
        {
            HttpContext.Current.Session.Remove(key);
        }

        public T Get<T>(string key)
        {
            // A missing key yields null; for a value type T that cast throws.
            return (T) HttpContext.Current.Session[key];
        }

        public void Store<T>(string key, T value)
        {
            HttpContext.Current.Session[key] = value;
        }

        #endregion
    }
}
