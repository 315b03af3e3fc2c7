using System;

namespace Calvitro.Parser3
{
	/// <summary>
	/// Implementation eines Intellisence Eintrages
	/// </summary>
	public interface IIntellisenseItem : IComparable<IIntellisenseItem>
	{
		/// <summary>
		/// The kind of entry, used to tell keywords, functions and variables apart.
		/// </summary>
		IntellisenseTyp Typ {get;}
		string Name {get;}
	}

	/// <summary>
	/// beinhaltet die Typ-Information eines Intellisence-Eintrages
	/// </summary>
	public enum IntellisenseTyp
	{
		Constant,
		Variable,
		Keyword,
		Function,
		Property,
		Class,
		Struct,
		Interface,
		Enumeration
	}

}
