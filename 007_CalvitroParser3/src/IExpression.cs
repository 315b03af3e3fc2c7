using System;

namespace Calvitro.Parser3
{
	/// <summary>
	/// delegate for methods creating clons in ICloneable
	/// </summary>
	public delegate IExpression CreateCloneCallback(IExpressionCloneService service);
	/// <summary>
	/// Interface eines zus端sammengesetzten Ausdrucks
	/// </summary>
	public interface IExpression
	{
		/// <summary>
		/// F端hrt den Ausdruck aus
		/// </summary>
		/// <param name="expressionExecuter">Schnittstelle zu allgemein benutzten Werten, welche w辰rend der Ausf端hrung ben端tigt werden kann (f端r Assigments)</param>
		/// <returns>Liefert das Ergebnis der Ausf端hrung</returns>
		object Execute(IExpressionExecuter expressionExecuter);
		/// <summary>
		/// The result type of Execute, known before the expression runs.
		/// </summary>
		Type ValueType { get; }
		bool IsConstant { get; }
		string ToString(ParserSettings settings);
		/// <summary>
		/// Returns an expression that may replace this one, for example a folded constant.
		/// </summary>
		IExpression Optimize(IExpressionExecuter expressionExecuter);
		IExpression[] SubExpressions { get; }
		/// <summary>
		/// Index refers to the position in SubExpressions.
		/// </summary>
		void SetSubExpression(int index, IExpression expression);
		/// <summary>
		/// Cloning goes through the service, so that shared sub-expressions can be handled by it.
		/// </summary>
		IExpression Clone(IExpressionCloneService service);
	}

	/// <summary>
	/// interface to share temporary values
	/// </summary>
	/// <remarks>
	/// in further settings it should be possible to declare variables as it should be possible to declare variables
	/// as possible in C#, but therefore a stroage of variables at execution time is requested
	/// </remarks>
	public interface IExpressionExecuter
	{
		/// <summary>
		/// Holds an exception raised during execution for the caller to read later.
		/// </summary>
		Exception Exception { get; set; }
	}

	/// <summary>
	/// Konstanten, welche im Body vom Ausdruck benutzt werden k旦nen
	/// </summary>
	public enum ConstantMode
	{
		NonConstant,
		Constant,
		/// <summary>
		/// Constant only when the value is a value type.
		/// </summary>
		IfValueType
	}

	/// <summary>
	/// service to support to clone expressions
	/// </summary>
	public interface IExpressionCloneService
	{
		/// <summary>
		/// The callback builds the clone when the service needs a new one.
		/// </summary>
		IExpression Clone(IExpression origin, CreateCloneCallback createCloneMethod);
	}
}
