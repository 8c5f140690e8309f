/*
 * Starts the web application: it builds the NHibernate session factory once, registers routes,
 * boots the container and installs a StructureMap controller factory. Each HTTP request opens its
 * own session and binds it to the current-session context on BeginRequest, then unbinds and
 * disposes it on EndRequest. The container's ISession registration reads that bound session, so
 * sessions resolve only while one is bound.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using NHibernate;
using NHibernate.Cfg;
using PSAdmin.Web.Infrastructure;
using StructureMap;
using PSAdmin.Core.Interfaces;
using NHibernate.Context;

namespace PSAdmin.Web
{
    // Note: For instructions on enabling IIS6 or IIS7 classic mode, 
    // visit http://go.microsoft.com/?LinkId=9394801

    public class Global : System.Web.HttpApplication
    {
        /// <summary>
        /// Runs once, when the type is first initialized, before Application_Start uses it.
        /// </summary>
        public static ISessionFactory SessionFactory = CreateSessionFactory();

        private static ILoggerService _logger;

        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");


            // Registered before Default so that a URL such as "Script/Index/Page3" binds page=3;
            // the constraint accepts only digits, so "Page" followed by letters falls through.
            routes.MapRoute("PagedRoute", "{controller}/{action}/Page{page}", null, new {page = @"\d+"});

            routes.MapRoute("Default",                                              // Route name
                            "{controller}/{action}/{id}",                           // URL with parameters
                            new { controller = "Script", action = "Index", id = "" }  // Parameter defaults
                );
        }


        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas(); 

            RegisterRoutes(RouteTable.Routes);

            // Boot runs outside any request, so a session is bound for it by hand; anything it
            // resolves that needs ISession relies on this binding.
            CurrentSessionContext.Bind(SessionFactory.OpenSession());

            Bootstrapper.Boot();
            // Unbind returns the session bound above, which is then disposed so it does not
            // outlive startup.
            CurrentSessionContext.Unbind(SessionFactory).Dispose();

            _logger = ObjectFactory.GetInstance<ILoggerService>();

            ControllerBuilder.Current.SetControllerFactory(new StructureMapControllerFactory());

            _logger.Info("Application Started");
        }

        /// <summary>
        /// 打开和获得SessionContext
        /// </summary>
        /// <returns>返回SessionContext</returns>
        private static ISessionFactory CreateSessionFactory()
        {
            Configuration nhib = new Configuration().Configure();

            // The connection string is chosen by this machine's name, so the configuration needs
            // an entry named after each host the site runs on.
            return nhib.SetProperty("connection.connection_string_name", System.Environment.MachineName).BuildSessionFactory();
        }

        protected Global()
        {
            BeginRequest += (o, e) =>
                                {
                                    var session = SessionFactory.OpenSession();
                                    CurrentSessionContext.Bind(session);
                                };

            EndRequest += (o, e) =>
                              {
                                  // Returns the session bound in BeginRequest for this request
                                  // before it is disposed.
                                  ISession session = CurrentSessionContext.Unbind(SessionFactory);
                                  session.Dispose();
                              };
        }
    }
}
