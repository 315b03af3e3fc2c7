/*
 * Reads a member access that follows an already parsed base expression. A member separator opens
 * the access, and each following character narrows the list of visible properties of the base
 * expression by prefix. AddChar accepts characters as long as at least one candidate still
 * matches. IsValid and Expression then look for a property whose name equals the collected text
 * exactly and build an ExpressionProperty for it. GetProperties drops properties hidden by
 * ParserVisibleAttribute or by an EditorBrowsable state other than Always, and the intellisense
 * list uses the same filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

namespace Calvitro.Parser3
{
    /// <summary>
    /// 
    /// </summary>
    public class ExpressionCreatorProperty : ExpressionCreatorObjectExtender
    {
        #region fields

        /// <summary>
        /// Set by the first separator. A second separator is refused, which ends this creator.
        /// </summary>
        private bool m_hasDot;
        private StringBuilder m_sb;
        /// <summary>
        /// Candidates, filled when the separator is read and narrowed with each name character.
        /// </summary>
        private List<PropertyDescriptor> m_properties;
        private int m_startPos = -1;
        private int m_currentPos = -1;

        #endregion

        /// <summary>
        /// 
        /// </summary>
        public override string[] Keywords
        {
            get { return null; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="enumerator"></param>
        /// <returns></returns>
        public override bool AddChar(StringEnumerator enumerator)
        {
            char c = enumerator.Current;
            if (m_startPos < 0) 
                m_startPos = enumerator.Position;
            m_currentPos = enumerator.Position;

            // Without a base expression or its value type no property can be looked up, so every
            // character is refused.
            if (m_baseExpression == null || m_baseExpression.ValueType == null)
                return false;
            if (c == m_parser.Setting.MemberSeperator)
            {
                if (m_hasDot)
                    // es gibt kein zweites Property mehr
                    return false;
                
                m_hasDot = true;
                m_properties = GetProperties();
                // The separator is accepted only if the base expression has at least one visible
                // property.
                return m_properties.Count > 0;
            }
            
            if (m_hasDot)
            {
                if (m_sb == null)
                    m_sb = new StringBuilder();

                // The length of the name read so far is the index of the character being checked
                // in each candidate name.
                int index = m_sb.Length;

                List<PropertyDescriptor> removes = new List<PropertyDescriptor>();
                // A property is collected for removal when its name is too short or differs at
                // this index. The comparison is plain char equality, so it is case sensitive.
                foreach (var prop in m_properties)
                {
                    string str = prop.Name;
                    if (str.Length > index)
                    {
                        if (c == str[index])
                            continue;
                    }
                    removes.Add(prop);
                }
                // If the character would remove every candidate, it is refused and the candidates
                // stay as they were. For example, with "Length" and "Lines" after "L", an 'x' is
                // refused.
                if (removes.Count == m_properties.Count)
                {
                    // wenn alles verschwindet, muss es einen Fehler geben
                    return false;
                }
                // Removal happens after the loop because the list cannot be changed while foreach
                // is enumerating it.
                foreach (var remove in removes)
                {
                    m_properties.Remove(remove);
                }

                m_sb.Append(c);
                return true;
            }

            else
            {
                // Property nicht über Eigenschaft angehängt
                return false;
            }
        }

        private List<PropertyDescriptor> GetProperties()
        {
            List<PropertyDescriptor> props = new List<PropertyDescriptor>();
			// Properties come from ExpressionProperty.GetProperties, evaluated with a freshly
			// created executer.
			foreach (PropertyDescriptor prop 
				in ExpressionProperty.GetProperties(m_baseExpression, ExpressionExecuter.Create()))
            {
                bool nicht = false;
                // One hiding attribute is enough to skip the property, so the scan stops at the
                // first one found.
                foreach (Attribute attr in prop.Attributes)
                {
                    if (attr is ParserVisibleAttribute)
                    {
                        if ((attr as ParserVisibleAttribute).Visible == false)
                        {
                            nicht = true;
                            break;
                        }
                    }
                    else if (attr is EditorBrowsableAttribute)
                    {
                        if ((attr as EditorBrowsableAttribute).State != EditorBrowsableState.Always)
                        {
                            nicht = true;
                            break;
                        }
                    }
                }
                if (false == nicht)
                {
                    props.Add(prop);
                }
            }
            return props;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="exc"></param>
        /// <returns></returns>
        public override bool IsValid(out FormulaException exc)
        {
            exc = null;
            // m_sb is created on the first name character, so a separator with no name after it is
            // invalid without an error.
            if (m_properties == null || m_sb == null)
                return false;
            string str = m_sb.ToString();
            
            // Prefix matching can leave "Length" for the input "Len". Only an exact name makes the
            // input valid; otherwise the error spans from the first to the latest position.
            foreach (var prop in m_properties)
            {
                if (prop.Name == str)
                {
                    return true;
                }
            }
            exc = new FormulaException(string.Format("Keine Eigenschaft mit dem Namen {0} gefunden", str), m_startPos, m_currentPos - m_startPos + 1);
            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        public override IExpression Expression
        {
            get 
            {
                // Returns null when no candidate matches exactly, which is the same case in which
                // IsValid fails.
                string str = m_sb.ToString();
                foreach (var prop in m_properties)
                {
                    if (prop.Name == str)
                    {
                        return new ExpressionProperty(m_baseExpression, prop.Name);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="byOwnSolver"></param>
        /// <returns></returns>
        public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
        {
            byOwnSolver = false;
            if (m_hasDot)
            {
                // A fresh, unnarrowed property list is built, so all visible properties are
                // offered regardless of the text typed so far.
                var props = GetProperties();
                List<IIntellisenseItem> items = new List<IIntellisenseItem>(props.Count);
                foreach (PropertyDescriptor prop in props)
                {
                    items.Add(new IntellisenseItem(prop.Name, IntellisenseTyp.Property));
                }
                return items;
            }
            else
            {
                return new IIntellisenseItem[0];
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override IHelpDescriptor HelpDescriptor
        {
            get 
            {
                return null;
            }
        }

        #region ctor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="baseExpression"></param>
        /// <param name="parser"></param>
        /// <param name="variables"></param>
        public ExpressionCreatorProperty(IExpression baseExpression, Parser parser, IList<IVariable> variables)
            : base(baseExpression, parser, variables)
        {
        }

        #endregion
    }
}
