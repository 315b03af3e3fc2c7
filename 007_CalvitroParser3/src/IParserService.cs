namespace Calvitro.Parser3
{
	/// <summary>
	/// service to acess current parser by context
	/// </summary>
	public interface IParserService
	{
		/// <summary>
		/// return the current parser if found, otherwise return null
		/// </summary>
		Parser GetParser(System.ComponentModel.ITypeDescriptorContext context);
	}
}
