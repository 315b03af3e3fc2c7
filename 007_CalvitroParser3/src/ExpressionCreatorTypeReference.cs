/*
 * Recognizes a type name typed character by character in a formula by narrowing a set of candidate
 * types. A static constructor collects the exported types of every assembly loaded in the current
 * AppDomain once. On its first accepted character, each instance copies the cached types that pass
 * the parser's TypeFilter. Each further character drops the candidates whose name differs at that
 * index. The input is valid once the collected text equals a remaining candidate's Name exactly,
 * and Expression wraps that type in an ExpressionTypeReference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Calvitro.Parser3
{
    public class ExpressionCreatorTypeReference : ExpressionCreator
    {
        private StringBuilder m_sb;
        private List<Type> m_typenListe;
        private int m_currentPos;
        private int m_startPos = -1;

        /// <summary>
        /// Shared by all instances and filled only in the static constructor, so types from
        /// assemblies loaded after first use of this class are never offered.
        /// </summary>
        private static List<Type> m_typenlisteCache;

        static ExpressionCreatorTypeReference()
        {
            m_typenlisteCache = new List<Type>();

            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // An assembly whose exported types cannot be read contributes none of its types;
                // the other assemblies are still scanned.
                try
                {
                    foreach (var type in assembly.GetExportedTypes())
                    {
                        m_typenlisteCache.Add(type);
                    }
                }
                catch // ignore all exception because same assemblies are reladed after debug stop and can not calback exported types
                { }
                
            }
        }

        public ExpressionCreatorTypeReference(Parser parser, IList<IVariable> variables)
            : base(parser, variables)
        {
        }

        public override string[] Keywords
        {
            get { return null; }
        }

        private List<Type> GetNewTypeListe()
        {
            List<Type> liste = new List<Type>();

            foreach (var type in m_typenlisteCache)
            {
                // With no TypeFilter set on the parser, every cached type becomes a candidate.
                if (m_parser.TypeFilter == null || m_parser.TypeFilter.IsInFiler(type))
                {
                    liste.Add(type);
                    
                }
            }
            return liste;
        }

        public override bool AddChar(StringEnumerator enumerator)
        {
            char c = enumerator.Current;
            if (m_startPos < 0)
            {
                m_startPos = enumerator.Position;
            }
            m_currentPos = enumerator.Position;
            if (m_typenListe == null)
            {
                // The first character must be a letter or underscore; on rejection the list stays
                // null, so the next call applies this first-character rule again.
                if (!char.IsLetter(c) && c != '_')
                    return false;
                m_typenListe = GetNewTypeListe();
                m_sb = new StringBuilder();
            }

            List<Type> removeListe = new List<Type>();

            // iPos is the index being matched, i.e. the number of characters already accepted.
            // Example: candidates String and StringBuilder after "String" give iPos 6; 'B' removes
            // String (length 6) and keeps StringBuilder.
            int iPos = m_sb.Length;

            foreach (var type in m_typenListe)
            {
                var name = type.Name;

                if (name.Length <= iPos || name[iPos] != c)
                {
                    removeListe.Add(type);
                }
            }

            // If no candidate would survive, the character is refused before anything changes, so
            // the list and text keep their last valid state.
            if (removeListe.Count == m_typenListe.Count)
            {
                return false;
            }
            
            // Removal happens after the scan because changing a List during foreach over it
            // throws.
            foreach (var type in removeListe)
            {
                m_typenListe.Remove(type);
            }
            
            m_sb.Append(c);
            return true;
        }
        public override bool IsValid(out FormulaException exc)
        {
            exc = null;
            
            if (GetValidType() == null)
            {
                return false;
            }

            return true;
        }

        public override IExpression Expression
        {
            get
            {
                return new ExpressionTypeReference(GetValidType());
            }
        }
        private Type GetValidType()
        {
            if (m_typenListe == null || m_sb == null)
                return null;
            string strTypeName = m_sb.ToString();
            // Survivors are only prefix matches, so an exact Name is required. With several types
            // of the same Name from different namespaces, the first in cache order wins.
            foreach (var type in m_typenListe)
            {
                if (type.Name == strTypeName)
                {
                    return type;
                }
            }

            return null;
        }
        public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
        {
            byOwnSolver = false;
            
            // Built from the full filtered cache, ignoring what has been typed so far.
            var typenListe = GetNewTypeListe();


            List<IIntellisenseItem> compareToItem = new List<IIntellisenseItem>(typenListe.Count);
            foreach (var type in typenListe)
            {
                // Later checks override earlier ones: an interface is not a class and so is first
                // marked Struct, then Interface; an enum is a value type, first Struct, then
                // Enumeration.
                IntellisenseTyp typ = IntellisenseTyp.Class;
                if (!type.IsClass)
                    typ = IntellisenseTyp.Struct;
                if (type.IsInterface)
                    typ = IntellisenseTyp.Interface;
                if (type.IsEnum)
                    typ = IntellisenseTyp.Enumeration;
                compareToItem.Add(new IntellisenseItem(type.Name, typ));
            }
            return compareToItem;
        }
        public override IHelpDescriptor HelpDescriptor
        {
            get { return null; }
        }
    }
}
