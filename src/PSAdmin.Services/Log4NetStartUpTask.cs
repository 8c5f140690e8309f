/*
 * Loads log4net settings from log4net.config at the web application root.
 */
using log4net.Config;
using System.IO;
using System.Web;
using PSAdmin.Core.Interfaces;

namespace PSAdmin.Services
{
    public class Log4NetStartUpTask : IStartUpTask
    {
        public bool IsEnabled
        {
            get { return true; }
        }

        public void Execute()
        {
            // This requires a current HTTP request, since the path is mapped through
            // HttpContext.Current.
            XmlConfigurator.Configure(
                   new FileInfo(HttpContext.Current.Server.MapPath("~/log4net.config")));
        }
    }
}
