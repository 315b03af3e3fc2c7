using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;

namespace Calvitro.Parser3
{
    /// <summary>
    /// Supplies a name-only MemberDescriptor, which is needed because the PropertyDescriptor base
    /// constructor requires one.
    /// </summary>
    internal class MyMemberDescriptor : MemberDescriptor
    {
        public MyMemberDescriptor(String name)
            : base(name)
        {
        }
    }
    /// <summary>
    /// Stellt einen PropertyDescriptor auf Basis einer System.Reflection.PropertyInfo bereit
    /// </summary>
    public class ReflectionPropertyDescriptor : PropertyDescriptor
    {

        private PropertyInfo m_prpInfo;

        private AttributeCollection m_attributes;
        /// <summary>
        /// Gibt die Attribute aus
        /// </summary>
        public override AttributeCollection Attributes
        {
            get
            {
                // Built once and cached. The attributes of the property are combined with those
                // declared on its property type, so a type-level Browsable or ReadOnly attribute
                // also applies.
                if (m_attributes == null)
                {
                    List<Attribute> attributes = new List<Attribute>();
                    if (this.m_prpInfo != null)
                    {
                        foreach (Attribute attr in m_prpInfo.GetCustomAttributes(true))
                        {
                            attributes.Add(attr);
                        }
                        if (m_prpInfo.PropertyType != null)
                        {
                            foreach (Attribute attr in m_prpInfo.PropertyType.GetCustomAttributes(true))
                            {
                                attributes.Add(attr);
                            }
                        }
                    }
                    m_attributes = new AttributeCollection(attributes.ToArray());
                }
                return m_attributes;
            }
        }

        /// <summary>
        /// Gibt an, ob der Wert zurückgesetzt werden kann
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        /// <summary>
        /// Der Typ der Komponente
        /// </summary>
        public override Type ComponentType
        {
            get { return this.m_prpInfo.DeclaringType; }
        }

        /// <summary>
        /// Holt den Wert
        /// </summary>
        public override Object GetValue(Object component)
        {
            return this.m_prpInfo.GetValue(component, null);
        }

        /// <summary>
        /// Gibt an, ob die Eigenschaft im Property Grid Angezeigt wird
        /// </summary>
        public override bool IsBrowsable
        {
            get
            {
                foreach (var v in Attributes)
                {
                    if (v is BrowsableAttribute && !(v as BrowsableAttribute).Browsable)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Gibt schreibgeschützt aus 
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                // A property without a setter is always read-only, whatever its attributes say.
                if (!m_prpInfo.CanWrite)
                    return true;

                foreach (var v in Attributes)
                {
                    if (v is ReadOnlyAttribute && (v as ReadOnlyAttribute).IsReadOnly)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Der Typ des PropertyDescriptors
        /// </summary>
        public override Type PropertyType
        {
            get { return this.m_prpInfo.PropertyType; }
        }

        /// <summary>
        /// Setzt den Wert auf Default zurück
        /// </summary>
        public override void ResetValue(object component)
        {

        }

        /// <summary>
        /// Setzt den Wert
        /// </summary>
        public override void SetValue(Object component, Object value)
        {
            m_prpInfo.SetValue(component, value, null);
        }

        /// <summary>
        /// Sagt ob der wert serialsiert werden soll
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        /// <summary>
        /// Initialisiert eine neue Instanz von Calvitro.Parser3.ReflectionPropertyDescriptor
        /// </summary>
        /// <param name="propertyInfo">Die zugrunde liegendenden PropertyInfo</param>
        public ReflectionPropertyDescriptor(PropertyInfo propertyInfo)
            : base(new MyMemberDescriptor(propertyInfo.Name))
        {
            // propertyInfo must not be null, because its Name is read in the base call.
            this.m_prpInfo = propertyInfo;
        }
    }
}
