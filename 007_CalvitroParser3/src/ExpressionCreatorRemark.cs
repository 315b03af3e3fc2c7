/*
 * Parses a remark: the RemarkMarker from the settings, matched character by character under the
 * configured StringComparison, followed by the rest of the line, which becomes the text of an
 * ExpressionRemark.
 */
using System.Collections.Generic;
using System.Text;

namespace Calvitro.Parser3
{
   public class ExpressionCreatorRemark : ExpressionCreator
   {
      public ExpressionCreatorRemark(Parser parser, IList<IVariable> variables)
         : base(parser, variables)
      {
      }

      int m_markerCounter = 0;
      StringBuilder m_sb = null;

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

         // The buffer exists only once a character follows the complete marker; Expression falls
         // back to an empty string when none did.
         if (this.m_sb == null)
         {
            this.m_sb = new StringBuilder();
         }

         // The newline is rejected, not consumed, so it stays outside the remark text and ends the
         // remark.
         if (c == '\n')
         {
            return false;
         }

         this.m_sb.Append(c);

         return true;
      }

      public override bool IsValid(out FormulaException exc)
      {
         exc = null;

         // Valid as soon as the whole marker matched, even with no text; no error is ever
         // produced.
         return this.m_markerCounter == this.m_parser.Setting.RemarkMarker.Length;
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

            return new ExpressionRemark(s);
         }
      }

      /// <summary>
      /// Remarks never offer items.
      /// </summary>
      public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
      {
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
