/*
 * Read-only help contracts: a descriptor with name, keywords, descriptions, paragraphs and their
 * count, an operator descriptor with a subset, and paragraphs pairing name, code and description.
 */
using System.Collections.Generic;

namespace Calvitro.Parser3
{
	public interface IHelpDescriptor
	{
		string Name { get; }
		IEnumerable<string> Keywords { get; }
		string ShortDescription { get; }
		string Description { get; }
		IEnumerable<IParagraph> Paragraphs { get; }
		int ParagraphsCount { get; }
	}


	public interface IOperatorDescriptor
	{
		string Name { get; }
		string Description { get; }
		IEnumerable<IParagraph> Paragraphs { get;}
	}

	public interface IParagraph
	{
		string Name { get; }
		string Code { get; }
		string Description { get; }
	}
}
