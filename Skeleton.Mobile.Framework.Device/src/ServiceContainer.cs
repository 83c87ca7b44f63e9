using System;
using System.Collections.Generic;

namespace Skeleton.Mobile.Framework.Device
{
    /// <summary>
    /// Keeps one instance per service type; a type that was not registered is created on first use.
    /// </summary>
    public class ServiceContainer
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void RegisterService<T>(T service)
        {
            lock (services)
            {
                services[typeof(T)] = service;
            }
        }

        public T ResolveService<T>()
        {
            lock (services)
            {
                if (!services.TryGetValue(typeof(T), out object service))
                {
                    service = Activator.CreateInstance(typeof(T));
                    services[typeof(T)] = service;
                }

                return (T)service;
            }
        }
    }
}
