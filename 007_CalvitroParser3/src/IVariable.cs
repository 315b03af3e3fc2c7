/*
 * Named expression whose value is set through an executer and cloned via a service.
 */
namespace Calvitro.Parser3
{
	/// <summary>
	/// Interface einer Variabel
	/// </summary>
	public interface IVariable : IExpression
	{
		string Name { get; }
		void SetValue(object value, IExpressionExecuter expressionExecuter);
		IVariable Clone(IExpressionCloneService service);
	}
}
