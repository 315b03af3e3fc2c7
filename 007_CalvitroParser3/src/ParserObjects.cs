/*
 * Configures a parser for object expressions by registering its building blocks in the
 * constructor. These are the expression creators, the operators, the constants Pi and E, functions
 * that wrap System.Math methods plus IIF and TypeOf, and a whitelist type filter. Expression
 * creators are registered by Type, while operators and functions are registered as instances. The
 * class defines nothing else, so parsing itself is left to the Parser base class.
 */
using System;
using Calvitro.Parser3.Objects;

namespace Calvitro.Parser3
{
    /// <summary>
    /// Stellt einen Parser bereit, er mit Objekten umgehen kann.
    /// </summary>
    /// <example>
    /// z.B.:
    ///   Label label = new Label();
    ///   ParserObjects parserObj = new ParserObjects();
    ///   parserObj.AddVariable("label", label);
    ///   Solver solver = parserObj.CreateSolver("label.Text = 2.ToString()");
    ///   solver.Execute();
    /// </example>
    public class ParserObjects : Parser
    {
        /// <summary>
        /// All registration happens in the constructor, so each new instance carries the full set.
        /// </summary>
        public ParserObjects()
        {
            // Creators are passed as types. ExpressionCreatorBool takes a parser and a variable
            // list in its constructor, and ExpressionCreatorMethod also takes a base expression.
            AddExpressionCreator(typeof(ExpressionCreatorString));
            AddExpressionCreator(typeof(ExpressionCreatorNumber));
            AddExpressionCreator(typeof(ExpressionCreatorBracket));
            AddExpressionCreator(typeof(ExpressionCreatorVariable));
            AddExpressionCreator(typeof(ExpressionCreatorConstant));
            // Boolean literals are the true and false words as translated by the parser setting.
            AddExpressionCreator(typeof(ExpressionCreatorBool));
            AddExpressionCreator(typeof(ExpressionCreatorVariableInit));
            AddExpressionCreator(typeof(ExpressionCreatorNull));
            // ExpressionCreatorMethod looks up static methods when its base expression is an
            // ExpressionTypeReference.
            AddExpressionCreator(typeof(ExpressionCreatorTypeReference));
            AddExpressionCreator(typeof(ExpressionCreatorProperty));
            // Reads a method call after a preceding expression and the member separator, as in
            // 2.ToString().
            AddExpressionCreator(typeof(ExpressionCreatorMethod));
            AddExpressionCreator(typeof(ExpressionCreatorIf));
            AddExpressionCreator(typeof(ExpressionCreatorBlock));
            AddExpressionCreator(typeof(ExpressionCreatorReturn));
            AddExpressionCreator(typeof(ExpressionCreatorRemark));
            AddExpressionCreator(typeof(ExpressionCreatorException));
            AddExpressionCreator(typeof(ExpressionCreatorTryCatch));

            // OperatorUnaryCreator gives OperatorExplicit special handling when it is among the
            // parser's unary operators: it reads '(' followed by a type reference and ')'.
            AddOperator(new OperatorExplicit());

            AddOperator(new OperatorPow());

            AddOperator(new OperatorAddition());
            AddOperator(new OperatorMultiply());
            AddOperator(new OperatorDivision());
            AddOperator(new OperatorModulus());
            AddOperator(new OperatorSubtraction());

            AddOperator(new OperatorLeftShift());
            AddOperator(new OperatorRightShift());

            AddOperator(new OperatorLessThan());
            AddOperator(new OperatorLessThanOrEqual());
            AddOperator(new OperatorGreaterThan());
            AddOperator(new OperatorGreaterThanOrEqual());
            AddOperator(new OperatorIs());
            AddOperator(new OperatorAs());

            AddOperator(new OperatorEquality());
            AddOperator(new OperatorInequality());

            AddOperator(new OperatorExclusiveOr());

            AddOperator(new OperatorBitwiseAnd());

            AddOperator(new OperatorBitwiseOr());

            AddOperator(new OperatorLogicalAnd());

            AddOperator(new OperatorLogicalOr());

            // Plain assignment followed by the compound forms for *, /, %, + and -.
            AddOperator(new OperatorAssign());
            AddOperator(new OperatorAssignMultiply());
            AddOperator(new OperatorAssignDivide());
            AddOperator(new OperatorAssignModulus());
            AddOperator(new OperatorAssignAdd());
            AddOperator(new OperatorAssignSubtraction());

            // These four are registered through the same AddOperator call as all the operators
            // above.
            AddOperator(new OperatorMinus());
            AddOperator(new OperatorPlus());
            AddOperator(new OperatorNegation());
            AddOperator(new OperatorBitwiseCompl());

            #region Konstanten

            // Pi and E take their values from Math.PI and Math.E. Both are registered in
            // ConstantMode.Constant with a short description.
            AddConstant<double>("Pi", Math.PI, ConstantMode.Constant, "Die Kreiszahl");
            AddConstant<double>("E", Math.E, ConstantMode.Constant, "Die eulersche Konstante");


            #endregion

            // The function creator is registered here, after the constants and separately from the
            // other creators, and is followed by the functions.
            AddExpressionCreator(typeof(ExpressionCreatorFunction));
            // Each entry wraps the public Math method of the given name and pairs it with a
            // callback that supplies its help text. Math has several overloads for names such as
            // Abs, Max, Min, Log and Round.
            AddFunction(new ParserFunctionStatic(typeof(Math), "Abs"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrAbs));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Acos"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrAcos));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Asin"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrAsin));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Atan"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrAtan));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Atan2"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrAtan2));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Ceiling"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrCeiling));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Cos"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrCos));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Cosh"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrCosH));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Exp"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrExp));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Floor"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrFloor));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Log"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrLog));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Log10"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrLog10));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Max"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrMax));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Min"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrMin));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Pow"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrPow));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Sign"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrSign));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Sin"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrSin));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Sinh"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrSinH));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Sqrt"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrSqrt));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Tan"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrTan));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Tanh"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrTanH));
            AddFunction(new ParserFunctionStatic(typeof(Math), "Truncate"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrTruncate));
            // Round is registered last among the Math functions, after Truncate.
            AddFunction(new ParserFunctionStatic(typeof(Math), "Round"), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrRound));

            // Two functions not taken from Math, each with its own help callback.
            AddFunction(new Function_IIF(), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrIif));
            AddFunction(new Function_TypeOf(), new GetFunctionDescriptorCallback(HelpDescriptionProvider.FuncDescrTypeof));

            // The whitelist holds Boolean, the signed and unsigned integer types from 8 to 64
            // bits, Single, Double and String. Decimal, Char and Object are not added.
            TypeFilterWhiteList typeFilter = new TypeFilterWhiteList();
            
            typeFilter.Add(typeof(Boolean));

            typeFilter.Add(typeof(Byte));
            typeFilter.Add(typeof(SByte));

            typeFilter.Add(typeof(Int16));
            typeFilter.Add(typeof(UInt16));

            typeFilter.Add(typeof(Int32));
            typeFilter.Add(typeof(UInt32));

            typeFilter.Add(typeof(Int64));
            typeFilter.Add(typeof(UInt64));

            typeFilter.Add(typeof(Single));
            typeFilter.Add(typeof(double));


            typeFilter.Add(typeof(String));

            // The filter takes effect only when assigned to the inherited TypeFilter property,
            // after all types have been added.
            TypeFilter = typeFilter;
        }
    }
}
