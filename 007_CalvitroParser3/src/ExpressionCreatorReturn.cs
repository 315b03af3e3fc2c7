/*
 * Parses a return statement: the translated return keyword followed by a value expression parsed
 * by a Solver, producing an ExpressionReturn. AddChar matches the keyword, then requires a
 * character that cannot continue an identifier, then feeds the Solver until it rejects a
 * character. IsValid reports a missing value when no Solver was ever started.
 */
using System.Collections.Generic;

namespace Calvitro.Parser3
{
   public class ExpressionCreatorReturn : ExpressionCreator
   {
      public ExpressionCreatorReturn(Parser parser, IList<IVariable> variables)
         : base(parser, variables)
      {
      }

      string m_wordTranslated = null;
      int m_zähler = 0;
      Solver m_solverSub = null;

      int m_startPos = -1;
      int m_currentPos = -1;

      bool m_started = false;
      bool m_ended = false;

      public override string[] Keywords
      {
         get
         {
            return new string[] { this.m_parser.Setting.TranslateTo("return", "") };
         }
      }

      public override bool AddChar(StringEnumerator enumerator)
      {
         if (this.m_wordTranslated == null)
         {
            this.m_wordTranslated = this.m_parser.Setting.TranslateTo("return", "");
         }

         char c = enumerator.Current;

         if (this.m_startPos < 0)
            this.m_startPos = enumerator.Position;

         this.m_currentPos = enumerator.Position;

         // Keyword letters are compared one by one under the configured StringComparison only; a
         // mismatch rejects the input.
         if (this.m_zähler < this.m_wordTranslated.Length)
         {
            if (c.ToString().Equals(this.m_wordTranslated[this.m_zähler].ToString(), this.m_parser.Setting.StringComparison))
            {
               this.m_zähler++;
               return true;
            }
            else
               return false;
         }

         if (this.m_ended)
         {
            return false;
         }

         // A letter, digit or underscore straight after the keyword is rejected, so a longer name
         // starting with the keyword is not taken for it; the first other character starts the
         // value and is passed to the Solver.
         if (!this.m_started)
         {
            if (char.IsLetterOrDigit(c) || c == '_')
            {
               return false;
            }

            m_started = true;
         }

         if (this.m_solverSub == null)
         {
            this.m_solverSub = new Solver(this.m_parser, Variables);
         }

         // The first character the Solver rejects ends the statement; it and every later character
         // are rejected.
         if (this.m_solverSub.AddChar(enumerator))
            return true;
         else
         {
            this.m_ended = true;
            return false;
         }
      }

      public override bool IsValid(out FormulaException exc)
      {
         exc = null;

         if (this.m_zähler < this.m_wordTranslated.Length)
            return false;

         // The length includes the last character: for a six-letter translated keyword at
         // positions 0 to 5 with nothing after it, the error starts at 0 with a length of 6.
         if (this.m_solverSub == null)
         {
            exc = new FormulaException("Rückgabewert erwartet", this.m_startPos, this.m_currentPos - this.m_startPos + 1);
            return false;
         }
         else
            return this.m_solverSub.IsValid(out exc);
      }

      public override IExpression Expression
      {
         get
         {
            // Needs the Solver, so it is usable only after IsValid succeeded.
            return new ExpressionReturn(this.m_solverSub.Expression);
         }
      }

      public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
      {
         byOwnSolver = false;

         string w = this.m_parser.Setting.TranslateTo("return", "");

         // The keyword is suggested until a character after it starts the value; then the Solver's
         // items are given, with byOwnSolver set, until the statement ends.
         if (!this.m_started && m_zähler <= w.Length)
         {
            return new IIntellisenseItem[] { new IntellisenseItem(w, IntellisenseTyp.Keyword) };
         }

         if (!this.m_ended && this.m_solverSub != null)
         {
            byOwnSolver = true;
            return this.m_solverSub.GetIntellisenseItems();
         }

         return new IIntellisenseItem[0];
      }

      public override IHelpDescriptor HelpDescriptor
      {
         get
         {
            HelpDescriptor hd = new HelpDescriptor("Rücksprung", new string[] { this.m_parser.Setting.TranslateTo("return", "") },
               "Durch '" + this.m_parser.Setting.TranslateTo("return", "") + "' kann die Bearbeitung vor Abschluss der Formel mit einer Wertrückgabe beendet werden.", null);

            hd.Paragraphs.Add(new Paragraph("Beispiel", "a " + '=' + " 12" + "\n" + this.m_parser.Setting.TranslateTo("return", "") + " a" + "\na " + new Objects.OperatorAssign().Name + " 13",
                  "Die Variable a wird erstellt und ihr der Wert 12 zugewiesen. In der nächsten Zeile wird der Wert 12 zurückgegeben. Die Dritte Zeile wird nicht ausgeführt."));

            return hd;
         }
      }
   }
}
