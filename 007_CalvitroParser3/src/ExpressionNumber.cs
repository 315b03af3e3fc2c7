/*
 * Leaf node holding an already parsed numeric constant together with how it was written (hex,
 * exponent, type suffix), so it can be printed back in the same form.
 */
using System;

namespace Calvitro.Parser3
{
    #region Number

    [Serializable]
    public class ExpressionNumber : IExpression
    {
        private object m_value;
        private bool m_isHexString;
        private bool m_isExponent;
        private NumberType m_numberTypeSuffix;

        /// <summary>
        /// Returns the stored value; the executer is not used.
        /// </summary>
        public object Execute(IExpressionExecuter expressionExecuter)
        {
            return m_value;
        }

        public Type ValueType
        {
            get
            {
                // This is the runtime type of the boxed value, such as Int32 for 10 or UInt32 for
                // 3000000000 as read by the number creator.
                return m_value.GetType();
            }
        }

        public bool IsConstant
        {
            get { return true; }
        }

        public IExpression[] SubExpressions
        {
            get { return new IExpression[0]; }
        }

        /// <summary>
        /// A leaf has no children to replace.
        /// </summary>
        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            throw new Exception("Kein Ausdruck zuweisbar");
        }


        public IExpression Clone(IExpressionCloneService service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");
            }
            // Cloning goes through the service, which receives CreateClone as the factory.
            return service.Clone(this, CreateClone);
        }

        private IExpression CreateClone(IExpressionCloneService service)
        {
            return new ExpressionNumber(m_value, m_isHexString, m_isExponent, m_numberTypeSuffix);
        }


        public ExpressionNumber(object value, bool isHexString, bool isExponent, NumberType numberTypeSuffix)
        {
            m_value = value;
            m_isHexString = isHexString;
            m_isExponent = isExponent;
            m_numberTypeSuffix = numberTypeSuffix;
        }

        public override string ToString()
        {
            return m_value.ToString();
        }

        /// <summary>
        /// Rebuilds the literal text. With marker "0x", the value 255 in hex form becomes "0xff"
        /// plus any suffix. Exponent values use the "e" format and all other values the default
        /// format, both through the settings' provider.
        /// </summary>
        public string ToString(ParserSettings settings)
        {
            string s = "";
            if (m_numberTypeSuffix != NumberType.None)
            {
                s = settings.GetNumberSuffix(m_numberTypeSuffix);
            }

            if (m_isHexString)
            {
                return string.Format("{0}{1:x}{2}", settings.HexMarker, m_value, s);
            }

            if (m_isExponent)
            {
                return string.Format(settings.FormatProvider, "{0:e}{1}", m_value, s);
            }

            return string.Format(settings.FormatProvider, "{0}{1}", m_value, s);

        }

        /// <summary>
        /// The node is already constant, so there is nothing to fold.
        /// </summary>
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            return this;
        }
    }

    #endregion
}
