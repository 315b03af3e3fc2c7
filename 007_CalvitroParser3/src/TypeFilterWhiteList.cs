using System;
using System.Collections.Generic;

namespace Calvitro.Parser3
{
	/// <summary>
	/// Lets only the added types pass.
	/// </summary>
	[Serializable]
	public class TypeFilterWhiteList : ITypeFilter
	{
		private List<Type> m_types = new List<Type>();

		public void Add(Type type)
		{
			if (!m_types.Contains(type))
				m_types.Add(type);
		}

		public bool IsInFiler(Type type)
		{
			return m_types.Contains(type);
		}
	}
}
