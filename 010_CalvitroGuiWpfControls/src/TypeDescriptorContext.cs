/*
 * Carries one component instance, one property descriptor and an optional service provider to
 * converters and editors. It offers no container, and it lets every change proceed without any
 * notification.
 */
using System;
using System.ComponentModel;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Context of one property of one component, handed to converters and editors.
    /// </summary>
    public class TypeDescriptorContext : ITypeDescriptorContext
    {
        private readonly object m_instance;
        private readonly PropertyDescriptor m_propertyDescriptor;
        /// <summary>
        /// May be null, in which case every service request returns null.
        /// </summary>
        private readonly IServiceProvider m_serviceProvider;

        public TypeDescriptorContext(object instance, PropertyDescriptor propertyDescriptor, IServiceProvider serviceProvider = null)
        {
            m_instance = instance;
            m_propertyDescriptor = propertyDescriptor;
            m_serviceProvider = serviceProvider;
        }

        public IContainer Container
        {
            // There is no container, so a converter that asks for one gets null.
            get { return null; }
        }

        public object Instance
        {
            get { return m_instance; }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get { return m_propertyDescriptor; }
        }

        public object GetService(Type serviceType)
        {
            return m_serviceProvider?.GetService(serviceType);
        }

        public bool OnComponentChanging()
        {
            // Returning true tells the caller that the change may go ahead.
            return true;
        }

        /// <summary>
        /// The change is not reported anywhere.
        /// </summary>
        public void OnComponentChanged()
        {
        }
    }
}
