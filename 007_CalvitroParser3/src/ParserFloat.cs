/*
 * Configures a parser for float arithmetic. It sets case-insensitive name matching and an empty
 * number suffix table, then registers the number, constant and bracket creators, the float
 * operators, and the constants Pi and E as float values. Finally it registers a function creator
 * and a set of System.Math functions, each paired with a help description. All registration
 * happens in the constructor, so each new instance is complete.
 */
using System;
using Calvitro.Parser3.Float;

namespace Calvitro.Parser3
{
    public class ParserFloat : Parser
    {
        public ParserFloat()
        {
            // ExpressionCreatorConstant compares characters with this setting, so "pi", "PI" and
            // "Pi" all resolve to the same constant.
            Setting.StringComparison = StringComparison.CurrentCultureIgnoreCase;
            Setting.NumberSuffixDictionary.Clear();
            AddExpressionCreator(typeof(ExpressionCreatorNumberF));
            AddExpressionCreator(typeof(ExpressionCreatorConstant));
            AddExpressionCreator(typeof(ExpressionCreatorBracket));
            AddOperator(new OperatorAdditionF());
            AddOperator(new OperatorSubtractionF());
            AddOperator(new OperatorMultiplyF());
            AddOperator(new OperatorDivisionF());
            AddOperator(new OperatorModulusF());
            AddOperator(new OperatorPowF());
            AddOperator(new OperatorMinusF());
            AddOperator(new OperatorPlusF());
            // Math.PI and Math.E are doubles; the cast stores them as float, so Pi becomes about
            // 3.1415927.
            AddConstant("Pi", (float)Math.PI, ConstantMode.Constant, "Die Kreiszahl");
            AddConstant("E", (float)Math.E, ConstantMode.Constant, "Die eulersche Konstante");

            AddExpressionCreator(typeof(ExpressionCreatorFunctionF));
            // Each entry names a Math method. Its overload is resolved from the argument types
            // only when a call is parsed, not here.
            AddFunction(new ParserFunctionStatic(typeof(Math), "Abs"), HelpDescriptionProvider.FuncDescrAbs);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Acos"), HelpDescriptionProvider.FuncDescrAcos);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Asin"), HelpDescriptionProvider.FuncDescrAsin);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Atan"), HelpDescriptionProvider.FuncDescrAtan);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Atan2"), HelpDescriptionProvider.FuncDescrAtan2);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Ceiling"), HelpDescriptionProvider.FuncDescrCeiling);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Cos"), HelpDescriptionProvider.FuncDescrCos);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Cosh"), HelpDescriptionProvider.FuncDescrCosH);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Exp"), HelpDescriptionProvider.FuncDescrExp);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Floor"), HelpDescriptionProvider.FuncDescrFloor);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Log"), HelpDescriptionProvider.FuncDescrLog);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Log10"), HelpDescriptionProvider.FuncDescrLog10);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Max"), HelpDescriptionProvider.FuncDescrMax);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Min"), HelpDescriptionProvider.FuncDescrMin);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Pow"), HelpDescriptionProvider.FuncDescrPow);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Sin"), HelpDescriptionProvider.FuncDescrSin);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Sinh"), HelpDescriptionProvider.FuncDescrSinH);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Sqrt"), HelpDescriptionProvider.FuncDescrSqrt);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Tan"), HelpDescriptionProvider.FuncDescrTan);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Tanh"), HelpDescriptionProvider.FuncDescrTanH);
            AddFunction(new ParserFunctionStatic(typeof(Math), "Truncate"), HelpDescriptionProvider.FuncDescrTruncate);
        }
    }
}
