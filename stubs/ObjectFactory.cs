// Stand-in for StructureMap 2.6's static ObjectFactory, which StructureMap 4 (the version served)
// no longer has: it keeps one StructureMap 4 Container built from the last Initialize.
using System;
using System.Collections.Generic;

namespace StructureMap
{
    public static class ObjectFactory
    {
        private static Action<ConfigurationExpression> _configure;
        private static Container _container;

        public static void Initialize(Action<ConfigurationExpression> configure)
        {
            _configure = configure;
            _container = new Container(configure);
        }

        /// <summary>
        /// Throws away every instance built so far and builds the container again from the last
        /// Initialize.
        /// </summary>
        public static void ResetDefaults()
        {
            var old = _container;
            _container = new Container(_configure);
            old.Dispose();
        }

        public static T GetInstance<T>()
        {
            return _container.GetInstance<T>();
        }

        public static object GetInstance(Type pluginType)
        {
            return _container.GetInstance(pluginType);
        }

        public static IEnumerable<T> GetAllInstances<T>()
        {
            return _container.GetAllInstances<T>();
        }
    }
}
