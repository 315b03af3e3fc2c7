namespace Calvitro.Parser3
{
	/// <summary>
	/// A named constant with a value of type T.
	/// </summary>
	public interface IConstant<T> : IConstant
	{
	}
}
