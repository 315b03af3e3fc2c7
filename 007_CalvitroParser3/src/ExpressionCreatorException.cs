/*
 * Parses a statement that raises an error: the translated throw keyword, optional white space,
 * then a string literal parsed by an ExpressionCreatorString, wrapped in an ExpressionException.
 * AddChar matches the keyword character by character, then forwards every further character to the
 * string creator. IsValid checks the same stages in order, so the creator is not valid until the
 * keyword is complete and a valid string has followed.
 */
using System.Collections.Generic;

namespace Calvitro.Parser3
{
   public class ExpressionCreatorException : ExpressionCreator
   {
      public const string Word = "throw";

      public ExpressionCreatorException(Parser parser, IList<IVariable> variables)
         : base(parser, variables)
      {
      }

      /// <summary>
      /// Count of keyword characters matched so far.
      /// </summary>
      int m_zähler = 0;
      string m_wordTranslated = null;
      ExpressionCreatorString m_stringCreator = null;

      public override string[] Keywords
      {
         get
         {
            return new string[] { this.m_parser.Setting.TranslateTo(Word, "") };
         }
      }

      int m_startPos = -1;
      int m_currentPos = 0;

      public override bool AddChar(StringEnumerator enumerator)
      {
         char c = enumerator.Current;

         if (this.m_startPos < 0)
            this.m_startPos = enumerator.Position;

         this.m_currentPos = enumerator.Position;

         // The translated keyword is fetched once, on the first character, and reused.
         if (this.m_wordTranslated == null)
         {
            this.m_wordTranslated = this.m_parser.Setting.TranslateTo(Word, "");
         }

         // A keyword character matches if equal or equal under the configured StringComparison;
         // with a translated word of throw the counter runs from 0 to 5 over those letters, and
         // any other letter rejects the input.
         if (this.m_zähler < this.m_wordTranslated.Length)
         {
            if (this.m_wordTranslated[this.m_zähler] == c || (this.m_wordTranslated[this.m_zähler].ToString().Equals(c.ToString(), this.m_parser.Setting.StringComparison)))
            {
               this.m_zähler++;
               return true;
            }
            else
               return false;
         }

         // White space between keyword and message is skipped only before the string creator
         // exists; after that every character, white space included, goes to the string literal.
         if (this.m_stringCreator == null)
         {
            if (this.m_parser.Setting.WhiteChars.Contains(c))
               return true;
         }

         if (this.m_stringCreator == null)
         {
            this.m_stringCreator = new ExpressionCreatorString(this.m_parser, this.Variables);
         }

         return this.m_stringCreator.AddChar(enumerator);
      }

      public override bool IsValid(out FormulaException exc)
      {
         exc = null;

         // A partly matched keyword gives no error: the input is simply not this statement.
         if (this.m_zähler < this.m_wordTranslated.Length)
         {
            return false;
         }

         // The error spans from the first character to the last one seen, covering the keyword
         // when no message followed.
         if (this.m_stringCreator == null)
         {
            exc = new FormulaException("Fehlermeldung ist nicht angegeben", this.m_startPos, this.m_currentPos - this.m_startPos);
            return false;
         }

         return this.m_stringCreator.IsValid(out exc);
      }

      public override IExpression Expression
      {
         get
         {
            // Requires a successful IsValid first, since the string creator exists only after the
            // message started.
            return new ExpressionException(this.m_stringCreator.Expression);
         }
      }

      public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
      {
         // The keyword is suggested until the message starts; after that byOwnSolver is set and no
         // items come back.
         byOwnSolver = false;

         if (this.m_stringCreator == null)
         {
            return new IIntellisenseItem[] { new IntellisenseItem(this.m_parser.Setting.TranslateTo(Word, ""), IntellisenseTyp.Keyword) };
         }

         byOwnSolver = true;

         return new IIntellisenseItem[0];
      }

      public override IHelpDescriptor HelpDescriptor
      {
         get
         {
            HelpDescriptor hd = new HelpDescriptor("Fehler melden", new string[] { this.m_parser.Setting.TranslateTo(Word, "") },
               "Die Formelauswertung kann Fehler melden.",
               "Hat zum Beispiel eine Programmgesteuerte Variable einen für die Formel ungültigen Wert, kann ein Fehler ausgelöst werden." +
               "Die Formel gibt dann keinen Wert zurück.");

            hd.Paragraphs.Add(new Paragraph("Syntax", this.m_parser.Setting.TranslateTo(Word, "") + ' ' + this.m_parser.Setting.StringChar + "Fehlermeldung" + this.m_parser.Setting.StringChar, "nach '" + this.m_parser.Setting.TranslateTo(Word, "") + "' wird die Beschreibung des Fehlers angegeben"));

            hd.Paragraphs.Add(new Paragraph("Beispiel",
               "h " + '=' + " 300\n" + this.m_parser.Setting.TranslateTo("if", "") + "(h " + new Objects.OperatorGreaterThan().Name + " 200) " + this.m_parser.Setting.TranslateTo(Word, "") + ' ' + this.m_parser.Setting.StringChar + "h darf nicht größer als 200 sein" + this.m_parser.Setting.StringChar + "\nh",
               "da h größer als 200 ist, wird die Formelauswertung mit einem Fehler beendet"));

            return hd;
         }
      }
   }
}
