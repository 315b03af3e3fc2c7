/*
 * Configures a Parser for double arithmetic. The constructor sets culture-aware case-insensitive
 * comparison, empties the number suffix table, and registers expression creators for numbers,
 * constants, brackets and function calls. It adds eight double operators, the constants Pi and E,
 * and a set of System.Math functions, each paired with a help description. Everything happens in
 * the constructor, so the instance is fully configured as soon as it is created.
 */
using System;
using Calvitro.Parser3.Double;

namespace Calvitro.Parser3
{
    public class ParserDouble : Parser
    {
        public ParserDouble()
        {
            // Comparisons that consult Setting.StringComparison ignore case under the current
            // culture, including the keyword matching in ExpressionCreatorTryCatch.
            Setting.StringComparison = StringComparison.CurrentCultureIgnoreCase;
            // Clears every entry from the settings' number suffix table.
            Setting.NumberSuffixDictionary.Clear();
            AddExpressionCreator(typeof(ExpressionCreatorNumberD));
            AddExpressionCreator(typeof(ExpressionCreatorConstant));
            AddExpressionCreator(typeof(ExpressionCreatorBracket));
            AddOperator(new OperatorAdditionD());
            AddOperator(new OperatorSubtractionD());
            AddOperator(new OperatorMultiplyD());
            AddOperator(new OperatorDivisionD());
            AddOperator(new OperatorModulusD());
            AddOperator(new OperatorPowD());
            AddOperator(new OperatorMinusD());
            AddOperator(new OperatorPlusD());

            // With ConstantMode.Constant, a Constant<T> reports IsConstant true whatever T is.
            AddConstant<double>("Pi", Math.PI, ConstantMode.Constant, "Die Kreiszahl");
            AddConstant<double>("E", Math.E, ConstantMode.Constant, "Die eulersche Konstante");

            // The function creator is registered before the functions that it turns into call
            // expressions.
            AddExpressionCreator(typeof(ExpressionCreatorFunction));
            // Each function binds a public static System.Math method by name together with its
            // help text.
            AddFunction(new ParserFunctionStatic(typeof (Math), "Abs"), HelpDescriptionProvider.FuncDescrAbs);
            AddFunction(new ParserFunctionStatic(typeof (Math), "Acos"), HelpDescriptionProvider.FuncDescrAcos);
            AddFunction(new ParserFunctionStatic(typeof (Math), "Asin"), HelpDescriptionProvider.FuncDescrAsin);
            AddFunction(new ParserFunctionStatic(typeof (Math), "Atan"), HelpDescriptionProvider.FuncDescrAtan);
            AddFunction(new ParserFunctionStatic(typeof (Math), "Atan2"), HelpDescriptionProvider.FuncDescrAtan2);
            AddFunction(new ParserFunctionStatic(typeof (Math), "Ceiling"), HelpDescriptionProvider.FuncDescrCeiling);
            AddFunction(new ParserFunctionStatic(typeof (Math), "Cos"), HelpDescriptionProvider.FuncDescrCos);
            AddFunction(new ParserFunctionStatic(typeof (Math), "Cosh"), HelpDescriptionProvider.FuncDescrCosH);
            AddFunction(new ParserFunctionStatic(typeof (Math), "Exp"), HelpDescriptionProvider.FuncDescrExp);
            AddFunction(new ParserFunctionStatic(typeof (Math), "Floor"), HelpDescriptionProvider.FuncDescrFloor);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Log"), HelpDescriptionProvider.FuncDescrLog);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Log10"), HelpDescriptionProvider.FuncDescrLog10);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Max"), HelpDescriptionProvider.FuncDescrMax);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Min"), HelpDescriptionProvider.FuncDescrMin);
            AddFunction(new ParserFunctionStatic(typeof (Math), "Pow"), HelpDescriptionProvider.FuncDescrPow);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Sin"), HelpDescriptionProvider.FuncDescrSin);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Sinh"), HelpDescriptionProvider.FuncDescrSinH);
            AddFunction(new ParserFunctionStatic(typeof (Math), "Sqrt"), HelpDescriptionProvider.FuncDescrSqrt);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Tan"), HelpDescriptionProvider.FuncDescrTan);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Tanh"), HelpDescriptionProvider.FuncDescrTanH);
            AddFunction(new ParserFunctionStatic(typeof (Math), "Truncate"), HelpDescriptionProvider.FuncDescrTruncate);
        }
    }
}
