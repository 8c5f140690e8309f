/*
 * Base controller that gives derived controllers the console text kept in the session store under
 * one key.
 */
#region

using System.Web.Mvc;
using PSAdmin.Core.Interfaces;

#endregion

namespace PSAdmin.Web.Infrastructure
{
    public class SiteController : Controller
    {
        #region Private Instance Fields
        private ISessionStore _session;
        #endregion

        public SiteController(ISessionStore sessionStore)
        {
            _session = sessionStore;
        }

        protected string CurrentConsole
        {
            get
            {
                string output = _session.Get<string>(SessionKeys.ConsoleSessionKey);
                // A missing or empty entry is stored back as an empty string, so the getter never
                // returns null and later appends start from empty.
                if (string.IsNullOrEmpty(output))
                {
                    output = string.Empty;
                    _session.Store<string>(SessionKeys.ConsoleSessionKey, output);
                }
                return output;
            }
            set
            {
                // Setting replaces the whole text; callers append by reading the text and then
                // writing it back.
                _session.Store<string>(SessionKeys.ConsoleSessionKey, value);
            }
        }
    }
}
