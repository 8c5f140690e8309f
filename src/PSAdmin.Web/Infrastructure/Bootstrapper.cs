/*
 * Sets up the StructureMap container from AppRegistry and then runs each enabled IStartUpTask the
 * container resolves.
 */
using System.Linq;
using System.Web;
using PSAdmin.Core.Interfaces;
using StructureMap;
using PSAdmin.Web.Infrastructure;

namespace PSAdmin.Web.Infrastructure
{
    public class Bootstrapper : IBootstrapper
    {
        #region Private Instance Fields

        /// <summary>
        /// Static, so it is shared across instances and records whether Restart has already booted
        /// the container.
        /// </summary>
        static bool _hasStarted;

        #endregion

        public void BootstrapStructureMap()
        {
            ObjectFactory.Initialize(x =>
            {
                x.AddRegistry(new AppRegistry());
            });

            // Bounce over any configred objects which need to be executed on startup (database creation etc)
            var startups = ObjectFactory.GetAllInstances<IStartUpTask>().Where(x => x.IsEnabled);
            // Tasks are resolved from the container, so they can run only after the registry is
            // loaded; they run in the order the container returns them.
            foreach (var startup in startups)
            {
                startup.Execute();
            }
        }

        public static void Restart()
        {
            // The first Restart performs the full boot; later calls only reset the container's
            // defaults and do not run the start-up tasks again.
            if(_hasStarted)
            {
                
                ObjectFactory.ResetDefaults();
            }
            else
            {
                Boot();
                _hasStarted = true;
            }
        }


        public static void Boot()
        {
            new Bootstrapper().BootstrapStructureMap();
        }

    }
}
