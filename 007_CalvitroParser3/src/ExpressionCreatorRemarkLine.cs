/*
 * Parses a remark together with the statement after it: the RemarkMarker, the rest of the line as
 * text, the newline, then a Solver over the next statement, combined in an ExpressionRemarkLine.
 * Unlike ExpressionCreatorRemark, the newline is consumed here, so one creator spans the remark
 * and the following statement.
 */
using System.Collections.Generic;
using System.Text;

namespace Calvitro.Parser3
{
   public class ExpressionCreatorRemarkLine : ExpressionCreator
   {
      public ExpressionCreatorRemarkLine(Parser parser, IList<IVariable> variables)
         : base(parser, variables)
      {
      }

      int m_markerCounter = 0;
      StringBuilder m_sb = null;
      /// <summary>
      /// Set by the newline; from then on characters go to the next-statement Solver.
      /// </summary>
      bool m_lineEnded = false;
      bool m_expressionNextEnded = false;
      Solver m_solverExpressionNext = null;

      public override string[] Keywords
      {
         get
         {
            return null; //keine Intellisence
         }
      }

      public override bool AddChar(StringEnumerator enumerator)
      {
         char c = enumerator.Current;

         // Marker characters are compared one at a time under the configured StringComparison; a
         // mismatch rejects the input.
         if (this.m_markerCounter < this.m_parser.Setting.RemarkMarker.Length)
         {
            if (c.ToString().Equals(this.m_parser.Setting.RemarkMarker[this.m_markerCounter].ToString(), this.m_parser.Setting.StringComparison))
            {
               this.m_markerCounter++;
               return true;
            }
            else
               return false;
         }

         if (this.m_sb == null)
         {
            this.m_sb = new StringBuilder();
         }

         // Every character up to and including the newline is taken; only those before it are
         // added to the text.
         if (!this.m_lineEnded)
         {
            if (c == '\n')
            {
               this.m_lineEnded = true;
            }
            else
            {
               this.m_sb.Append(c);
            }

            return true;
         }

         if (this.m_solverExpressionNext == null)
         {
            this.m_solverExpressionNext = new Solver(this.m_parser, this.Variables);
         }

         if (!this.m_expressionNextEnded)
         {
            if (this.m_solverExpressionNext == null)
            {
               this.m_solverExpressionNext = new Solver(this.m_parser, this.Variables);
            }

            // When the Solver rejects a character the following statement is complete; that
            // character and every later one are rejected.
            if (this.m_solverExpressionNext.AddChar(enumerator))
               return true;

            this.m_expressionNextEnded = true;
         }

         return false;
      }

      public override bool IsValid(out FormulaException exc)
      {
         exc = null;

         // With the whole marker matched the remark is valid on its own; a following statement, if
         // one was started, must be valid too.
         if (this.m_markerCounter == this.m_parser.Setting.RemarkMarker.Length)
         {
            if (this.m_solverExpressionNext != null)
            {
               if (!this.m_solverExpressionNext.IsValid(out exc))
               {
                  return false;
               }
            }

            return true;
         }
         else
            return false;
      }

      public override IExpression Expression
      {
         get
         {
            string s = "";

            if (this.m_sb != null)
            {
               s = this.m_sb.ToString();
            }

            // The statement expression is null when nothing followed the newline.
            return new ExpressionRemarkLine(s, this.m_solverExpressionNext != null ? this.m_solverExpressionNext.Expression : null);
         }
      }

      public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
      {
         // While the following statement is open its items are returned, plus the else keyword
         // once that statement is valid.
         if (this.m_solverExpressionNext != null && !this.m_expressionNextEnded)
         {
            byOwnSolver = true;

            List<IIntellisenseItem> ii = new List<IIntellisenseItem>(this.m_solverExpressionNext.GetIntellisenseItems());

            FormulaException exc;
            if (this.m_solverExpressionNext.IsValid(out exc))
               ii.Add(new IntellisenseItem(this.m_parser.Setting.TranslateTo("else", ""), IntellisenseTyp.Keyword));

            return ii;
         }

         byOwnSolver = false;
         return new IIntellisenseItem[0];
      }

      public override IHelpDescriptor HelpDescriptor
      {
         get
         {
            HelpDescriptor hd = new HelpDescriptor("Bemerkungen", new string[] { this.m_parser.Setting.RemarkMarker.ToString() },
               "Durch " + this.m_parser.Setting.RemarkMarker + " kann der Rest der Zeile als Bemerkung markiert werden.", null);

            hd.Paragraphs.Add(new Paragraph("Beispiel", this.m_parser.Setting.RemarkMarker + " Dies ist eine Bemerkung",
               "Ab dem Marker wird die Zeile nicht mehr bei der Ausführung beachtet"));

            return hd;
         }
      }
   }
}
