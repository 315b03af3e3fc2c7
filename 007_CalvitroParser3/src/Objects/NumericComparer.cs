/*
 * Orders two boxed numeric values that may be of different primitive types, giving -1, 0 or 1
 * through the out parameter and returning true when a comparison was possible. Enums on either
 * side are first unboxed to their underlying integer type and reboxed, so they compare by numeric
 * value. The method then branches on the exact runtime type of the left value and, inside that, on
 * the type of the right value. It applies C#'s built-in < and > operators, whose implicit
 * promotions decide how mixed types meet. It keeps no state, and the <= operator calls it only
 * after reflection finds no op_LessThanOrEqual method for the operand types.
 */
using System;

namespace Calvitro.Parser3.Objects
{
	using Double = System.Double;
	/// <summary>
	/// Helper class which is used to compare numeric values at runtime.
	/// </summary>
	internal static class NumericComparer
	{
		/// <summary>
		/// Gets a value indicating if the values could be compared and sets 
		/// the out param <paramref name="result"/> to -1 if <paramref name="leftValue"/> 
		/// is smaller than <paramref name="rightValue"/>, 0 if they are equal and 1 
		/// if <paramref name="leftValue"/> is greater than <paramref name="rightValue"/>.
		/// </summary>
		public static bool TryCompareValues
		(
		  object leftValue,
		  object rightValue,
		  out Int32 result)
		{
			// cast enums to fit direct comparison operators
			if (leftValue is Enum)
			{
				// Enum.GetUnderlyingType gives the enum's storage type, and each branch unboxes
				// the boxed enum straight to that type and reboxes it as a plain integer. For an
				// Int32-backed enum with value 3, leftValue becomes a boxed Int32 3 and reaches
				// the Int32 branch below. Left as an enum, it would match none of the type tests.
				// Once leftValue is reassigned, the remaining tests in this list cannot match, so
				// at most one assignment takes effect.
				Type enumType = Enum.GetUnderlyingType (leftValue.GetType());
				// Unboxing a boxed enum to any type other than its exact underlying type throws
				// InvalidCastException, which is why the cast is chosen by enumType instead of
				// using one fixed conversion.
				if (enumType == typeof (Byte)) leftValue = (Byte) leftValue;
				if (enumType == typeof (SByte)) leftValue = (SByte) leftValue;
				if (enumType == typeof (UInt16)) leftValue = (UInt16) leftValue;
				if (enumType == typeof (Int16)) leftValue = (Int16) leftValue;
				if (enumType == typeof (UInt32)) leftValue = (UInt32) leftValue;
				if (enumType == typeof (Int32)) leftValue = (Int32) leftValue;
				if (enumType == typeof (UInt64)) leftValue = (UInt64) leftValue;
				if (enumType == typeof (Int64)) leftValue = (Int64) leftValue;
			}
			// The right operand is normalized the same way and independently of the left. An enum
			// can therefore be compared with a plain number, or with an enum of another type, by
			// underlying value alone.
			if (rightValue is Enum)
			{
				Type enumType = Enum.GetUnderlyingType (rightValue.GetType());
				if (enumType == typeof (Byte)) rightValue = (Byte) rightValue;
				if (enumType == typeof (SByte)) rightValue = (SByte) rightValue;
				if (enumType == typeof (UInt16)) rightValue = (UInt16) rightValue;
				if (enumType == typeof (Int16)) rightValue = (Int16) rightValue;
				if (enumType == typeof (UInt32)) rightValue = (UInt32) rightValue;
				if (enumType == typeof (Int32)) rightValue = (Int32) rightValue;
				if (enumType == typeof (UInt64)) rightValue = (UInt64) rightValue;
				if (enumType == typeof (Int64)) rightValue = (Int64) rightValue;
			}

			//Compare
			if (leftValue is Byte)
			{
				// From here the code dispatches on the exact boxed type of leftValue and then of
				// rightValue. The is test on a boxed value matches only its own type, so a boxed
				// Int32 never enters an Int64 branch. Each matching pair sets result and returns
				// true at once, so at most one comparison runs. A null or non-numeric value such
				// as a string or Boolean matches no test and falls through to the end.
				if (rightValue is Byte)
				{
					// Every branch uses the same ternary: it tests < first, then >, and yields 0
					// only when neither holds. Two Bytes are promoted to int, so 10 against 200
					// gives -1.
					result = (Byte) leftValue < (Byte) rightValue ? -1 : 
						(Byte) leftValue > (Byte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is SByte)
				{
					// Mixed signedness is handled by promotion, not by wrapping. Byte and SByte
					// both become int, so Byte 200 against SByte -1 compares 200 > -1 and gives 1.
					result = (Byte) leftValue < (SByte) rightValue ? -1 : 
						(Byte) leftValue > (SByte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt16)
				{
					result = (Byte) leftValue < (UInt16) rightValue ? -1 : 
						(Byte) leftValue > (UInt16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int16)
				{
					result = (Byte) leftValue < (Int16) rightValue ? -1 : 
						(Byte) leftValue > (Int16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Char)
				{
					// A Char compares by its UTF-16 code unit promoted to int, so Byte 66 against
					// 'A' (65) gives 1.
					result = (Byte) leftValue < (Char) rightValue ? -1 : 
						(Byte) leftValue > (Char) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt32)
				{
					result = (Byte) leftValue < (UInt32) rightValue ? -1 : 
						(Byte) leftValue > (UInt32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int32)
				{
					result = (Byte) leftValue < (Int32) rightValue ? -1 : 
						(Byte) leftValue > (Int32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt64)
				{
					// Byte converts implicitly to ulong without loss because both are unsigned, so
					// this pair compiles and compares exactly.
					result = (Byte) leftValue < (UInt64) rightValue ? -1 : 
						(Byte) leftValue > (UInt64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int64)
				{
					result = (Byte) leftValue < (Int64) rightValue ? -1 : 
						(Byte) leftValue > (Int64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Single)
				{
					// Against Single the byte is converted to float, which holds every Byte value
					// exactly.
					result = (Byte) leftValue < (Single) rightValue ? -1 : 
						(Byte) leftValue > (Single) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Double)
				{
					result = (Byte) leftValue < (Double) rightValue ? -1 : 
						(Byte) leftValue > (Double) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Decimal)
				{
					// The byte is converted exactly to decimal and compared with decimal
					// operators.
					result = (Byte) leftValue < (Decimal) rightValue ? -1 : 
						(Byte) leftValue > (Decimal) rightValue ? 1 : 0;
					return true;
				}
			}//end if
			// The SByte block mirrors the Byte block except that it has no UInt64 case. C# defines
			// no comparison operator between a signed integer and ulong, so an SByte paired with a
			// UInt64 matches nothing here and the method returns false.
			if (leftValue is SByte)
			{
				if (rightValue is Byte)
				{
					result = (SByte) leftValue < (Byte) rightValue ? -1 : 
						(SByte) leftValue > (Byte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is SByte)
				{
					result = (SByte) leftValue < (SByte) rightValue ? -1 : 
						(SByte) leftValue > (SByte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt16)
				{
					result = (SByte) leftValue < (UInt16) rightValue ? -1 : 
						(SByte) leftValue > (UInt16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int16)
				{
					result = (SByte) leftValue < (Int16) rightValue ? -1 : 
						(SByte) leftValue > (Int16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Char)
				{
					result = (SByte) leftValue < (Char) rightValue ? -1 : 
						(SByte) leftValue > (Char) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt32)
				{
					// SByte and UInt32 are both promoted to long, so SByte -1 against UInt32
					// 4000000000 gives -1 and not a wrapped result.
					result = (SByte) leftValue < (UInt32) rightValue ? -1 :
						(SByte) leftValue > (UInt32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int32)
				{
					result = (SByte) leftValue < (Int32) rightValue ? -1 : 
						(SByte) leftValue > (Int32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int64)
				{
					result = (SByte) leftValue < (Int64) rightValue ? -1 : 
						(SByte) leftValue > (Int64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Single)
				{
					result = (SByte) leftValue < (Single) rightValue ? -1 : 
						(SByte) leftValue > (Single) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Double)
				{
					result = (SByte) leftValue < (Double) rightValue ? -1 : 
						(SByte) leftValue > (Double) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Decimal)
				{
					result = (SByte) leftValue < (Decimal) rightValue ? -1 : 
						(SByte) leftValue > (Decimal) rightValue ? 1 : 0;
					return true;
				}
			}//end if
			// UInt16 is unsigned, so unlike SByte and Int16 it can be compared with UInt64 and
			// keeps that case among its twelve right-hand types.
			if (leftValue is UInt16)
			{
				if (rightValue is Byte)
				{
					result = (UInt16) leftValue < (Byte) rightValue ? -1 : 
						(UInt16) leftValue > (Byte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is SByte)
				{
					result = (UInt16) leftValue < (SByte) rightValue ? -1 : 
						(UInt16) leftValue > (SByte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt16)
				{
					result = (UInt16) leftValue < (UInt16) rightValue ? -1 : 
						(UInt16) leftValue > (UInt16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int16)
				{
					// UInt16 and Int16 both become int, so UInt16 65535 against Int16 -1 gives 1.
					result = (UInt16) leftValue < (Int16) rightValue ? -1 : 
						(UInt16) leftValue > (Int16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Char)
				{
					result = (UInt16) leftValue < (Char) rightValue ? -1 : 
						(UInt16) leftValue > (Char) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt32)
				{
					result = (UInt16) leftValue < (UInt32) rightValue ? -1 : 
						(UInt16) leftValue > (UInt32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int32)
				{
					result = (UInt16) leftValue < (Int32) rightValue ? -1 : 
						(UInt16) leftValue > (Int32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt64)
				{
					// The ushort is widened to ulong, and every value up to 65535 converts
					// exactly.
					result = (UInt16) leftValue < (UInt64) rightValue ? -1 : 
						(UInt16) leftValue > (UInt64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int64)
				{
					result = (UInt16) leftValue < (Int64) rightValue ? -1 : 
						(UInt16) leftValue > (Int64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Single)
				{
					result = (UInt16) leftValue < (Single) rightValue ? -1 : 
						(UInt16) leftValue > (Single) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Double)
				{
					result = (UInt16) leftValue < (Double) rightValue ? -1 : 
						(UInt16) leftValue > (Double) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Decimal)
				{
					result = (UInt16) leftValue < (Decimal) rightValue ? -1 :
						(UInt16) leftValue > (Decimal) rightValue ? 1 : 0;
					return true;
				}
			}
			// Int16 pairs like SByte: it takes every integer type, Char, both floating types and
			// Decimal, but not UInt64, for which C# has no operator. An Int16 with a UInt64
			// therefore returns false.
			if (leftValue is Int16)
			{
				if (rightValue is Byte)
				{
					result = (Int16) leftValue < (Byte) rightValue ? -1 : 
						(Int16) leftValue > (Byte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is SByte)
				{
					result = (Int16) leftValue < (SByte) rightValue ? -1 : 
						(Int16) leftValue > (SByte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt16)
				{
					result = (Int16) leftValue < (UInt16) rightValue ? -1 :
						(Int16) leftValue > (UInt16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int16)
				{
					result = (Int16) leftValue < (Int16) rightValue ? -1 : 
						(Int16) leftValue > (Int16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Char)
				{
					result = (Int16) leftValue < (Char) rightValue ? -1 : 
						(Int16) leftValue > (Char) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt32)
				{
					// Int16 with UInt32 promotes both to long, keeping every negative Int16 below
					// every UInt32.
					result = (Int16) leftValue < (UInt32) rightValue ? -1 : 
						(Int16) leftValue > (UInt32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int32)
				{
					result = (Int16) leftValue < (Int32) rightValue ? -1 : 
						(Int16) leftValue > (Int32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int64)
				{
					result = (Int16) leftValue < (Int64) rightValue ? -1 : 
						(Int16) leftValue > (Int64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Single)
				{
					result = (Int16) leftValue < (Single) rightValue ? -1 : 
						(Int16) leftValue > (Single) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Double)
				{
					result = (Int16) leftValue < (Double) rightValue ? -1 : 
						(Int16) leftValue > (Double) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Decimal)
				{
					result = (Int16) leftValue < (Decimal) rightValue ? -1 : 
						(Int16) leftValue > (Decimal) rightValue ? 1 : 0;
					return true;
				}
			}
			// Char on the left behaves like an unsigned 16-bit value, so it accepts all twelve
			// right-hand types including UInt64 and Decimal.
			if (leftValue is Char)
			{
				if (rightValue is Byte)
				{
					result = (Char) leftValue < (Byte) rightValue ? -1 : 
						(Char) leftValue > (Byte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is SByte)
				{
					result = (Char) leftValue < (SByte) rightValue ? -1 :
						(Char) leftValue > (SByte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt16)
				{
					result = (Char) leftValue < (UInt16) rightValue ? -1 : 
						(Char) leftValue > (UInt16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int16)
				{
					result = (Char) leftValue < (Int16) rightValue ? -1 : 
						(Char) leftValue > (Int16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Char)
				{
					// Two Chars compare by code unit only, so 'Z' (90) is less than 'a' (97). No
					// culture or case rules apply.
					result = (Char) leftValue < (Char) rightValue ? -1 : 
						(Char) leftValue > (Char) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt32)
				{
					result = (Char) leftValue < (UInt32) rightValue ? -1 : 
						(Char) leftValue > (UInt32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int32)
				{
					result = (Char) leftValue < (Int32) rightValue ? -1 : 
						(Char) leftValue > (Int32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt64)
				{
					result = (Char) leftValue < (UInt64) rightValue ? -1 : 
						(Char) leftValue > (UInt64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int64)
				{
					result = (Char) leftValue < (Int64) rightValue ? -1 : 
						(Char) leftValue > (Int64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Single)
				{
					result = (Char) leftValue < (Single) rightValue ? -1 :
						(Char) leftValue > (Single) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Double)
				{
					result = (Char) leftValue < (Double) rightValue ? -1 : 
						(Char) leftValue > (Double) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Decimal)
				{
					result = (Char) leftValue < (Decimal) rightValue ? -1 :
						(Char) leftValue > (Decimal) rightValue ? 1 : 0;
					return true;
				}
			}//end if
			// UInt32 on the left also covers all twelve right-hand types, since uint converts
			// implicitly to ulong and to long.
			if (leftValue is UInt32)
			{
				if (rightValue is Byte)
				{
					result = (UInt32) leftValue < (Byte) rightValue ? -1 :
						(UInt32) leftValue > (Byte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is SByte)
				{
					result = (UInt32) leftValue < (SByte) rightValue ? -1 : 
						(UInt32) leftValue > (SByte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt16)
				{
					result = (UInt32) leftValue < (UInt16) rightValue ? -1 : 
						(UInt32) leftValue > (UInt16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int16)
				{
					result = (UInt32) leftValue < (Int16) rightValue ? -1 : 
						(UInt32) leftValue > (Int16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Char)
				{
					result = (UInt32) leftValue < (Char) rightValue ? -1 : 
						(UInt32) leftValue > (Char) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt32)
				{
					result = (UInt32) leftValue < (UInt32) rightValue ? -1 :
						(UInt32) leftValue > (UInt32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int32)
				{
					// UInt32 with Int32 promotes both to long, so UInt32 3000000000 against Int32
					// -5 gives 1 and not a signed-overflow comparison.
					result = (UInt32) leftValue < (Int32) rightValue ? -1 :
						(UInt32) leftValue > (Int32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt64)
				{
					result = (UInt32) leftValue < (UInt64) rightValue ? -1 : 
						(UInt32) leftValue > (UInt64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int64)
				{
					// The uint widens to long, so the comparison is exact over both full ranges.
					result = (UInt32) leftValue < (Int64) rightValue ? -1 : 
						(UInt32) leftValue > (Int64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Single)
				{
					result = (UInt32) leftValue < (Single) rightValue ? -1 : 
						(UInt32) leftValue > (Single) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Double)
				{
					result = (UInt32) leftValue < (Double) rightValue ? -1 : 
						(UInt32) leftValue > (Double) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Decimal)
				{
					result = (UInt32) leftValue < (Decimal) rightValue ? -1 :
						(UInt32) leftValue > (Decimal) rightValue ? 1 : 0;
					return true;
				}
			}
			// Int32 on the left again has no UInt64 case, for the same reason as SByte and Int16,
			// so that pair returns false.
			if (leftValue is Int32)
			{
				if (rightValue is Byte)
				{
					result = (Int32) leftValue < (Byte) rightValue ? -1 : 
						(Int32) leftValue > (Byte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is SByte)
				{
					result = (Int32) leftValue < (SByte) rightValue ? -1 : 
						(Int32) leftValue > (SByte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt16)
				{
					result = (Int32) leftValue < (UInt16) rightValue ? -1 :
						(Int32) leftValue > (UInt16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int16)
				{
					result = (Int32) leftValue < (Int16) rightValue ? -1 :
						(Int32) leftValue > (Int16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Char)
				{
					result = (Int32) leftValue < (Char) rightValue ? -1 : 
						(Int32) leftValue > (Char) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt32)
				{
					// Int32 and UInt32 meet as long, so Int32 -1 against UInt32 0 gives -1.
					result = (Int32) leftValue < (UInt32) rightValue ? -1 :
						(Int32) leftValue > (UInt32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int32)
				{
					result = (Int32) leftValue < (Int32) rightValue ? -1 :
						(Int32) leftValue > (Int32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int64)
				{
					result = (Int32) leftValue < (Int64) rightValue ? -1 :
						(Int32) leftValue > (Int64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Single)
				{
					// Int32 against Single converts the int to float, which is exact only up to
					// 2^24. Int32 16777217 becomes 16777216f, so against Single 16777216 the
					// result is 0.
					result = (Int32) leftValue < (Single) rightValue ? -1 :
						(Int32) leftValue > (Single) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Double)
				{
					result = (Int32) leftValue < (Double) rightValue ? -1 :
						(Int32) leftValue > (Double) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Decimal)
				{
					result = (Int32) leftValue < (Decimal) rightValue ? -1 :
						(Int32) leftValue > (Decimal) rightValue ? 1 : 0;
					return true;
				}
			}
			// UInt64 on the left takes only Byte, UInt16, Char, UInt32, UInt64, Single, Double and
			// Decimal, the right-hand types that have a C# comparison with ulong. SByte, Int16,
			// Int32 and Int64 right values fall through and return false.
			if (leftValue is UInt64)
			{
				if (rightValue is Byte)
				{
					result = (UInt64) leftValue < (Byte) rightValue ? -1 :
						(UInt64) leftValue > (Byte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt16)
				{
					result = (UInt64) leftValue < (UInt16) rightValue ? -1 :
						(UInt64) leftValue > (UInt16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Char)
				{
					result = (UInt64) leftValue < (Char) rightValue ? -1 :
						(UInt64) leftValue > (Char) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt32)
				{
					result = (UInt64) leftValue < (UInt32) rightValue ? -1 :
						(UInt64) leftValue > (UInt32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt64)
				{
					result = (UInt64) leftValue < (UInt64) rightValue ? -1 :
						(UInt64) leftValue > (UInt64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Single)
				{
					// The ulong is converted to float and rounded before comparing.
					// UInt64.MaxValue rounds up to 2^64, so against Single 1.8446744E19 it gives
					// 0.
					result = (UInt64) leftValue < (Single) rightValue ? -1 :
						(UInt64) leftValue > (Single) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Double)
				{
					result = (UInt64) leftValue < (Double) rightValue ? -1 :
						(UInt64) leftValue > (Double) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Decimal)
				{
					// Decimal holds every ulong exactly, so this comparison involves no rounding.
					result = (UInt64) leftValue < (Decimal) rightValue ? -1 :
						(UInt64) leftValue > (Decimal) rightValue ? 1 : 0;
					return true;
				}
			}
			// Int64 on the left accepts every right-hand type except UInt64, as with the other
			// signed integers.
			if (leftValue is Int64)
			{
				if (rightValue is Byte)
				{
					result = (Int64) leftValue < (Byte) rightValue ? -1 :
						(Int64) leftValue > (Byte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is SByte)
				{
					result = (Int64) leftValue < (SByte) rightValue ? -1 :
						(Int64) leftValue > (SByte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt16)
				{
					result = (Int64) leftValue < (UInt16) rightValue ? -1 :
						(Int64) leftValue > (UInt16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int16)
				{
					result = (Int64) leftValue < (Int16) rightValue ? -1 :
						(Int64) leftValue > (Int16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Char)
				{
					result = (Int64) leftValue < (Char) rightValue ? -1 :
						(Int64) leftValue > (Char) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt32)
				{
					// The uint widens to long without loss, so Int64 -1 against UInt32 4294967295
					// gives -1.
					result = (Int64) leftValue < (UInt32) rightValue ? -1 :
						(Int64) leftValue > (UInt32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int32)
				{
					result = (Int64) leftValue < (Int32) rightValue ? -1 :
						(Int64) leftValue > (Int32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int64)
				{
					result = (Int64) leftValue < (Int64) rightValue ? -1 :
						(Int64) leftValue > (Int64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Single)
				{
					result = (Int64) leftValue < (Single) rightValue ? -1 :
						(Int64) leftValue > (Single) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Double)
				{
					// Int64 against Double converts the long to double, which is exact only up to
					// 2^53 in magnitude. Int64 9007199254740993 rounds to 9007199254740992.0 and
					// compares as 0 with that Double.
					result = (Int64) leftValue < (Double) rightValue ? -1 :
						(Int64) leftValue > (Double) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Decimal)
				{
					result = (Int64) leftValue < (Decimal) rightValue ? -1 :
						(Int64) leftValue > (Decimal) rightValue ? 1 : 0;
					return true;
				}
			}
			// Single on the left has no Decimal case because C# has no implicit conversion between
			// float and decimal, so Single with Decimal returns false.
			if (leftValue is Single)
			{
				if (rightValue is Byte)
				{
					result = (Single) leftValue < (Byte) rightValue ? -1 :
						(Single) leftValue > (Byte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is SByte)
				{
					result = (Single) leftValue < (SByte) rightValue ? -1 :
						(Single) leftValue > (SByte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt16)
				{
					result = (Single) leftValue < (UInt16) rightValue ? -1 : 
						(Single) leftValue > (UInt16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int16)
				{
					result = (Single) leftValue < (Int16) rightValue ? -1 :
						(Single) leftValue > (Int16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Char)
				{
					result = (Single) leftValue < (Char) rightValue ? -1 : 
						(Single) leftValue > (Char) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt32)
				{
					result = (Single) leftValue < (UInt32) rightValue ? -1 :
						(Single) leftValue > (UInt32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int32)
				{
					result = (Single) leftValue < (Int32) rightValue ? -1 : 
						(Single) leftValue > (Int32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt64)
				{
					result = (Single) leftValue < (UInt64) rightValue ? -1 : 
						(Single) leftValue > (UInt64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int64)
				{
					result = (Single) leftValue < (Int64) rightValue ? -1 : 
						(Single) leftValue > (Int64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Single)
				{
					result = (Single) leftValue < (Single) rightValue ? -1 : 
						(Single) leftValue > (Single) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Double)
				{
					// The float widens to double exactly, so Single 0.1f, whose binary value is
					// 0.100000001490116..., is compared against Double 0.1 and gives 1.
					result = (Single) leftValue < (Double) rightValue ? -1 : 
						(Single) leftValue > (Double) rightValue ? 1 : 0;
					return true;
				}
			}
			// Double on the left, like Single, has no Decimal case, so that pair falls through and
			// returns false.
			if (leftValue is Double)
			{
				if (rightValue is Byte)
				{
					result = (Double) leftValue < (Byte) rightValue ? -1 : 
						(Double) leftValue > (Byte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is SByte)
				{
					result = (Double) leftValue < (SByte) rightValue ? -1 : 
						(Double) leftValue > (SByte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt16)
				{
					result = (Double) leftValue < (UInt16) rightValue ? -1 : 
						(Double) leftValue > (UInt16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int16)
				{
					result = (Double) leftValue < (Int16) rightValue ? -1 : 
						(Double) leftValue > (Int16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Char)
				{
					result = (Double) leftValue < (Char) rightValue ? -1 : 
						(Double) leftValue > (Char) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt32)
				{
					result = (Double) leftValue < (UInt32) rightValue ? -1 : 
						(Double) leftValue > (UInt32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int32)
				{
					result = (Double) leftValue < (Int32) rightValue ? -1 : 
						(Double) leftValue > (Int32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt64)
				{
					// The ulong is converted to double, so values above 2^53 are rounded before
					// the comparison.
					result = (Double) leftValue < (UInt64) rightValue ? -1 : 
						(Double) leftValue > (UInt64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int64)
				{
					result = (Double) leftValue < (Int64) rightValue ? -1 : 
						(Double) leftValue > (Int64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Single)
				{
					result = (Double) leftValue < (Single) rightValue ? -1 :
						(Double) leftValue > (Single) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Double)
				{
					// Two Doubles compare under IEEE rules, so -0.0 and 0.0 give 0. NaN on either
					// side makes both tests false, so NaN also yields 0 and the method returns
					// true. The same holds in every branch with a floating operand.
					result = (Double) leftValue < (Double) rightValue ? -1 : 
						(Double) leftValue > (Double) rightValue ? 1 : 0;
					return true;
				}
			}
			// Decimal on the left covers all integer types, Char and Decimal, but not Single or
			// Double, for the same conversion reason; those pairs return false.
			if (leftValue is Decimal)
			{
				if (rightValue is Byte)
				{
					// Every right operand in this block converts exactly to decimal, so none of
					// its comparisons round.
					result = (Decimal) leftValue < (Byte) rightValue ? -1 : 
						(Decimal) leftValue > (Byte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is SByte)
				{
					result = (Decimal) leftValue < (SByte) rightValue ? -1 : 
						(Decimal) leftValue > (SByte) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt16)
				{
					result = (Decimal) leftValue < (UInt16) rightValue ? -1 : 
						(Decimal) leftValue > (UInt16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int16)
				{
					result = (Decimal) leftValue < (Int16) rightValue ? -1 : 
						(Decimal) leftValue > (Int16) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Char)
				{
					result = (Decimal) leftValue < (Char) rightValue ? -1 : 
						(Decimal) leftValue > (Char) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt32)
				{
					result = (Decimal) leftValue < (UInt32) rightValue ? -1 : 
						(Decimal) leftValue > (UInt32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int32)
				{
					result = (Decimal) leftValue < (Int32) rightValue ? -1 : 
						(Decimal) leftValue > (Int32) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is UInt64)
				{
					result = (Decimal) leftValue < (UInt64) rightValue ? -1 : 
						(Decimal) leftValue > (UInt64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Int64)
				{
					result = (Decimal) leftValue < (Int64) rightValue ? -1 : 
						(Decimal) leftValue > (Int64) rightValue ? 1 : 0;
					return true;
				}
				if (rightValue is Decimal)
				{
					// Decimal comparison ignores scale, so 1.0m against 1.00m gives 0.
					result = (Decimal) leftValue < (Decimal) rightValue ? -1 : 
						(Decimal) leftValue > (Decimal) rightValue ? 1 : 0;
					return true;
				}
			}//end if

			// Reached for null, for non-numeric values and for every type pair without a branch
			// above. result must be assigned before returning because it is an out parameter;
			// callers check the bool first, as the <= operator does, before using it.
			result = 0;
			// false tells the caller that no numeric ordering exists, and OperatorLessThanOrEqual
			// then sets a type error on the executer instead of returning a Boolean.
			return false;
		}
	}
}
