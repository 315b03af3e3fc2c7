/*
 * Leaf node holding a string constant after unescaping; ToString turns it back into literal source
 * text using the settings' delimiter and escape rules.
 */
using System;
using System.Text;

namespace Calvitro.Parser3
{
    #region Zeichenkette

    [Serializable]
    public class ExpressionString : IExpression
    {
        private string m_value;

        public object Execute(IExpressionExecuter expressionExecuter)
        {
            return m_value;
        }

        public Type ValueType
        {
            get { return typeof(string); }
        }

        public bool IsConstant
        {
            get { return true; }
        }

        public IExpression[] SubExpressions
        {
            get { return new IExpression[0]; }
        }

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
            return service.Clone(this, CreateClone);
        }

        private IExpression CreateClone(IExpressionCloneService service)
        {
            return new ExpressionString(m_value);
        }


        public string ToString(ParserSettings settings)
        {
            // Escapes in a fixed order. Escape characters are doubled first so that later escapes
            // are not doubled again, then string characters are escaped, then each replacement
            // value is written back as the escape character plus its key. With escape \ and
            // delimiter ", the value a"b becomes "a\"b".
            var sb = new StringBuilder(m_value);
            sb = sb.Replace(settings.StringEscapeChar.ToString(), settings.StringEscapeChar + settings.StringEscapeChar.ToString());
            sb = sb.Replace(settings.StringChar.ToString(), settings.StringEscapeChar + settings.StringChar.ToString());
            foreach (var kvp in settings.StringExcapeReplaces)
            {
                sb = sb.Replace(kvp.Value, settings.StringEscapeChar + kvp.Key.ToString());
            }
            return string.Format("{0}{1}{0}", settings.StringChar, sb.ToString());
        }

        public override string ToString()
        {
            // Uses default ParserSettings, so the text may differ from what the active settings
            // would produce.
            return ToString(new ParserSettings());
        }

        public ExpressionString(string value)
        {
            m_value = value;
        }
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            return this;
        }
    }

    #endregion
}
