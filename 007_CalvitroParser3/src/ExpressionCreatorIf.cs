/*
 * Parses a conditional statement: the translated if keyword, a parenthesised condition, a true
 * branch and an optional translated else keyword with a false branch, producing an ExpressionIf.
 * AddChar runs the stages in order, each guarded by a flag or counter. It reads the keyword
 * letters, then white space and the opening parenthesis. A condition Solver runs until it rejects
 * a closing parenthesis, then a true-branch Solver until it rejects a character, and that same
 * character is tried as the start of else. IsValid walks the same stages and returns false at the
 * first one missing or wrong, including a condition whose value type is not bool.
 */
using System.Collections.Generic;

namespace Calvitro.Parser3
{
   public class ExpressionCreatorIf : ExpressionCreator
   {
      public ExpressionCreatorIf(Parser parser, IList<IVariable> variables)
         : base(parser, variables)
      {
      }

      /// <summary>
      /// One Solver per part; each is created on the first character of its part and stays null if
      /// that part was never reached.
      /// </summary>
      Solver m_solverTerm = null;
      Solver m_solverExpressionTrue = null;
      Solver m_solverExpressionFalse = null;

      bool m_termStartet = false;
      bool m_termEnded = false;
      bool m_expressionTrueEnded = false;
      bool m_expressionFalseEnded = false;

      /// <summary>
      /// Translated keywords, fetched together on the first AddChar.
      /// </summary>
      string m_wordIfTranslated = null;
      string m_wordElseTranslated = null;
      int m_zählerIf = 0;
      int m_zählerElse = 0;

      /// <summary>
      /// Position of the first non-white character after the true branch, where matching of else
      /// began; used to rewind and to place branch errors.
      /// </summary>
      int m_posElseStart = 0;

      public override string[] Keywords
      {
         get
         {
            return new string[] { this.m_parser.Setting.TranslateTo("if", ""), this.m_parser.Setting.TranslateTo("else", "") };
         }
      }

      /// <summary>
      /// Set once the full else word is followed by a character that cannot continue an identifier.
      /// </summary>
      bool m_afterElseStarted = false;

      int m_startPos = -1;
      int m_currentPos = 0;

      public override bool AddChar(StringEnumerator enumerator)
      {
         if (m_wordIfTranslated == null || m_wordElseTranslated == null)
         {
            this.m_wordIfTranslated = this.m_parser.Setting.TranslateTo("if", "");
            this.m_wordElseTranslated = this.m_parser.Setting.TranslateTo("else", "");
         }

         char c = enumerator.Current;

         if (this.m_startPos < 0)
            this.m_startPos = enumerator.Position;

         this.m_currentPos = enumerator.Position;

         // Keyword letters match if equal or equal under the configured StringComparison; a
         // mismatch rejects the input as not being this statement.
         if (this.m_zählerIf < this.m_wordIfTranslated.Length)
         {
            if (this.m_wordIfTranslated[this.m_zählerIf] == c || (this.m_wordIfTranslated[this.m_zählerIf].ToString().Equals(c.ToString(), this.m_parser.Setting.StringComparison)))
            {
               this.m_zählerIf++;
               return true;
            }
            else
               return false;
         }

         // Only white space may sit between the keyword and '('.
         if (!this.m_termStartet)
         {
            if (this.m_parser.Setting.WhiteChars.Contains(c))
               return true;

            if (c == '(')
            {
               this.m_termStartet = true;
               return true;
            }
            else
               return false;
         }

         if (!this.m_termEnded)
         {
            if (this.m_solverTerm == null)
            {
               this.m_solverTerm = new Solver(this.m_parser, this.Variables);
            }

            // The condition Solver sees characters until it rejects one; only ')' may end the
            // condition, and the condition's validity decides whether that parenthesis is
            // consumed. Any other rejected character fails the statement.
            if (this.m_solverTerm.AddChar(enumerator))
               return true;

            if (c == ')')
            {
               this.m_termEnded = true;
               FormulaException exc;

               if (!this.m_solverTerm.IsValid(out exc))
               {
                  return false;
               }

               return true;
            }
            else
               return false;
         }

         if (!this.m_expressionTrueEnded)
         {
            if (this.m_solverExpressionTrue == null)
            {
               this.m_solverExpressionTrue = new Solver(this.m_parser, this.Variables);
            }

            // Once the true-branch Solver rejects a character, that same character falls through
            // to the else check below instead of being rejected at once.
            if (this.m_solverExpressionTrue.AddChar(enumerator))
               return true;

            this.m_expressionTrueEnded = true;

            FormulaException exc;
            // An invalid true branch stops here and leaves the else stage untouched.
            if (!this.m_solverExpressionTrue.IsValid(out exc))
            {
               return false;
            }
         }

         // White space before else is skipped. For input "el" followed by a non-matching letter
         // the counter reaches 2, then the mismatch sets the enumerator back to the stored start,
         // so it stands again at the first letter, and the character is rejected.
         if (this.m_zählerElse < this.m_wordElseTranslated.Length)
         {
            if (this.m_zählerElse == 0)
            {
               if (this.m_parser.Setting.WhiteChars.Contains(c))
                  return true;

               m_posElseStart = enumerator.Position;
            }

            if (this.m_wordElseTranslated[this.m_zählerElse] == c || (this.m_wordElseTranslated[this.m_zählerElse].ToString().Equals(c.ToString(), this.m_parser.Setting.StringComparison)))
            {
               this.m_zählerElse++;
               return true;
            }

            enumerator.Position = m_posElseStart;
            return false;
         }

         // A letter, digit or underscore straight after the else word is rejected, so a name
         // beginning with those letters is not taken for the keyword. The first other character
         // marks the branch as started and is passed on to the false-branch Solver.
         if (!m_afterElseStarted)
         {
            if (char.IsLetterOrDigit(c) || c == '_')
            {
               return false;
            }

            m_afterElseStarted = true;
         }

         if (!this.m_expressionFalseEnded)
         {
            if (this.m_solverExpressionFalse == null)
            {
               this.m_solverExpressionFalse = new Solver(this.m_parser, this.Variables);
            }

            // When the false-branch Solver rejects a character, that character and every later one
            // are rejected.
            if (this.m_solverExpressionFalse.AddChar(enumerator))
               return true;

            this.m_expressionFalseEnded = true;
         }

         return false;
      }

