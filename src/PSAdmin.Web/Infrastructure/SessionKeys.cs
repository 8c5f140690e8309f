/*
 * Defines a shared constant string used as a session state key.
 */
using System.Web;

namespace PSAdmin.Web.Infrastructure
{
    public static class SessionKeys
    {
        public const string ConsoleSessionKey = "ConsoleSessionKey";
    }
}
