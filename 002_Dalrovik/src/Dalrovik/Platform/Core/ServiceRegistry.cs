using System;
using System.Collections.Generic;

namespace Dalrovik.Platform.Core
{
    /// <summary>
    /// The platform services, each under the interface it was registered with.
    /// </summary>
    public static class ServiceRegistry
    {
        private static Dictionary<Type, object> s_services = new Dictionary<Type, object>();

        public static void Register<T>(T service) where T : class
        {
            s_services[typeof(T)] = service;
        }

        /// <summary>
        /// Null when no service is registered under T.
        /// </summary>
        public static T GetService<T>() where T : class
        {
            object service;
            s_services.TryGetValue(typeof(T), out service);
            return service as T;
        }
    }
}
