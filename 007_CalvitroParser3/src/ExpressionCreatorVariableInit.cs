/*
 * Parses a new-variable definition of the form name = expression. Letters, digits and underscores
 * build the name, and a white character or '=' ends it. Every character after '=' is handed to a
 * nested Solver that parses the assigned value. InitPossible rejects the name if the parser's
 * naming rules refuse it or it matches an existing variable under the parser's StringComparison.
 * Reading Expression registers a VariableInit of the solver's value type in the shared Variables
 * list, so each read adds an entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Calvitro.Parser3
{
    public class ExpressionCreatorVariableInit : ExpressionCreator
    {
        private StringBuilder m_sb;
        private bool m_nameReady;
        private bool m_zuweisung;
        private int m_startPos;
        private bool m_ended;
        private Solver m_solver;
        

        

        public override string[] Keywords
        {
            get
            {
                return new string[0];
            }
        }
        
        public ExpressionCreatorVariableInit(Parser parser, IList<IVariable> variables)
            : base(parser, variables)
        {
            m_sb = new StringBuilder();
            m_nameReady = false;

            m_startPos = -1;
        }
        public override bool AddChar(StringEnumerator enumerator)
        {
            var c = enumerator.Current;
            if (m_startPos < 0)
            {
                // Recorded on the very first call, before the m_ended check.
                m_startPos = enumerator.Position;
            }
            if (m_ended)
                return false;
            
            if (m_zuweisung)
            {
                // Once '=' has been seen, every later character, whitespace included, goes to the
                // Solver, which is created lazily on the first of them.
                if(m_solver == null)
                    m_solver = new Solver(m_parser, this.Variables);
                return m_solver.AddChar(enumerator);
            }
            else
            {
                if (!m_nameReady)
                {
                    // A name must start with a letter or underscore and may contain digits
                    // afterwards: "a1" is accepted, "1a" is refused at its first character.
                    if (m_sb.Length == 0 && !char.IsLetter(c) && c != '_')
                        return false;
                    if (char.IsLetterOrDigit(c) || c == '_')
                    {
                        m_sb.Append(c);
                        return true;
                    }
                }


                // Reached once the name is finished or the character is not a name character.
                // After a white character m_nameReady is set, so in "a b" the 'b' falls through to
                // here and is refused.
                if (m_parser.Setting.WhiteChars.Contains(c))
                {
                    m_nameReady = true;
                    return InitPossible(Variables);
                }
                // The '=' itself is consumed here and never passed to the Solver.
                if (c == '=')
                {
                    m_nameReady = true;
                    m_zuweisung = true;
                    return InitPossible(Variables);
                }
                else
                    return false;
            }
        }

        private bool InitPossible(IList<IVariable> variablesRunTime)
        {
            // Called both on whitespace and on '=', so the name is checked as soon as it ends and
            // again if '=' follows later.
            string name = m_sb.ToString();

            if (!m_parser.IsNameValid(name, true))
            {
                return false;
            }
            foreach (IVariable variable in variablesRunTime)
            {
                if (string.Equals(variable.Name, name, m_parser.Setting.StringComparison))
                {
                    return false;
                }
            }
            return true;
        }



        public override bool IsValid(out FormulaException exc)
        {
            exc = null;
            // Valid only after '=' and a value the Solver accepts; "a =" with nothing after it is
            // invalid. Any exception from the Solver is passed out through exc.
            if (m_solver == null || !m_solver.IsValid(out exc))
            {
                return false;
            }
            return true;
        }


        public override IExpression Expression
        {
            get
            {
                // Requires a successful IsValid, since m_solver is null before '='.
                var expression = m_solver.Expression;
                var init = new VariableInit(m_sb.ToString(), expression.ValueType);
                Variables.Add(init);

                return new ExpressionVariableInit(init, expression);
            }
        }

        public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
        {
            byOwnSolver = false;
            // Before '=' there is nothing to suggest; afterwards the Solver's items are returned
            // and byOwnSolver reports that they come from it.
            if (m_solver != null)
            {
                byOwnSolver = true;
                return m_solver.GetIntellisenseItems();
            }
            return new IIntellisenseItem[0];
        }
        public override IHelpDescriptor HelpDescriptor
        {
            get
            {
                return new HelpDescriptor("neue Variablen initialisieren", new string[] { '='.ToString() },
                    "Es ist möglich neue Variablen für die weitere Benutzung neu zu initialisieren",
                    "Neue Variablen werden einfach mit dem Zuweisungsoperator '" + '=' + "' erstellt." +
                    "\n Gültigkeit von Variablennamen:" +
                    "\n[a-zA-ZäöüÄÖÜß_][a-zA-ZäöüÄÖÜß_0-9]*" +
                    "\nVariablennamen müssen mit einem Buchstaben oder Unterstrich beginnen, und können danach auch Ziffern enthalten." +
                    "Variablen können nicht wie vorhandene Schlüsselwörter, Konstanten oder Variablen benannt werden.")
                {
                    Paragraphs = { new Paragraph("Beispiel", "a " + '=' + " 12", "Die Variable a wird erstellt, ihr der Wert 12 zugewiesen und das Ergebnis 12 zurückgeliefert.")}
                };
            }
        }
    }
}
