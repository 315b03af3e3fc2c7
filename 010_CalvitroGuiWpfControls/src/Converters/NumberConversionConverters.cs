/*
 * Two converters, for double and float, that show a number scaled and formatted as an attribute on
 * the property in the converter context says, and scale input text back. ConvertTo multiplies by
 * FaktorGet and formats with FormatString; ConvertFrom parses with the base converter and
 * multiplies by FaktorSet, so a value survives a round trip only when FaktorSet undoes FaktorGet.
 * NullLeer maps zero to empty text and blank text to zero. Without a context, property descriptor
 * or attribute, both behave like their base converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Calvitro.Gui.Wpf.Controls.Converters
{
    /// <summary>
    /// Shows a double scaled and formatted as its DoubleConversionAttribute says and reads the
    /// text back. Without the attribute it converts like DoubleConverter.
    /// </summary>
    public class DoubleConversionConverter : DoubleConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The attribute is found through the property descriptor; a converter used without
            // context never finds it.
            DoubleConversionAttribute attribute = context?.PropertyDescriptor?.GetFirstAttribute<DoubleConversionAttribute>();
            if (attribute != null && value is double d && destinationType == typeof(string))
            {
                // Only zero shows empty; 0.001 is still formatted normally.
                if (attribute.NullLeer && d == 0.0)
                {
                    return string.Empty;
                }
                // Example: FaktorGet 100 and format "0" show 0.25 as "25"; with FaktorSet 0.01 the
                // text "25" reads back as 0.25.
                return (d * attribute.FaktorGet).ToString(attribute.FormatString, culture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            DoubleConversionAttribute attribute = context?.PropertyDescriptor?.GetFirstAttribute<DoubleConversionAttribute>();
            if (attribute != null && value is string text)
            {
                if (attribute.NullLeer && string.IsNullOrWhiteSpace(text))
                {
                    return 0.0;
                }
                // The input is trimmed, parsed by the base converter with the given culture, then
                // scaled.
                return (double)base.ConvertFrom(context, culture, text.Trim()) * attribute.FaktorSet;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// The float form of DoubleConversionConverter, driven by FloatConversionAttribute.
    /// </summary>
    public class FloatConversionConverter : SingleConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            FloatConversionAttribute attribute = context?.PropertyDescriptor?.GetFirstAttribute<FloatConversionAttribute>();
            if (attribute != null && value is float f && destinationType == typeof(string))
            {
                // Same steps as the double form: zero shows empty only with NullLeer.
                if (attribute.NullLeer && f == 0f)
                {
                    return string.Empty;
                }
                return (f * attribute.FaktorGet).ToString(attribute.FormatString, culture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            FloatConversionAttribute attribute = context?.PropertyDescriptor?.GetFirstAttribute<FloatConversionAttribute>();
            if (attribute != null && value is string text)
            {
                if (attribute.NullLeer && string.IsNullOrWhiteSpace(text))
                {
                    return 0f;
                }
                // Blank text with NullLeer returned above as 0; anything else is trimmed, parsed
                // and scaled by FaktorSet.
                return (float)base.ConvertFrom(context, culture, text.Trim()) * attribute.FaktorSet;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
