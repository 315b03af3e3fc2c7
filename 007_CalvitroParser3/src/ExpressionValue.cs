/*
 * Holds a literal value and its declared type as a leaf of the expression tree. Execute returns
 * the stored value, and the node is always constant, has no children and optimizes to itself. The
 * Type object is not serialized; its assembly-qualified name is stored instead and turned back
 * into a Type lazily by ValueType through SerialisationHelper. OnDeserialization fills in the name
 * from the value when none was stored. ToString(settings) writes numbers with the settings' suffix
 * and format provider, booleans translated, strings inside the settings' string character, and
 * other values through their TypeConverter; equality and hash code depend only on the stored
 * value.
 */
using System;

namespace Calvitro.Parser3
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public class ExpressionValue : IExpression, System.Runtime.Serialization.IDeserializationCallback
    {
		#region fields

		/// <summary>
		/// May be null when the node is created with an explicit type.
		/// </summary>
		private object m_value;
		/// <summary>
		/// Excluded from serialization. It is null after deserialization until ValueType resolves
		/// it from m_valueTypeName.
		/// </summary>
		[NonSerialized()]
		private Type m_valueType;
		/// <summary>
		/// The assembly-qualified type name. This is the part of the type that survives
		/// serialization.
		/// </summary>
		private string m_valueTypeName;

		#endregion

		#region IExpression Members

		/// <summary>
		/// 
		/// </summary>
		/// <param name="expressionExecuter"></param>
		/// <returns></returns>
		public object Execute(IExpressionExecuter expressionExecuter)
        {
            return m_value;
        }

		/// <summary>
		/// 
		/// </summary>
		public Type ValueType
        {
            get 
            {
				// A missing Type is resolved from the stored name. When the Type is present, the
				// name is refreshed from it.
				if (m_valueType == null)
				{
					if (!string.IsNullOrEmpty(m_valueTypeName))
					{
						m_valueType = SerialisationHelper.GetType(m_valueTypeName);
					}
				}
				else
				{
					m_valueTypeName = m_valueType.AssemblyQualifiedName;
				} 

				// Fallback order: the declared type, then the runtime type of the value, then
				// object. A null value with no resolvable name therefore reports object.
				if (m_valueType != null)
					return m_valueType;
				if (m_value != null)
					return m_value.GetType();
				return typeof(object);
            }
        }

		/// <summary>
		/// 
		/// </summary>
		public bool IsConstant
        {
            get { return true; }
        }

		/// <summary>
		/// 
		/// </summary>
		public IExpression[] SubExpressions
        {
            get 
            {
                return new IExpression[0];
            }
        }

		/// <summary>
		/// 
		/// </summary>
		/// <param name="index"></param>
		/// <param name="expression"></param>
		void IExpression.SetSubExpression(int index, IExpression expression)
		{
			throw new Exception("Kein Ausdruck zuweisbar");
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="service"></param>
		/// <returns></returns>
		public IExpression Clone(IExpressionCloneService service)
        {
			if (service == null)
				throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");
			return service.Clone(this, CreateClone);
        }

        private IExpression CreateClone(IExpressionCloneService service)
        {
			// ValueType is passed rather than the field, so an instance whose Type is not yet
			// resolved still hands the constructor a non-null type.
			return new ExpressionValue(m_value, this.ValueType);
        }

        #endregion

        #region ctor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="value"></param>
        /// <param name="valueType"></param>
        public ExpressionValue(object value, Type valueType)
        {
            m_value = value;
			// A null type is rejected, so a null value can only be stored through this constructor
			// with an explicit type.
			if (valueType == null)
				throw new ArgumentException("ungültiger Typ");
			m_valueType = valueType;
			if(m_valueType != null)
				m_valueTypeName = m_valueType.AssemblyQualifiedName;
		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="value"></param>
        public ExpressionValue(object value)
        {
            m_value = value;
            // The value must not be null, because GetType is called on it directly.
            m_valueType = value.GetType();
            if (m_valueType != null)
                m_valueTypeName = m_valueType.AssemblyQualifiedName;
		}

        #endregion

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			if (m_value == null)
				return string.Empty;
			return m_value.ToString();
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// Nodes of the same class compare by value alone. For example, the value 1 declared as
			// object equals the value 1 declared as int.
			if (obj != null && this.GetType() == obj.GetType())
			{
				return object.Equals(m_value, (obj as ExpressionValue).m_value);
			} 
			return base.Equals(obj);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Matches Equals: a null value hashes to 0, and any other value uses its own hash
			// code.
			return m_value == null ? 0 : m_value.GetHashCode();
		}

        /// <summary>
        /// 
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public string ToString(ParserSettings settings)
        {
            // Each numeric type is tested exactly. A long 5, for example, is written as "5"
            // followed by the Long suffix, using the settings' FormatProvider.
            if (m_value is byte)
                return string.Format(settings.FormatProvider, "{0}{1}", m_value, settings.GetNumberSuffix(NumberType.Byte));
            else if (m_value is sbyte)
                return string.Format(settings.FormatProvider, "{0}{1}", m_value, settings.GetNumberSuffix(NumberType.SByte));
            else if (m_value is ushort)
                return string.Format(settings.FormatProvider, "{0}{1}", m_value, settings.GetNumberSuffix(NumberType.UShort));
            else if (m_value is short)
                return string.Format(settings.FormatProvider, "{0}{1}", m_value, settings.GetNumberSuffix(NumberType.Short));
            else if (m_value is uint)
                return string.Format(settings.FormatProvider, "{0}{1}", m_value, settings.GetNumberSuffix(NumberType.UInt));
            else if (m_value is int)
                return string.Format(settings.FormatProvider, "{0}{1}", m_value, settings.GetNumberSuffix(NumberType.Int));
            else if (m_value is ulong)
                return string.Format(settings.FormatProvider, "{0}{1}", m_value, settings.GetNumberSuffix(NumberType.ULong));
            else if (m_value is long)
                return string.Format(settings.FormatProvider, "{0}{1}", m_value, settings.GetNumberSuffix(NumberType.Long));
            else if (m_value is float)
                return string.Format(settings.FormatProvider, "{0}{1}", m_value, settings.GetNumberSuffix(NumberType.Float));
            else if (m_value is double)
                return string.Format(settings.FormatProvider, "{0}{1}", m_value, settings.GetNumberSuffix(NumberType.Double));
            else if (m_value is decimal)
                return string.Format(settings.FormatProvider, "{0}{1}", m_value, settings.GetNumberSuffix(NumberType.Decimal));
            else if (m_value is bool)
                // return using translation
                return settings.TranslateTo(m_value.ToString(), string.Empty);
			else if (m_value is string)
				return string.Format(settings.FormatProvider, "{1}{0}{1}", m_value, settings.StringChar);
            else if (m_value != null)
            {
                // Other values use the converter for ValueType, which is the declared type rather
                // than the runtime type. The code falls back to ToString when that converter
                // cannot produce a string.
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(this.ValueType);
                if (converter != null)
                {
                    if (converter.CanConvertTo(typeof(string)))
                    {
                        return converter.ConvertTo(m_value, typeof(string)) as string;
                    }
                }

                return m_value.ToString();
            }

            // A null value produces an empty string.
            return string.Empty;
        }

		/// <summary>
		/// 
		/// </summary>
		/// <param name="expressionExecuter"></param>
		/// <returns></returns>
		public IExpression Optimize(IExpressionExecuter expressionExecuter)
		{
			return this;
		}


		#region IDeserializationCallback Members

		/// <summary>
		/// 
		/// </summary>
		/// <param name="sender"></param>
		public void OnDeserialization(object sender)
		{
			// Only a missing name is filled in from the value's runtime type. A stored name is
			// left as it is, and a null value leaves both fields empty.
			if (string.IsNullOrEmpty(m_valueTypeName))
			{
				if (m_value != null)
				{
					m_valueType = m_value.GetType();
					m_valueTypeName = m_valueType.AssemblyQualifiedName;
				}
			}
		}

		#endregion
	}
}
