using System;
using System.Collections.Generic;

namespace Calvitro.Gui.Wpf.Controls
{
    public static class ServiceRegistry
    {
        public static IServiceRegistry Create()
        {
            return new ServiceRegistryImpl();
        }

        /// <summary>
        /// A null service is not registered.
        /// </summary>
        public static void RegisterNullChecked<T>(IServiceRegistry registry, T service)
        {
            // Registering null would make GetService return null for this type and hide the
            // services registered earlier under it.
            if (service != null)
            {
                registry.Register<T>(service);
            }
        }

        /// <summary>
        /// Services are kept per type; the service registered last under a type is returned.
        /// </summary>
        private class ServiceRegistryImpl : IServiceRegistry
        {
            private readonly Dictionary<Type, List<object>> m_services = new Dictionary<Type, List<object>>();

            public object GetService(Type serviceType)
            {
                // Unregister leaves an empty list in the dictionary, hence the Count check.
                if (m_services.TryGetValue(serviceType, out List<object> list) && list.Count > 0)
                {
                    // The last registered service wins. An earlier one comes back once the later
                    // one is unregistered.
                    return list[list.Count - 1];
                }
                return null;
            }

            public void Register<T>(T service)
            {
                // The key is the static type T, not the runtime type. A service registered as a
                // derived type is not found under its base type.
                if (!m_services.TryGetValue(typeof(T), out List<object> list))
                {
                    m_services[typeof(T)] = list = new List<object>();
                }
                list.Add(service);
            }

            public bool Unregister<T>(T service)
            {
                // List.Remove takes out only the first equal entry, so a service registered twice
                // stays until it is unregistered twice.
                return m_services.TryGetValue(typeof(T), out List<object> list) && list.Remove(service);
            }
        }
    }
}
