/*
 * Contract deciding whether a given Type passes the filter.
 */
using System;

namespace Calvitro.Parser3
{
	public interface ITypeFilter
	{
		bool IsInFiler(Type type);
	}
}
