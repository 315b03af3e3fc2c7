/*
 * Wraps a TypeConverter so the nullable form of its type works: support checks, choice flags and
 * conversions go to the inner converter, except that null and blank text map onto each other and
 * the choice list gets null in front.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Calvitro.Gui.Wpf.Controls.Converters
{
    /// <summary>
    /// Makes a converter of a type usable for its nullable form: blank text and null map onto each
    /// other, everything else goes to the inner converter.
    /// </summary>
    public class NullableComposingConverter : TypeConverter
    {
        private readonly TypeConverter m_innerConverter;

        public NullableComposingConverter(TypeConverter innerConverter)
        {
            m_innerConverter = innerConverter;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return m_innerConverter.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return m_innerConverter.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Whitespace-only text counts as blank, so " " gives null rather than a parse error.
            if (value == null || (value is string text && string.IsNullOrWhiteSpace(text)))
            {
                return null;
            }
            return m_innerConverter.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A null converted to any type other than string still goes to the inner converter.
            if (value == null && destinationType == typeof(string))
            {
                return string.Empty;
            }
            return m_innerConverter.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return m_innerConverter.GetStandardValuesSupported(context);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return m_innerConverter.GetStandardValuesExclusive(context);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            StandardValuesCollection values = m_innerConverter.GetStandardValues(context);
            // If the inner converter has no list, none is returned rather than a list holding only
            // null.
            if (values == null)
            {
                return null;
            }
            // Example: inner values A, B become null, A, B.
            return new StandardValuesCollection(new object[] { null }.Concat(values.Cast<object>()).ToArray());
        }
    }
}
