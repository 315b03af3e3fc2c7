/*
 * Parses a delimited statement block: the opening character from the parser settings, any number
 * of statements, then the closing character, and builds an ExpressionBlock from the collected
 * statement expressions. AddChar is fed one character at a time and works as a small state
 * machine. It waits for the opener and skips white space between statements. For each statement it
 * runs a Solver, and when that Solver rejects a character while valid, AddChar stores its
 * expression and replays the rejected character. IsValid reports whether the block was closed, and
 * Expression wraps whatever statements were gathered.
 */
using System.Collections.Generic;

namespace Calvitro.Parser3
{
   public class ExpressionCreatorBlock : ExpressionCreator
   {
      /// <summary>
      /// Statement expressions in source order, appended each time a sub-solver finishes.
      /// </summary>
      List<IExpression> m_expressions = new List<IExpression>();

      private bool m_started = false;
      private bool m_ended = false;

      int m_startPos = -1;
      int m_currentPos = -1;

      public ExpressionCreatorBlock(Parser parser, IList<IVariable> variables)
         : base(parser, variables)
      {
      }

      public override string[] Keywords
      {
         get
         {
            return new string[0];
         }
      }

      public override bool AddChar(StringEnumerator enumerator)
      {
         char c = enumerator.Current;

         if (this.m_startPos < 0)
            this.m_startPos = enumerator.Position;

         this.m_currentPos = enumerator.Position;

         // Before the opener every other character is rejected, so this creator only claims input
         // that starts with BlockOpenChar under the configured StringComparison.
         if (!this.m_started)
         {
            if (c.ToString().Equals(this.m_parser.Setting.BlockOpenChar.ToString(), this.m_parser.Setting.StringComparison))
            {
               this.m_started = true;
               return true;
            }
            return false;
         }

         if (this.m_ended)
         {
            return false;
         }

         // Between statements white space is skipped and the closer ends the block; only another
         // character starts a new Solver, so an opener followed directly by the closer yields no
         // statements.
         if (this.m_soverSub == null)
         {
            if (this.m_parser.Setting.WhiteChars.Contains(c))
               return true;

            if (c.ToString().Equals(this.m_parser.Setting.BlockCloseChar.ToString(), this.m_parser.Setting.StringComparison))
            {
               this.m_ended = true;
               return true;
            }

            this.m_soverSub = new Solver(this.m_parser, this.VariablesRuntime);
         }

         if (this.m_soverSub.AddChar(enumerator))
            return true;

         FormulaException exc;
         if (this.m_soverSub.IsValid(out exc))
         {
            // The sub-solver rejected this character but holds a complete statement; stepping back
            // one position and reporting the character as taken makes it be offered again, once
            // the enumerator advances, to this block between statements, where it may be the
            // closer or the start of the next statement.
            this.m_expressions.Add(this.m_soverSub.Expression);
            this.m_soverSub = null;
            enumerator.Position--;
            return true;
         }

         return false;
      }

      public override bool IsValid(out FormulaException exc)
      {
         if (this.m_soverSub != null)
         {
            if (!this.m_soverSub.IsValid(out exc))
               return false;
         }

         exc = null;

         // Not started means the input never began with the opener: invalid but with no error.
         // Started yet unclosed gives an error one character wide at the opener.
         if (!this.m_ended)
         {
            if (this.m_started)
               exc = new FormulaException("Nicht geschlossener Block", this.m_startPos, 1);
            return false;
         }
         else
            return true;
      }

      public override IExpression Expression
      {
         get
         {
            return new ExpressionBlock(this.m_expressions);
         }
      }

      /// <summary>
      /// byOwnSolver is true once the opener was read; inside an open block items come from the
      /// statement being typed or, between statements, from a fresh Solver over the outer
      /// Variables.
      /// </summary>
      public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
      {
         byOwnSolver = this.m_started;

         if (this.m_started && !this.m_ended)
         {
            if (this.m_soverSub != null)
               return this.m_soverSub.GetIntellisenseItems();
            else
               return new Solver(this.m_parser, this.Variables).GetIntellisenseItems();
         }

         return new IIntellisenseItem[0];
      }

      List<IVariable> m_variablesRuntime = null;
      /// <summary>
      /// Lazily made copy of Variables handed to the block's sub-solvers; being a separate list,
      /// entries added to it do not reach the caller's list.
      /// </summary>
      List<IVariable> VariablesRuntime
      {
         get
         {
            if (this.m_variablesRuntime == null)
            {
               this.m_variablesRuntime = new List<IVariable>(this.Variables);
            }

            return this.m_variablesRuntime;
         }
      }

      Solver m_soverSub = null;

      public override IHelpDescriptor HelpDescriptor
      {
         get
         {
            HelpDescriptor hd = new HelpDescriptor("Anweisungsblöcke", new string[] { this.m_parser.Setting.BlockOpenChar.ToString(), this.m_parser.Setting.BlockCloseChar.ToString() },
               "Es ist möglich, mehrere Anweisungen zusammenzufassen.",
               "Mehrere Anweisungen werden zwischen die Zeichen " +
               this.m_parser.Setting.BlockOpenChar +
               " und " + this.m_parser.Setting.BlockCloseChar + " gestellt.\nEin Anweisungsblock hat keinen Rückgabewert." +
               " Variablen , welche in einem Block initialisiert werden, sind nur innerhalb des Blockes gültig." +
               " Blöcke können auch ineinander geschachtelt werden.");


            hd.Paragraphs.Add(new Paragraph("Beispiel",
               "a " + '=' + " 12\n" + "c " + '=' + " 5\n" + this.m_parser.Setting.BlockOpenChar + '\n' + "  b " + '=' + " a\n" + "  c " + new Objects.OperatorAssign().Name + " b\n" + this.m_parser.Setting.BlockCloseChar + $"\nc",
               "\nAblauf:" +
               "\n  -die Variable a wird erstellt, ihr der Wert 12 zugewiesen" +
               "\n  -die Variable c wird erstellt, ihr der Wert 5 zugewiesen" +
               "\n  -der Anweisungsblock wird eröffnet" +
               "\n  -die Variable b wird erstellt, ihr der Wert von a, also 12, zugewiesen" +
               "\n  -der Variablen c wird der Wert von b, also 12, zugewiesen" +
               "\n  -der Anweisungsblock wird geschlossen" +
               "\n  -der Wert von c wird zurückgegeben" +
               "\n\n" +
               "Die Variable b ist nur innerhalb des Blockes gültig." +
               " Ohne der abschließenden Zeile würde der Wert der letzten Anweisung vor dem Block, also 5, zurückgegeben werden." +
               " Mit der Zeile wird der aktuelle Wert von c, also 12 zurückgegeben."));

            return hd;
         }
      }
   }
}
