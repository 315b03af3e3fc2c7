/*
 * Configures a parser for integer arithmetic with the same case-insensitive setting and empty
 * suffix table as ParserFloat. It registers no constant creator, no power operator and no
 * constants, and only Abs, Max and Min from System.Math. Functions go through
 * ExpressionCreatorFunction instead of the float variant.
 */
using System;
using Calvitro.Parser3.Int;

namespace Calvitro.Parser3
{
    public class ParserInt : Parser
    {
        public ParserInt()
        {
            Setting.StringComparison = StringComparison.CurrentCultureIgnoreCase;
            Setting.NumberSuffixDictionary.Clear();
            AddExpressionCreator(typeof(ExpressionCreatorNumberI));
            AddExpressionCreator(typeof(ExpressionCreatorBracket));
            AddOperator(new OperatorAdditionI());
            AddOperator(new OperatorSubtractionI());
            AddOperator(new OperatorMultiplyI());
            AddOperator(new OperatorDivisionI());
            AddOperator(new OperatorModulusI());
            AddOperator(new OperatorMinusI());
            AddOperator(new OperatorPlusI());
            AddExpressionCreator(typeof(ExpressionCreatorFunction));

            AddFunction(new ParserFunctionStatic(typeof(Math), "Abs"), HelpDescriptionProvider.FuncDescrAbs);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Max"), HelpDescriptionProvider.FuncDescrMax);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Min"), HelpDescriptionProvider.FuncDescrMin);
        }
    }
}
