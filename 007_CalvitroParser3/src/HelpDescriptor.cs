/*
 * Holds help text for a parser item: a name, keywords, short and long descriptions, and an ordered
 * list of paragraphs. Keywords and paragraphs are exposed publicly as mutable lists and, through
 * IHelpDescriptor, as plain enumerables, both backed by the same lists.
 */
using System.Collections.Generic;

namespace Calvitro.Parser3
{
    public class HelpDescriptor : IHelpDescriptor
    {
        string m_name;
        List<string> m_keywords;
        string m_shortDescription;
        string m_description;
        /// <summary>
        /// Starts empty; paragraphs are added only through the list returned by Paragraphs.
        /// </summary>
        List<IParagraph> m_paragraphs = new List<IParagraph>();

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        public List<string> Keywords
        {
            get { return m_keywords; }
        }
        IEnumerable<string> IHelpDescriptor.Keywords
        {
            get { return m_keywords; }
        }
        public string ShortDescription
        {
            get { return m_shortDescription; }
            set { m_shortDescription = value; }
        }
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }
        public List<IParagraph> Paragraphs
        {
            get { return m_paragraphs; }
        }
        IEnumerable<IParagraph> IHelpDescriptor.Paragraphs
        {
            get { return m_paragraphs; }
        }

        public HelpDescriptor(string name, IEnumerable<string> keywords, string shortDescr)
            : this(name, keywords, shortDescr, null)
        {
        }

        public HelpDescriptor(string name, IEnumerable<string> keywords, string shortDescr, string descr)
        {
            m_name = name;
            // Copies the keywords so that later changes to the caller's sequence do not affect the
            // descriptor; a null sequence makes the List constructor throw.
            m_keywords = new List<string>(keywords);
            m_shortDescription = shortDescr;
            m_description = descr;
        }

        public int ParagraphsCount
        {
            get { return m_paragraphs.Count; }
        }
    }
}
