/*
 * Checks the parser classes end to end by solving formula text and comparing the result, covering
 * precedence, literals read with a format provider, functions, variables, the object parser's
 * comparisons and if blocks, error positions and Intellisense suggestions. Most tests go through
 * the Solve helper, which gives each call a new executer. Error tests call Solve on the parser
 * directly so that the thrown FormulaException can be inspected. The Intellisense tests feed a
 * Solver one character at a time instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvitro.Parser3;
using Xunit;

namespace Calvitro.Tests.Parser
{
    public class ParserTests
    {
        /// <summary>
        /// As 010's Databinder does it: a fresh executer, Solve, then the executer's exception.
        /// </summary>
        private static object Solve(Calvitro.Parser3.Parser parser, string text)
        {
            // The executer is created per call, and the test fails if it recorded an exception
            // even though Solve returned a value.
            IExpressionExecuter executer = ExpressionExecuter.Create();
            object solved = parser.Solve(text, executer);
            Assert.Null(executer.Exception);
            return solved;
        }

        [Fact]
        public void IntParserHonoursPrecedenceAndBrackets()
        {
            Assert.Equal(7, Solve(new ParserInt(), "1+2*3"));
            Assert.Equal(9, Solve(new ParserInt(), "(1+2)*3"));
            // Worked through: 4*3 = 12, -(2 - 1) % 2 = -1, so 10 - 12 - (-1) - 2 = -3; the leading
            // space is skipped.
            Assert.Equal(-3, Solve(new ParserInt(), " 10 - 4*3 - -(2 - 1) % 2 - 2"));
        }

        [Fact]
        public void DoubleParserGroupsEqualPrioritiesFromTheLeft()
        {
            Assert.Equal(7d, Solve(new ParserDouble(), "1+2*3"));
            // Left grouping gives (8/2)/2 = 2, while right grouping would give 8/(2/2) = 8.
            Assert.Equal(2d, Solve(new ParserDouble(), "8/2/2"));
            // Power also groups from the left here: (2^3)^2 = 64, not 2^(3^2) = 512.
            Assert.Equal(64d, Solve(new ParserDouble(), "2^3^2"));
        }

        [Fact]
        public void FloatParserPowerBindsTighterThanModulus()
        {
            Assert.Equal(1024f, Solve(new ParserFloat(), "2^10"));
            Assert.Equal(3f, Solve(new ParserFloat(), "7 % 4"));
            // 2^5 is taken first, giving 32 % 10 = 2; if % bound tighter the result would be 2^5 =
            // 32.
            Assert.Equal(2f, Solve(new ParserFloat(), "2^5 % 10"));
        }

        [Fact]
        public void IntParserReadsThousandsGroupedLiteral()
        {
            var parser = new ParserInt();
            parser.Setting.FormatProvider = System.Globalization.CultureInfo.InvariantCulture;
            // With the invariant culture, the comma in "1,000" is a group separator, so the
            // literal is 1000 and the sum is 1001.
            Assert.Equal(1001, Solve(parser, "1,000+1"));
        }

        [Fact]
        public void DoubleParserReadsLiteralsWithItsFormatProvider()
        {
            var parser = new ParserDouble();
            parser.Setting.FormatProvider = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
            // Under de-DE the comma is the decimal separator, so "1,5" reads as 1.5 and 1.5*2 = 3.
            Assert.Equal(3d, Solve(parser, "1,5*2"));
        }

        [Fact]
        public void FunctionsAndConstantsWithNestedArguments()
        {
            // Function names match regardless of case, and arguments are separated by ';': 0 +
            // Max(2; 5) = 5.
            Assert.Equal(5d, Solve(new ParserDouble(), "sin(0) + Max(2; abs(-5))"));
            // The comparison uses 12 decimal places because sin(pi/2) may differ from 1 in the
            // last bits.
            Assert.Equal(1d, (double)Solve(new ParserDouble(), "SIN(pi/2)"), 12);
            Assert.Equal(3, Solve(new ParserInt(), "Min(4; (1+2))"));
        }

        [Fact]
        public void VariableSetByTheCallerIsRead()
        {
            var parser = new ParserDouble();
            // The variable creator type is registered before the variable is added, so names such
            // as x can be read in the text.
            parser.AddExpressionCreator(typeof(ExpressionCreatorVariable));
            parser.AddVariable<double>("x", 3d, "Eingabe");

            Assert.Equal(10d, Solve(parser, "x*x+1"));
            // Compared exactly with Math.Sin, so the parser's sin gives the same double.
            Assert.Equal(Math.Sin(3d), Solve(parser, "sin(x)"));
        }

        [Fact]
        public void ObjectsParserJoinsStringsAndCompares()
        {
            Assert.Equal("abc", Solve(new ParserObjects(), "\"ab\" + \"c\""));
            Assert.Equal(false, Solve(new ParserObjects(), "3 >= 4"));
            Assert.Equal(true, Solve(new ParserObjects(), "1 + 2 == 3"));
            // The result is true only if && binds tighter than ||: (false && true) || true = true,
            // whereas false && (true || true) would give false.
            Assert.Equal(true, Solve(new ParserObjects(), "1 > 2 && 1 == 1 || 2 < 3"));
            Assert.Equal("ja", Solve(new ParserObjects(), "IIF(2 > 1; \"ja\"; \"nein\")"));
        }

        [Fact]
        public void ObjectsParserCastsDecimal()
        {
            // The m suffix makes 2.5 a decimal literal, and the cast to Int32 yields 2.
            Assert.Equal(2, Solve(new ParserObjects(), "(Int32)2.5m"));
        }

        [Fact]
        public void ObjectsParserComparesEqualBooleansByValue()
        {
            // The two sides are separate bool results, so these asserts show that equality
            // compares the values.
            Assert.Equal(false, Solve(new ParserObjects(), "(1 > 0) != (2 > 1)"));
            Assert.Equal(true, Solve(new ParserObjects(), "(1 > 0) == (2 > 1)"));
        }

        [Fact]
        public void IfBlockChoosesTheBranchAndSetsTheVariable()
        {
            // Statements are separated by newlines, braces group the true branch, and the bare h
            // on the last line is the result: 10 then += 1 gives 11.
            string text = "h = 0\nif (2 > 1)\n{\n   h = 10\n   h += 1\n}\nelse\n   h = 20\nh";
            Assert.Equal(11, Solve(new ParserObjects(), text));
            Assert.Equal(20, Solve(new ParserObjects(), text.Replace("2 > 1", "2 < 1")));
            // Without an else, a false condition leaves h at 0.
            Assert.Equal(0, Solve(new ParserObjects(), "h = 0\nif (1 > 2) h = 10\nh"));
        }

        [Fact]
        public void ElseWithoutStatementIsReportedFromItsFirstLetter()
        {
            var exc = Assert.Throws<FormulaException>(() => new ParserObjects().Solve("if (2 > 1) 1 else", ExpressionExecuter.Create()));
            // StartPos is zero-based: the 'e' of "else" is at index 13.
            Assert.Equal(13, exc.StartPos);
        }

        /// <summary>
        /// Each StartPos is the index where the fault is reported: the '*' at 1 with nothing after
        /// it, the second number at 2 in "1 2", and 0 for an unknown name, for empty or blank text,
        /// and for the unclosed bracket.
        /// </summary>
        [Theory]
        [InlineData("2*", 1)]
        [InlineData("foo", 0)]
        [InlineData("", 0)]
        [InlineData("   ", 0)]
        [InlineData("(1+2", 0)]
        [InlineData("1 2", 2)]
        public void InvalidTextIsRefusedWithFormulaException(string text, int startPos)
        {
            var exc = Assert.Throws<FormulaException>(() => new ParserDouble().Solve(text, ExpressionExecuter.Create()));
            Assert.Equal(startPos, exc.StartPos);
        }

        [Fact]
        public void IfConditionMustBeBool()
        {
            // The condition 1 + 2 gives a number, which the if statement refuses.
            Assert.Throws<FormulaException>(() => new ParserObjects().Solve("if (1 + 2) 3", ExpressionExecuter.Create()));
        }

        [Fact]
        public void IntellisenseListsTheNamesBegunByThePrefix()
        {
            var parser = new ParserDouble();
            var solver = new Solver(parser, new List<IVariable>());
            var enumerator = new StringEnumerator("2 + si");
            while (enumerator.MoveNext())
            {
                // Every character of the incomplete text must still be accepted; validity is
                // checked only afterwards.
                Assert.True(solver.AddChar(enumerator));
            }
            FormulaException exc;
            Assert.False(solver.IsValid(out exc));

            var names = solver.GetIntellisenseItems().Select(i => i.Name).ToList();
            // Only names starting with "si" in any case are listed, exactly these two and in this
            // order.
            Assert.Equal(new[] { "Sin", "Sinh" }, names);
        }

        [Fact]
        public void IntellisenseInsideFunctionArgumentComesFromTheArgument()
        {
            var parser = new ParserDouble();
            var solver = new Solver(parser, new List<IVariable>());
            var enumerator = new StringEnumerator("Max(1; P");
            while (enumerator.MoveNext())
            {
                Assert.True(solver.AddChar(enumerator));
            }
            var items = solver.GetIntellisenseItems().ToList();
            Assert.Contains(items, i => i.Name == "Pi" && i.Typ == IntellisenseTyp.Constant);
            Assert.Contains(items, i => i.Name == "Pow" && i.Typ == IntellisenseTyp.Function);
            // After the ';' the prefix P is completed within the argument, listing the constant Pi
            // and the function Pow but not Sin.
            Assert.DoesNotContain(items, i => i.Name == "Sin");
        }
    }
}
