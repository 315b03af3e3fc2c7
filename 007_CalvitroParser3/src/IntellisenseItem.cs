/*
 * Completion entry pairing a name with its item kind.
 */
using System;

namespace Calvitro.Parser3
{
    internal class IntellisenseItem : IIntellisenseItem, IComparable<IIntellisenseItem>
    {
        private IntellisenseTyp m_typ;

        private string m_name;

        public IntellisenseTyp Typ
        {
            get { return m_typ; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public IntellisenseItem(string name, IntellisenseTyp typ)
        {
            m_name = name;
            m_typ = typ;
        }


        public override string ToString()
        {
            return string.Format("{0} {1}", m_name, m_typ);
        }

        /// <summary>
        /// Sorts by the numeric value of the kind first, then by name with the culture-sensitive
        /// String.Compare; other must not be null.
        /// </summary>
        public int CompareTo(IIntellisenseItem other)
        {

            var ret = (int)m_typ - (int)other.Typ;
            if (ret != 0)
            {
                return ret;
            }

            return String.Compare(m_name, other.Name);
        }
    }
}
