/*
 * Exposes a wrapped value together with its Type.
 */
using System;

namespace Calvitro.Parser3.Proxys
{
	public interface IProxyObject
	{
		object Value { get; }
		Type ValueType { get;}
	}
}
