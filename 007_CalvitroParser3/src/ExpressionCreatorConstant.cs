/*
 * Recognises a named constant in formula text one character at a time. The creator starts with a
 * copy of the parser's constants. AddChar accepts a character only if some remaining candidate has
 * it at the current position, appends it, and drops every candidate that no longer matches.
 * IsValid then succeeds if a surviving candidate's name has exactly the typed length, and
 * Expression returns that candidate, so IsValid must succeed before Expression is read. Characters
 * are compared with the parser's StringComparison, so a case-insensitive setting lets "pi" match
 * "Pi".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Calvitro.Parser3
{
    public class ExpressionCreatorConstant : ExpressionCreator
    {
        /// <summary>
        /// Candidates still consistent with the characters typed so far; AddChar shrinks this list
        /// and nothing refills it.
        /// </summary>
        List<IConstant> m_constants;
        StringBuilder m_sb;
        /// <summary>
        /// Source position of the first accepted character, or -1 until one is accepted; IsValid
        /// uses it as the start of the error span.
        /// </summary>
        int m_startPos;

        public override string[] Keywords
        {
            get { return new string[0]; }
        }

        public ExpressionCreatorConstant(Parser parser, IList<IVariable> variables)
            : base(parser, variables)
        {
            m_constants = new List<IConstant>(m_parser.Constants);
            m_sb = new StringBuilder();
            m_startPos = -1;
        }


        /// <summary>
        /// Checks whether any current candidate has c at the next position, which is the current
        /// buffer length, without changing any state. Each character is compared as a one-character
        /// string so that the configured StringComparison applies.
        /// </summary>
        bool AcceptChar(char c)
        {
            int pos = m_sb.Length;
            foreach (IConstant constant in m_constants)
            {
                string name = constant.Name;
                if (name.Length > pos)
                {
                    if (string.Equals(name[pos].ToString(), c.ToString(), m_parser.Setting.StringComparison))
                        return true;
                }
            }
            return false;
        }


        public override bool AddChar(StringEnumerator enumerator)
        {
            char c = enumerator.Current;
            if (!AcceptChar(c))
                return false;
            // Only the first accepted character sets the start position; later calls keep it.
            if (m_startPos < 0)
                m_startPos = enumerator.Position;
            m_sb.Append(c);
            // Index of the character just appended; after "P" and then "i", pos is 1.
            int pos = m_sb.Length - 1;
            // Walks backwards so RemoveAt does not shift entries still to be visited; candidates
            // that are too short, or that differ at pos, are removed.
            for (int i = m_constants.Count - 1; i >= 0; i--)
            {
                string name = m_constants[i].Name;
                if (name.Length > pos)
                {
                    if (string.Equals(name[pos].ToString(), c.ToString(), m_parser.Setting.StringComparison))
                        continue;
                }
                m_constants.RemoveAt(i);
            }
            return true;
        }



        /// <summary>
        /// A candidate whose length equals the buffer length is a complete match, because every
        /// survivor already shares the typed prefix. With Pi and E, typing "P" leaves only Pi, of
        /// length 2, so this returns false; after "Pi" it returns true. An empty buffer returns
        /// false with exc left null.
        /// </summary>
        public override bool IsValid(out FormulaException exc)
        {
            int length = m_sb.Length;
            exc = null;
            foreach (IConstant constant in m_constants)
            {
                if (constant.Name.Length == length)
                {
                    return true;
                }
            }
            if (length > 0)
                exc = new FormulaException(string.Format("Konstante mit den Namen {0} nicht gefunden", m_sb), m_startPos, m_sb.Length);
            return false;
        }

        public override IExpression Expression
        {
            get
            {
                // Returns the first candidate whose length equals the typed length and throws if
                // there is none, which is why IsValid must succeed first.
                int length = m_sb.Length;
                foreach (IConstant v in m_constants)
                {
                    if (v.Name.Length == length)
                        return v;
                }
                throw new Exception("Variable konnte nicht gefunden werden");
            }
        }
        public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
        {
            byOwnSolver = false;
            List<IIntellisenseItem> names = new List<IIntellisenseItem>();
            // Lists every constant of the parser, not the filtered candidates, so the list does
            // not depend on what has been typed.
            foreach (var constant in m_parser.Constants)
            {
                names.Add(new IntellisenseItem(constant.Name, IntellisenseTyp.Constant));
            }
            return names;
        }

        public override IHelpDescriptor HelpDescriptor
        {
            get { return null; }
        }
    }
}
