/*
 * Wraps an existing property descriptor so a grid can show a property of one object as if it
 * belonged to another. Value reads, writes and resets go to the stored base component, whatever
 * component the caller passes. The display name gets an optional prefix and suffix, the category
 * can be replaced, and the property can be forced read-only. The attribute set merges the base
 * descriptor's attributes with the parent's and is built once in the constructor.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;

namespace Calvitro.Gui.Wpf.Controls
{
    class ProxyPropertyDescriptor : PropertyDescriptor
    {
        #region Fields

        private PropertyDescriptor m_basePropertyDescriptor;
        private AttributeCollection m_attributes;
        /// <summary>
        /// Object that every value call is redirected to; the component argument of the overrides
        /// is ignored.
        /// </summary>
        private Object m_baseComponent;
        private string m_präfix;
        private string m_suffix;
        private string m_category;
        private bool m_readOnly;

        #endregion

        #region Constructors

        /// <summary>
        /// Passes no prefix, suffix or category and no forced read-only, so only attribute merging
        /// and value redirection apply.
        /// </summary>
        public ProxyPropertyDescriptor(PropertyDescriptor basePropertyDescriptor, Object baseComponent, IEnumerable<Attribute> parentAttributes)
            : this(basePropertyDescriptor, baseComponent, null, null, null, false, parentAttributes)
        {
        }

        public ProxyPropertyDescriptor(PropertyDescriptor basePropertyDescriptor, Object baseComponent,
                                       string präfix, string suffix, string category, bool readOnly,
                                       IEnumerable parentAttributes)
            : base(new MyMemberDescriptor(basePropertyDescriptor.Name))
        {
            m_basePropertyDescriptor = basePropertyDescriptor;

            // Base attributes come first and are all kept.
            List<Attribute> attributes = new List<Attribute>();

            foreach (var attribute in basePropertyDescriptor.Attributes)
            {
                attributes.Add(attribute as Attribute);
            }

            if (parentAttributes != null)
            {
                foreach (var attributeItem in parentAttributes)
                {
                    Attribute attribute = attributeItem as Attribute;
                    // Parent UIPropertyProxyAttribute and BrowsableAttribute entries are never
                    // inherited, so visibility stays with the base property; items that are not
                    // attributes are dropped.
                    if (attribute != null &&
                        !(attribute is UIPropertyProxyAttribute) &&
                        !(attribute is BrowsableAttribute))
                    {
                        Type attributeType = attribute.GetType();
                        var addAttribute = true;
                        // A parent attribute is skipped when the base descriptor already has one
                        // of the same runtime type, so the property's own setting wins over the
                        // parent's.
                        foreach (var attributeItem2 in basePropertyDescriptor.Attributes)
                        {
                            Attribute attribute2 = attributeItem2 as Attribute;
                            if (attribute2.GetType() == attributeType && Object.Equals(attribute2.TypeId, attribute2.TypeId))
                            {
                                addAttribute = false;
                                break;
                            }
                        }

                        if (addAttribute)
                        {
                            attributes.Add(attribute);
                        }
                    }
                }
            }

            m_attributes = new AttributeCollection(attributes.ToArray()); ;
            m_baseComponent = baseComponent;
            m_präfix = präfix;
            m_suffix = suffix;
            m_category = category;
            m_readOnly = readOnly;
        }

        #endregion

        #region PropertyDescriptor members

        public override TypeConverter Converter { get { return m_basePropertyDescriptor.Converter; } }

       public override string Category
        {
            get
            {
                // A null or empty category falls back to the base one.
                if (string.IsNullOrEmpty(m_category))
                {
                    return m_basePropertyDescriptor.Category;
                }

                return m_category;
            }
        }

        /// <summary>
        /// A null prefix or suffix concatenates as empty; with prefix "Left " and base name "Width"
        /// the grid shows "Left Width".
        /// </summary>
        public override string DisplayName { get { return m_präfix + m_basePropertyDescriptor.DisplayName + m_suffix; } }

        public override object GetEditor(Type editorBaseType)
        {
            return m_basePropertyDescriptor.GetEditor(editorBaseType);
        }

        public override AttributeCollection Attributes { get { return m_attributes; } }

        public override string Description { get { return m_basePropertyDescriptor.Description; } }
        public override bool IsBrowsable { get { return m_basePropertyDescriptor.IsBrowsable; } }
        public override bool IsLocalizable { get { return m_basePropertyDescriptor.IsLocalizable; } }
        public override string Name { get { return m_basePropertyDescriptor.Name; } }

        public override bool CanResetValue(object component) { return m_basePropertyDescriptor.CanResetValue(m_baseComponent); }
        public override Type ComponentType { get { return m_basePropertyDescriptor.ComponentType; } }
        public override object GetValue(object component) { return m_basePropertyDescriptor.GetValue(m_baseComponent); }
        /// <summary>
        /// Forcing read-only can only add a restriction; a read-only base stays read-only when
        /// m_readOnly is false.
        /// </summary>
        public override bool IsReadOnly { get { return m_readOnly || m_basePropertyDescriptor.IsReadOnly; } }
        public override Type PropertyType { get { return m_basePropertyDescriptor.PropertyType; } }
        public override void ResetValue(object component) { m_basePropertyDescriptor.ResetValue(m_baseComponent); }
        public override void SetValue(object component, object value) { m_basePropertyDescriptor.SetValue(m_baseComponent, value); }
        public override bool ShouldSerializeValue(object component)
        { return m_basePropertyDescriptor.ShouldSerializeValue(m_baseComponent); }

        #endregion

        #region MyMemberDescriptor

        /// <summary>
        /// MemberDescriptor is abstract, so this empty subclass exists only to hand the base name
        /// to the PropertyDescriptor constructor.
        /// </summary>
        class MyMemberDescriptor : MemberDescriptor
        {
            public MyMemberDescriptor(string name) : base(name) { }
        }

        #endregion
    }
}
