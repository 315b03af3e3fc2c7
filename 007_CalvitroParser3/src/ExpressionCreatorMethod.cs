/*
 * Parses a method call that follows an already parsed base expression: a member separator, a
 * method name, and a bracketed list of arguments separated by the parameter separator. The
 * separator triggers a reflection lookup of the visible method names on the base expression's
 * value type, using static methods when the base is a type reference. Each name character narrows
 * that list, and '(' switches to argument mode, where each argument is fed to its own Solver.
 * IsValid then checks the name, the brackets and each argument, and resolves an overload through
 * ExpressionMethod.GetMethodByName. Expression repeats that lookup to build the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

namespace Calvitro.Parser3
{
    public class ExpressionCreatorMethod : ExpressionCreatorObjectExtender
    {
        /// <summary>
        /// The first field holds the position of the first character offered, which is the member
        /// separator; the second holds the position of the latest one. IsValid uses both for its
        /// error ranges.
        /// </summary>
        private int m_startPos = -1;
        private int m_currentPos = -1;
        /// <summary>
        /// Set once the separator has been read. After that, a further separator character is
        /// handled as a name or argument character.
        /// </summary>
        private Boolean m_hasDot;
        private StringBuilder m_sb;
        /// <summary>
        /// Candidate method names, narrowed in place as name characters arrive.
        /// </summary>
        private List<String> m_methods;
        /// <summary>
        /// One Solver per argument. The last entry receives the incoming characters.
        /// </summary>
        private List<Solver> m_solvers;

        /// <summary>
        /// Set when '(' follows a complete name. From then on, characters belong to the argument
        /// list.
        /// </summary>
        private Boolean m_klammerStartet;
        /// <summary>
        /// Set by the closing ')'. After that, every character is refused.
        /// </summary>
        private Boolean m_ended;

        #region ExpressionCreator Members

        public override string[] Keywords
        {
            get
            {
                // No keywords are registered for method calls.
                return null;
            }
        }

        #region Methodenprüfung

        public override bool AddChar(StringEnumerator enumerator)
        {
            Char c = enumerator.Current;
            // Positions are recorded before any check, so even a refused first character sets
            // m_startPos.
            if (this.m_startPos < 0)
                this.m_startPos = enumerator.Position;
            this.m_currentPos = enumerator.Position;

            // Without a typed base expression there is no type to reflect on.
            if (m_baseExpression == null || m_baseExpression.ValueType == null)
                return false;

            // The first accepted character must be the separator. It is accepted only if the type
            // offers at least one visible method name.
            if (c == m_parser.Setting.MemberSeperator && !m_hasDot)
            {
                m_hasDot = true;
                m_methods = GetMethods();
                return m_methods.Count > 0;
            }
            else if (m_hasDot)
            {
                if (m_ended)
                    return false;

                if (m_klammerStartet)
                {
                    // The argument list is created on the first character after '('.
                    if (m_solvers == null)
                        m_solvers = new List<Solver>();

                    // Directly after '(', a ')' closes an empty argument list. Any other character
                    // starts the first argument.
                    if (m_solvers.Count == 0)
                    {
                        if (c == ')')
                        {
                            m_ended = true;
                            return true;
                        }
                        else
                        {
                            m_solvers.Add(new Solver(m_parser, Variables));
                        }
                    }

                    Solver sov = m_solvers[m_solvers.Count - 1];
                    // The current argument keeps the character as long as its Solver accepts it.
                    // Only a refused character can close the argument.
                    if (sov.AddChar(enumerator))
                        return true;

                    FormulaException exc;
                    // A refused ')' ends the call, and a refused parameter separator opens the
                    // next argument, but only if the current argument is already valid. Any other
                    // refused character fails. Example: for "(1,2)" the first Solver refuses ','
                    // while valid, so a second Solver receives "2", and the ')' then ends the call
                    // with two arguments.
                    if (sov.IsValid(out exc))
                    {
                        if (c == ')')
                        {
                            m_ended = true;
                            return true;
                        }
                        else if (c == m_parser.Setting.ParameterSeperator)
                        {
                            m_solvers.Add(new Solver(m_parser, Variables));
                            return true;
                        }
                    }
                    return false;
                }
                else
                {
                    if (this.m_sb == null)
                        this.m_sb = new StringBuilder();

                    if (this.m_methods == null || this.m_sb == null)
                        return false;


                    // Index that the next name character will take.
                    Int32 sbPos = this.m_sb.Length;
                    // Runs backwards so that RemoveAt does not shift entries not yet visited. A
                    // '(' opens the call when a candidate's length equals the buffered name;
                    // mismatching candidates were removed earlier, so that candidate is the typed
                    // name. Every other candidate that is too short or has a different character
                    // at this index is dropped. Example: "ToString" and "ToLower" narrow to
                    // "ToString" after "ToS", and after all eight letters a '(' sets the bracket
                    // flag.
                    for (Int32 i = this.m_methods.Count - 1; i >= 0; i--)
                    {
                        String method = this.m_methods[i];
                        if (method.Length == sbPos && c == '(')
                            this.m_klammerStartet = true;
                        else if (method.Length <= sbPos || method[sbPos] != c)
                        {
                            this.m_methods.RemoveAt(i);
                        }
                    }

                    if (this.m_klammerStartet)
                        return true;

                    // No candidate matches, so the character is refused and the buffer keeps its
                    // previous content.
                    if (this.m_methods.Count == 0)
                        return false;

                    this.m_sb.Append(c);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the distinct names of the methods that reflection returns for the base type. It
        /// leaves out special-name methods such as property accessors and operator methods. It also
        /// leaves out any method carrying ParserVisibleAttribute(false), BrowsableAttribute(false)
        /// or an EditorBrowsable state other than Always. A name is added at most once, so
        /// overloads share one entry.
        /// </summary>
        private List<String> GetMethods()
        {
            List<String> vals = new List<String>();

            foreach (System.Reflection.MethodInfo methodInfo in GetMethodInfos(m_baseExpression.ValueType, m_baseExpression is ExpressionTypeReference))
            {
                if (!vals.Contains(methodInfo.Name) && !methodInfo.IsSpecialName)
                {
                    List<Attribute> attributes = new List<Attribute>();

                    Boolean @continue = false;
                    foreach (Attribute attribute in methodInfo.GetCustomAttributes(true))
                    {
                        if (attribute is ParserVisibleAttribute && !(attribute as ParserVisibleAttribute).Visible)
                        {
                            @continue = true;
                            break;
                        }
                        else if (attribute is BrowsableAttribute && !(attribute as BrowsableAttribute).Browsable)
                        {
                            @continue = true;
                            break;
                        }
                        else if (attribute is EditorBrowsableAttribute && (attribute as EditorBrowsableAttribute).State != EditorBrowsableState.Always)
                        {
                            @continue = true;
                            break;
                        }
                        else
                            attributes.Add(attribute);
                    }

                    if (!@continue)
                        vals.Add(methodInfo.Name);
                }
            }
            return vals;
        }
        /// <summary>
        /// Yields public static methods when staticMethods is true, otherwise public instance
        /// methods. Type.GetMethods on an interface does not return members of the interfaces it
        /// extends, so for an interface type those members are added explicitly. This can repeat
        /// names.
        /// </summary>
        public static IEnumerable<System.Reflection.MethodInfo> GetMethodInfos(Type valueType, Boolean staticMethods)
        {
            if (staticMethods)
            {
                foreach (System.Reflection.MethodInfo methodInfo in valueType.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                {
                    yield return methodInfo;
                }
            }
            else
            {
                foreach (System.Reflection.MethodInfo methodInfo in valueType.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    yield return methodInfo;
                }
                //Hack für Interfaces
                if (valueType.IsInterface)
                {
                    foreach (Type interfaceType in valueType.GetInterfaces())
                    {
                        foreach (System.Reflection.MethodInfo methodInfo in interfaceType.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                        {
                            yield return methodInfo;
                        }
                    }
                }
            }
        }

        public override bool IsValid(out FormulaException exc)
        {
            exc = null;
            // Before any name character there is nothing to check, and exc stays null.
            if (m_sb == null)
                return false;

            String methodName = this.m_sb.ToString();
            // The candidates were narrowed to names starting with the buffer, so this check fails
            // while the name is only a prefix.
            if (!m_methods.Contains(methodName))
            {
                // The error range runs from the separator to the latest character. For example,
                // m_startPos 3 and m_currentPos 7 give a length of 5.
                exc = new FormulaException(String.Format("Es wurde keine Methode mit dem Name {0} gefunden", m_sb), m_startPos, m_currentPos - m_startPos + 1);
                return false;
            }
            if (!m_klammerStartet)
            {
                // These ranges start after the name. With m_startPos 3, a name of length 4 and
                // m_currentPos 9, the range starts at 7 with length 3.
                exc = new FormulaException("Klammer erwartet", m_startPos + m_sb.Length, m_currentPos - m_startPos - m_sb.Length + 1);
                return false;
            }
            else if (!m_ended)
            {
                exc = new FormulaException("Nicht geschlossene Klammer", m_startPos + m_sb.Length, m_currentPos - m_startPos - m_sb.Length + 1);
                return false;
            }

            // m_solvers is set at this point, because reaching it requires the closing bracket,
            // and that path always creates the list first.
            IExpression[] exprs = new IExpression[m_solvers.Count];
            Int32 n = 0;
            foreach (Solver exp in m_solvers)
            {
                // The first invalid argument's exception is handed back unchanged.
                if (!exp.IsValid(out exc))
                    return false;

                exprs[n] = exp.Expression;
                ++n;
            }

            // A matching name is not enough: the argument expressions must also fit an overload.
            if (null != GetMethodExpression(methodName, exprs))
            {
                exc = null;
                return true;
            }
            else
            {
                exc = new FormulaException("Mit diesen Parametern wurde keine Methode gefunden", m_startPos, m_currentPos - m_startPos + 1);
                return false;
            }
        }

        #endregion

        public override IExpression Expression
        {
            get
            {
                // Builds the call without checking the brackets or the arguments. It relies on
                // IsValid having succeeded and throws when no overload fits.
                String methodName = this.m_sb.ToString();
                IExpression[] exprs = new IExpression[m_solvers.Count];
                for (Int32 i = 0; i < m_solvers.Count; i++)
                    exprs[i] = m_solvers[i].Expression;
                if (m_methods.Contains(methodName))
                {
                    IExpression res = GetMethodExpression(methodName, exprs);
                    if (res != null) return res;
                }
                throw new Exception("Mit diesen Parametern wurde keine Methode gefunden");
            }
        }

        /// <summary>
        /// Returns null when no overload of the name accepts these arguments. IsValid and
        /// Expression both depend on that null.
        /// </summary>
        public IExpression GetMethodExpression(String methodName, IExpression[] parameter)
        {
            // Static lookup is chosen here by checking for ExpressionTypeReference, as
            // GetMethods does. The list of names and the overload lookup therefore treat a
            // static base alike.
            System.Reflection.MethodInfo methodInfo = ExpressionMethod.GetMethodByName(m_baseExpression.ValueType, methodName, m_baseExpression is ExpressionTypeReference, parameter);
            if (methodInfo != null)
            {
                return new ExpressionMethod(m_baseExpression, methodInfo, parameter);
            }
            return null;
        }

        public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
        {
            byOwnSolver = false;
            // Before '(', all visible method names of the type are offered, not only those
            // matching the typed prefix.
            if (!this.m_klammerStartet)
            {
                List<String> vals = GetMethods();
                List<IIntellisenseItem> ret = new List<IIntellisenseItem>(vals.Count);

                foreach (String val in vals)
                {
                    ret.Add(new IntellisenseItem(val, IntellisenseTyp.Function));
                }
                return ret;
            }
            else
            {
                // Inside the brackets, suggestions come from the current argument's Solver, or
                // from a fresh Solver when no argument has started. After ')' nothing is offered.
                byOwnSolver = true;
                if (!m_ended && m_solvers != null && m_solvers.Count > 0)
                    return m_solvers[m_solvers.Count - 1].GetIntellisenseItems();
                else if (!m_ended)
                    return new Solver(m_parser, Variables).GetIntellisenseItems();
                else
                    return new IIntellisenseItem[0];
            }
        }

        #endregion

        public ExpressionCreatorMethod(IExpression baseExpression, Parser parser, IList<IVariable> variables)
            : base(baseExpression, parser, variables)
        {
        }

        #region IExpressionCreator Members

        public override IHelpDescriptor HelpDescriptor
        {
            get
            {
                // The help text includes the configured member separator, so it matches the parser
                // setting.
                HelpDescriptor helpDescriptor = new HelpDescriptor("Methoden von Objekten", new string[] { }, "Bei manchen Ausdrücken kann man per " + m_parser.Setting.MemberSeperator + " auf Methoden zugreifen.",
                    "Diese Methoden können eine unterschiedliche Anzahl von Parametern aufweisen, und auch unterschiedliche Rückgabewerte besitzen." +
                    " Bei Standardtypen schauen Sie bitte in die MSDN (http://msdn.microsoft.com/library/default.aspx)." +
                    " Bei Programmgesteuerten Konstanten und Variablen, sehen sie in die Beschreibung selbiger");
                helpDescriptor.Paragraphs.Add(new Paragraph("Beispiel", "2.ToString()", "Das Ergebnis ist eine Zeichenkette "));
                return helpDescriptor;
            }
        }

        #endregion
    }
}