      public override bool IsValid(out FormulaException exc)
      {
         exc = null;

         // Without '(' the input was not a conditional, so no error is given.
         if (!this.m_termStartet)
         {
            return false;
         }

         // A missing condition, an unclosed parenthesis and a non-bool condition each produce an
         // error spanning from the keyword to the last character seen.
         if (this.m_solverTerm != null)
         {
            if (!this.m_solverTerm.IsValid(out exc))
            {
               return false;
            }
         }
         else
         {
            exc = new FormulaException("Bedingung fehlt", this.m_startPos, this.m_currentPos - this.m_startPos);
            return false;
         }

         if (!this.m_termEnded)
         {
            exc = new FormulaException("Klammer der Bedingung ist nicht geschlossen", this.m_startPos, this.m_currentPos - this.m_startPos);
            return false;
         }

         if (this.m_solverTerm.Expression.ValueType != typeof(bool))
         {
            exc = new FormulaException("Es wird ein boolscher Ausdruck erwartet", this.m_startPos, this.m_currentPos - this.m_startPos);
            return false;
         }

         // The true branch must exist and must not be an ExpressionEmpty.
         if (this.m_solverExpressionTrue != null)
         {
            if (!this.m_solverExpressionTrue.IsValid(out exc))
            {
               return false;
            }

            if (this.m_solverExpressionTrue.Expression is ExpressionEmpty)
            {
               exc = new FormulaException("Ausdruck fehlt", this.m_posElseStart, this.m_currentPos - this.m_posElseStart);
               return false;
            }
         }
         else
         {
            exc = new FormulaException("Ausdruck fehlt", this.m_startPos, this.m_currentPos - this.m_startPos);
            return false;
         }

         // A non-zero else counter means else matching began and the checks below apply; an if
         // without else is valid right after the true branch.
         if (this.m_zählerElse > 0)
         {
            if (this.m_zählerElse < m_wordElseTranslated.Length)
            {
               exc = null; //kein Fehler, dann es kann noch kommen
               return false;
            }

            // After a complete else, a false branch must exist and be non-empty.
            if (this.m_solverExpressionFalse != null)
            {
               if (!this.m_solverExpressionFalse.IsValid(out exc))
               {
                  return false;
               }

               if (this.m_solverExpressionFalse.Expression is ExpressionEmpty)
               {
                  exc = new FormulaException("Ausdruck fehlt", this.m_posElseStart, this.m_currentPos - this.m_posElseStart);
                  return false;
               }
            }
            else
            {
               exc = new FormulaException("Ausdruck fehlt", this.m_posElseStart, this.m_currentPos - this.m_posElseStart);
               return false;
            }
         }

         exc = null;
         return true;
      }

      public override IExpression Expression
      {
         get
         {
            // The false branch is passed as null when there is no else.
            return new ExpressionIf(this.m_solverTerm.Expression, this.m_solverExpressionTrue.Expression, this.m_solverExpressionFalse != null ? this.m_solverExpressionFalse.Expression : null);
         }
      }

