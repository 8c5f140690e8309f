/*
 * MVC controller factory that builds controllers through the StructureMap container, so their
 * constructor dependencies are injected.
 */
using System;
using System.Web.Mvc;
using System.Web.Routing;
using StructureMap;

namespace PSAdmin.Web.Infrastructure
{
    public class StructureMapControllerFactory : DefaultControllerFactory
    {
        protected override IController GetControllerInstance(RequestContext requestContext, Type controllerType)
        {
            IController controller = null;
            if (controllerType != null)
            {
                try
                {
                    // A resolved instance that is not a Controller becomes null and falls through
                    // to the default factory; container errors are rethrown unchanged.
                    controller = ObjectFactory.GetInstance(controllerType) as Controller;
                }
                catch (StructureMapException)
                {
                    throw;
                }
            }
            
            // A null controllerType also goes to the base factory.
            return controller ?? base.GetControllerInstance(requestContext, controllerType);
        }
    }
}
