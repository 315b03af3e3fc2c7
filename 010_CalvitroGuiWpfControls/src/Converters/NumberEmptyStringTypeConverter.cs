/*
 * Converts numbers to and from text so that zero shows as an empty string and empty or whitespace
 * text reads back as zero, or as null when the configured type is a nullable numeric. The
 * constructor fixes the type ConvertFrom parses into, while ConvertTo looks only at the runtime
 * type of the value it receives. For example, an int 0 becomes "", and "" becomes 0 for
 * typeof(int) but null for typeof(int?), so a nullable property never gets 0 back from its empty
 * display.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Calvitro.Gui.Wpf.Controls.Converters
{
  public class NumberEmptyStringTypeConverter : TypeConverter
  {
    /// <summary>
    /// Target type for ConvertFrom, compared by exact type equality against the eleven numeric
    /// types and their nullable forms; any other type makes ConvertFrom defer to the base class.
    /// </summary>
    private Type m_underlyingType;

    public NumberEmptyStringTypeConverter(Type underlyingType)
    {
      m_underlyingType = underlyingType;
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(string))
        return true;
      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      // Only zero becomes empty; a nonzero number, a non-numeric value and null all fall through
      // to the base conversion. For double and float, negative zero compares equal to 0 and also
      // yields "", while NaN does not.
      if (destinationType == typeof(string))
      {
        if (value is byte && (byte)value == 0)
          return "";
        if (value is sbyte && (sbyte)value == 0)
          return "";
        if (value is short && (short)value == 0)
          return "";
        if (value is ushort && (ushort)value == 0)
          return "";
        if (value is int && (int)value == 0)
          return "";
        if (value is uint && (uint)value == 0)
          return "";
        if (value is long && (long)value == 0)
          return "";
        if (value is ulong && (ulong)value == 0)
          return "";
        if (value is double && (double)value == 0)
          return "";
        if (value is float && (float)value == 0)
          return "";
        if (value is decimal && (decimal)value == 0)
          return "";
        if (value is byte? && ((byte?)value).GetValueOrDefault() == 0)
          return "";
        if (value is sbyte? && ((sbyte?)value).GetValueOrDefault() == 0)
          return "";
        if (value is short? && ((short?)value).GetValueOrDefault() == 0)
          return "";
        if (value is ushort? && ((ushort?)value).GetValueOrDefault() == 0)
          return "";
        if (value is int? && ((int?)value).GetValueOrDefault() == 0)
          return "";
        if (value is uint? && ((uint?)value).GetValueOrDefault() == 0)
          return "";
        if (value is long? && ((long?)value).GetValueOrDefault() == 0)
          return "";
        if (value is ulong? && ((ulong?)value).GetValueOrDefault() == 0)
          return "";
        if (value is double? && ((double?)value).GetValueOrDefault() == 0)
          return "";
        if (value is float? && ((float?)value).GetValueOrDefault() == 0)
          return "";
        if (value is decimal? && ((decimal?)value).GetValueOrDefault() == 0)
          return "";
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      if (sourceType == typeof(string))
        return true;
      return base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      // A value that is not a string leaves text null and is handled like blank input, so it
      // yields null or zero instead of reaching the base converter, unless the target type is not
      // numeric.
      string text = value as string;
      if (string.IsNullOrWhiteSpace(text))
      {
        if (m_underlyingType == typeof(byte?))
          return null;
        if (m_underlyingType == typeof(sbyte?))
          return null;
        if (m_underlyingType == typeof(short?))
          return null;
        if (m_underlyingType == typeof(ushort?))
          return null;
        if (m_underlyingType == typeof(int?))
          return null;
        if (m_underlyingType == typeof(uint?))
          return null;
        if (m_underlyingType == typeof(long?))
          return null;
        if (m_underlyingType == typeof(ulong?))
          return null;
        if (m_underlyingType == typeof(double?))
          return null;
        if (m_underlyingType == typeof(float?))
          return null;
        if (m_underlyingType == typeof(decimal?))
          return null;
        // Blank input for a non-nullable target is parsed as zero, so for typeof(int) the text " "
        // returns a boxed 0.
        text = "0";
      }
      // A null culture makes Parse use the current culture. Text that does not fit the type
      // throws, e.g. "300" for byte gives an OverflowException and "abc" a FormatException. For a
      // nullable target the boxed underlying value is returned.
      if (m_underlyingType == typeof(byte) || m_underlyingType == typeof(byte?))
        return byte.Parse(text, culture);
      if (m_underlyingType == typeof(sbyte) || m_underlyingType == typeof(sbyte?))
        return sbyte.Parse(text, culture);
      if (m_underlyingType == typeof(short) || m_underlyingType == typeof(short?))
        return short.Parse(text, culture);
      if (m_underlyingType == typeof(ushort) || m_underlyingType == typeof(ushort?))
        return ushort.Parse(text, culture);
      if (m_underlyingType == typeof(int) || m_underlyingType == typeof(int?))
        return int.Parse(text, culture);
      if (m_underlyingType == typeof(uint) || m_underlyingType == typeof(uint?))
        return uint.Parse(text, culture);
      if (m_underlyingType == typeof(long) || m_underlyingType == typeof(long?))
        return long.Parse(text, culture);
      if (m_underlyingType == typeof(ulong) || m_underlyingType == typeof(ulong?))
        return ulong.Parse(text, culture);
      if (m_underlyingType == typeof(double) || m_underlyingType == typeof(double?))
        return double.Parse(text, culture);
      if (m_underlyingType == typeof(float) || m_underlyingType == typeof(float?))
        return float.Parse(text, culture);
      if (m_underlyingType == typeof(decimal) || m_underlyingType == typeof(decimal?))
        return decimal.Parse(text, culture);
      return base.ConvertFrom(context, culture, value);
    }
  }
}