      /// <summary>
      /// Items follow the current stage: the if keyword before '(', the condition Solver's items
      /// while the condition is open, and the true branch's items plus else once that branch is
      /// valid. After that come the false branch's items, or else alone after the true branch ended
      /// and before the else word was completed. byOwnSolver is true whenever a sub-solver supplies
      /// the items.
      /// </summary>
      public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
      {
         byOwnSolver = false;

         if (!this.m_termStartet)
         {
            return new IIntellisenseItem[] { new IntellisenseItem(this.m_parser.Setting.TranslateTo("if", ""), IntellisenseTyp.Keyword) };
         }

         if (this.m_termStartet && !this.m_termEnded)
         {
            if (this.m_solverTerm != null)
            {
               byOwnSolver = true;
               return this.m_solverTerm.GetIntellisenseItems();
            }
         }

         if (this.m_solverExpressionTrue != null && !this.m_expressionTrueEnded)
         {
            byOwnSolver = true;

            List<IIntellisenseItem> ii = new List<IIntellisenseItem>(this.m_solverExpressionTrue.GetIntellisenseItems());

            FormulaException exc;
            if (this.m_solverExpressionTrue.IsValid(out exc))
               ii.Add(new IntellisenseItem(this.m_parser.Setting.TranslateTo("else", ""), IntellisenseTyp.Keyword));

            return ii;
         }

         if (this.m_solverExpressionFalse != null && !this.m_expressionFalseEnded)
         {
            byOwnSolver = true;
            return this.m_solverExpressionFalse.GetIntellisenseItems();
         }

         if (this.m_expressionTrueEnded && !this.m_afterElseStarted)
         {
            return new IIntellisenseItem[] { new IntellisenseItem(this.m_parser.Setting.TranslateTo("else", ""), IntellisenseTyp.Keyword) };
         }

         return new IIntellisenseItem[0];
      }

      public override IHelpDescriptor HelpDescriptor
      {
         get
         {
            // The sentence about blocks is added to the help only when the parser's
            // ExpressionCreators contain ExpressionCreatorBlock.
            bool blockAvalible = false;

            foreach (var t in this.m_parser.ExpressionCreators)
               if (t == typeof(ExpressionCreatorBlock))
               {
                  blockAvalible = true;

                  break;
               }

            HelpDescriptor hd = new HelpDescriptor("Bedingungen", new string[] { this.m_parser.Setting.TranslateTo("if", ""), this.m_parser.Setting.TranslateTo("else", "") },
               "Je nach boolschem Wert der Bedingung, können unterschiedliche Anweisungen ausgeführt werden.",
               "Ist die Bedingung wahr, wird die folgende Anweisung ausgeführt." +
               " Ist die Bedingung falsch, wird, falls vorhanden, die alternative Anweisung ausgeführt." +
               "Ist die alternative Anweisung nicht vorhanden, wird mit der nächsten Anweisung fortgefahren." +
               (blockAvalible ? "\nFür die Anweisungen können auch Anweisungsblöcke verwendet werden." : ""));

            hd.Paragraphs.Add(new Paragraph("Syntax", this.m_parser.Setting.TranslateTo("if", "") + "(Bedingung)\n  Anweisung",
               "Ist die Bedingung wahr, wird die Anweisung ausgeführt." +
               " Es gibt hier keine alternative Anweisung."));

            hd.Paragraphs.Add(new Paragraph("Syntax", this.m_parser.Setting.TranslateTo("if", "") + "(Bedingung)\n  AnweisungWahr\n" + this.m_parser.Setting.TranslateTo("else", "") + "\n  AnweisungFalsch",
                  "Ist die Bedingung wahr, wird die AnweisungWahr ausgeführt, ansonsten die AnweisungFalse."));

            hd.Paragraphs.Add(new Paragraph("Beispiel", "h " + '=' + " 0\n" + this.m_parser.Setting.TranslateTo("if", "") + "(2 " + new Objects.OperatorGreaterThan().Name + " 1)\n  h " + new Objects.OperatorAssign().Name + " 10" + "\nh",
               "Da 2 größer als 1 ist, wird der Variablen der Wert 10 zugewiesen."));

            hd.Paragraphs.Add(new Paragraph("Beispiel", "h " + '=' + " 0\n" + this.m_parser.Setting.TranslateTo("if", "") + "(1 " + new Objects.OperatorGreaterThan().Name + " 2)\n  h " + new Objects.OperatorAssign().Name + " 10" + "\nh",
               "Da 1 nicht größer als 2 ist, bleibt der Wert der Variablen h bei 0."));

            hd.Paragraphs.Add(new Paragraph("Beispiel", "h " + '=' + " 0\n" + this.m_parser.Setting.TranslateTo("if", "") + "(2 " + new Objects.OperatorGreaterThan().Name + " 1)\n  h " + new Objects.OperatorAssign().Name + " 10\n" + this.m_parser.Setting.TranslateTo("else", "") + "\n  h " + new Objects.OperatorAssign().Name + " 20" + "\nh",
               "Da 2 größer als 1 ist, wird der Variablen der Wert 10 zugewiesen."));

            hd.Paragraphs.Add(new Paragraph("Beispiel", "h " + '=' + " 0\n" + this.m_parser.Setting.TranslateTo("if", "") + "(1 " + new Objects.OperatorGreaterThan().Name + " 2)\n  h " + new Objects.OperatorAssign().Name + " 10\n" + this.m_parser.Setting.TranslateTo("else", "") + "\n  h " + new Objects.OperatorAssign().Name + " 20" + "\nh",
               "Da 1 nicht größer als 2 ist, wird der Variablen der Wert 20 zugewiesen."));

            return hd;
         }
      }
   }
}
