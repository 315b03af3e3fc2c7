/*
 * Represents reading a named property from the value of a base expression, or a static property
 * when the base is a type reference. Property lookup goes through System.ComponentModel: the
 * static GetProperties helper lists the candidates for the base expression's ValueType, and
 * GetPropertyDescriptor picks the first one whose name matches exactly. The descriptor it finds is
 * cached together with the type it was found for. Lookup and evaluation failures are not thrown;
 * they are stored on the executer's Exception, and callers check that property after each step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Calvitro.Parser3
{
    /// <summary>
    /// ein Eigenschaft
    /// </summary>
    [Serializable]
    public class ExpressionProperty : IExpression
    {
        /// <summary>
        /// When this is an ExpressionTypeReference, the property is read statically and the base is
        /// never executed.
        /// </summary>
        private IExpression m_baseExpression;
        private string m_propertyName;

        /// <summary>
        /// ermittelt den Namen der Eigenschaft
        /// </summary>
        public String PropertyName
        {
            get { return m_propertyName; }
        }

        /// <summary>
        /// Not serialized, so a deserialized node looks the property up again on first use.
        /// </summary>
        [NonSerialized]
        private PropertyDescriptor m_propertyDescriptorCache;
        /// <summary>
        /// Records the base ValueType the cached descriptor belongs to; a different type causes a
        /// fresh search.
        /// </summary>
        [NonSerialized]
        private Type m_propertyDescriptorChacheType;
        private PropertyDescriptor GetPropertyDescriptor(IExpressionExecuter expressionExecuter)
        {
            // Each call evaluates m_baseExpression.ValueType, which for nested property nodes
            // triggers their own lookups.
            if (m_propertyDescriptorCache != null && m_propertyDescriptorChacheType == m_baseExpression.ValueType) return m_propertyDescriptorCache;

            m_propertyDescriptorChacheType = m_baseExpression.ValueType;
            foreach (PropertyDescriptor pPropertyDescriptor in GetProperties(m_baseExpression, expressionExecuter))
            {
                // Name matching is ordinal and case-sensitive, and the first matching descriptor
                // wins.
                if (pPropertyDescriptor.Name == m_propertyName)
                {
                    m_propertyDescriptorCache = ((PropertyDescriptor)pPropertyDescriptor);
                    return m_propertyDescriptorCache;
                }
            }
            // The ?. keeps the message from throwing when the base has no known type.
            expressionExecuter.Exception = new Exception(String.Format("Die Eigenschaft {0} vom Typ {1} konnte nicht gefunden werden", m_propertyName, m_baseExpression.ValueType?.Name));
            return null;
        }

        /// <summary>
        /// ermittelt die Klasse, die diese Eigenschaft enthält
        /// </summary>
        public IExpression ComponentExpression
        {
            get { return m_baseExpression; }
        }

        /// <summary>
        /// führt den Ausdruck aus
        /// </summary>
        /// <returns>Ergebnis</returns>
        public Object Execute(IExpressionExecuter expressionExecuter)
        {
            PropertyDescriptor pPropertyDescriptor = this.GetPropertyDescriptor(expressionExecuter);
            if (expressionExecuter.Exception != null) return null;
            if (pPropertyDescriptor == null)
            {
                expressionExecuter.Exception = new Exception(String.Format("die Eigenschaft {0} von {1} konnte nicht gefunden werden", m_propertyName, m_baseExpression));
                return null;
            }

            if (expressionExecuter.Exception != null) return null;
            // Static access reads with a null instance and skips executing the base, because
            // ExpressionTypeReference.Execute records an error.
            if (m_baseExpression is ExpressionTypeReference)
                return pPropertyDescriptor.GetValue(null);

            Object instance = m_baseExpression.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null) return null;
            if (instance != null)
            {
                // A custom type descriptor may name a different owner object for the property. The
                // read is redirected to that owner only if the owner's type is the instance's type
                // or derives from it; any other owner is ignored.
                TypeDescriptionProvider typeDescriptionProvider = TypeDescriptor.GetProvider(instance);
                if (typeDescriptionProvider != null)
                {
                    ICustomTypeDescriptor descriptors = typeDescriptionProvider.GetTypeDescriptor(instance);
                    if (descriptors != null)
                    {
                        object owner = descriptors.GetPropertyOwner(pPropertyDescriptor);
                        if (owner != null && instance.GetType().IsAssignableFrom(owner.GetType()))
                            instance = owner;
                    }
                }

                return pPropertyDescriptor.GetValue(instance);
            }
            else
            {
                // A null base value is reported as a NullReferenceException carrying the base
                // expression's text.
                expressionExecuter.Exception = new NullReferenceException(String.Format("die Instanz {0} ist null", m_baseExpression.ToString(new ParserSettings())));
                return null;
            }
        }

        /// <summary>
        /// ermittelt den Typ des Rückgabewertes
        /// </summary>
        /// <returns>Typ</returns>
        public Type ValueType
        {
            get
            { 
                // Lookup errors land on a throwaway executer and are discarded, so callers only
                // see a null type.
                PropertyDescriptor pPropertyDescriptor = this.GetPropertyDescriptor(ExpressionExecuter.Create());
                return pPropertyDescriptor?.PropertyType;
            }
        }

        /// <summary>
        /// frägt ab, ob der Ausdruck konstant ist
        /// </summary>
        public Boolean IsConstant
        {
            // A base that is a type reference counts as constant, so static properties are folded
            // by Optimize.
            get { return m_baseExpression.IsConstant; }
        }

        /// <summary>
        /// ermittelt die Unterausdrücke
        /// </summary>
        public IExpression[] SubExpressions
        {
            // A new one-element array is built on each call, so writing into it does not change
            // this node; SetSubExpression is needed for that.
            get { return new IExpression[] { m_baseExpression }; }
        }

        /// <summary>
        /// setzt einen Unterausdruck
        /// </summary>
        /// <param name="index">Index des Unterausdrucks</param>
        /// <param name="expression">Ausdruck, der gesetzt werden soll</param>
        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            if (index != 0) throw new ArgumentException("Ungültiger Index");

            m_baseExpression = expression;
            return;
        }

        /// <summary>
        /// erzeugt eine eigenständige Kopie des Ausdrucks
        /// </summary>
        /// <returns>Ausdruck</returns>
        public IExpression Clone(IExpressionCloneService service)
        {
            if (service == null) throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");
            return service.Clone(this, CreateClone);
        }

        private IExpression CreateClone(IExpressionCloneService service)
        {
            // The copy deep-clones the base and starts with an empty descriptor cache.
            return new ExpressionProperty(m_baseExpression.Clone(service), m_propertyName);
        }

        /// <summary>
        /// erzeugt eine lesbare Repräsentation des Ausdrucks
        /// </summary>
        /// <returns>lesbare Repräsentation</returns>
        public String ToString(ParserSettings settings)
        {
            return String.Format("{0}{2}{1}", m_baseExpression.ToString(settings), m_propertyName, settings.MemberSeperator);
        }

        override public String ToString()
        {
            // Unlike ToString(settings), this always joins with '.', whatever the settings' member
            // separator is.
            return String.Format("{0}.{1}", m_baseExpression, m_propertyName);
        }

        /// <summary>
        /// optimiert diesen Ausdruck
        /// </summary>
        /// <param name="expressionExecuter">ExpressionExecuter, den der Ausdruck falls nötig verwenden kann</param>
        /// <returns>optimierter Ausdruck</returns>
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            if (this.IsConstant)
            {
                Object value = this.Execute(expressionExecuter);
                // When evaluation fails, the node is returned unchanged instead of being folded.
                if (expressionExecuter.Exception != null) return this;
                // The folded value is typed with the descriptor's PropertyType, not the runtime
                // type of the value.
                return new ExpressionValue(value, this.GetPropertyDescriptor(expressionExecuter).PropertyType);
            }
            return new ExpressionProperty(m_baseExpression.Optimize(expressionExecuter), m_propertyName);
        }

        /// <summary>
        /// erstellt eine Instanz der Klasse
        /// </summary>
        /// <param name="baseExpression">Basisausdruck der ein Property.Objekt ist</param>
        /// <param name="propertyName">Anzeigename der Eigenschaft</param>
        public ExpressionProperty(IExpression baseExpression, String propertyName)
        {
            m_baseExpression = baseExpression;
            m_propertyName = propertyName;
        }

        /// <summary>
        /// ermittelt die Properties eines Ausdruckes
        /// </summary>
        /// <param name="baseExpression">Ausdruck</param>
        /// <returns>Properties</returns>
        public static System.Collections.IEnumerable GetProperties(IExpression baseExpression, IExpressionExecuter expressionExecuter)
        {
            // Type references list only public static properties, found by plain reflection.
            if (baseExpression is ExpressionTypeReference)
            {
                List<PropertyDescriptor> result = new List<PropertyDescriptor>();
                foreach (PropertyInfo pPropertyInfo in baseExpression.ValueType.GetProperties(BindingFlags.Static | BindingFlags.Public))
                {
                    result.Add(new ReflectionPropertyDescriptor(pPropertyInfo));
                }
                return result;
            }

            // A base without a known type yields an empty list and records a
            // NullReferenceException on the executer.
            if (baseExpression.ValueType == null)
            {
                expressionExecuter.Exception = new NullReferenceException();
                return Enumerable.Empty<Object>();
            }
            // Properties inherited from base interfaces are collected by walking the interface
            // graph. The HashSet visits an interface reached through several paths only once, and
            // a name already collected is not added again, so for IC : IA, IB with Name on both,
            // only the first Name found is kept.
            if (baseExpression.ValueType.IsInterface)
            {
                List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
                //rekursive interfaces auch auslesen
                Stack<Type> types = new Stack<Type>();
                types.Push(baseExpression.ValueType);
                HashSet<Type> typesToCheck = new HashSet<Type>();
                typesToCheck.Add(baseExpression.ValueType);
                while (types.Count > 0)
                {
                    Type currentType = types.Pop();
                    foreach (PropertyDescriptor propDescr in TypeDescriptor.GetProperties(currentType))
                    {
                        if (!properties.Any(item => item.Name == propDescr.Name)) properties.Add(propDescr);
                    }
                    foreach (Type pType in currentType.GetInterfaces())
                    {
                        if (!typesToCheck.Contains(pType))
                        {
                            typesToCheck.Add(pType);
                            types.Push(pType);
                        }
                    }
                }
                return properties;
            }
            else return TypeDescriptor.GetProperties(baseExpression.ValueType);
        }
    }
}
