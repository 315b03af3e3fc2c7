/*
 * Numeric kinds; NoNumber is an alias of None, both zero.
 */
namespace Calvitro.Parser3
{
	public enum NumberType
	{
		None,
		NoNumber = None,
		Byte,
		SByte,
		Short,
		UShort,
		Int,
		UInt,
		Long,
		ULong,
		Float,
		Double,
		Decimal
	}
}
