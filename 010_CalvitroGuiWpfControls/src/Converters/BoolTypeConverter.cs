/*
 * Extends BooleanConverter so a bool? property can be blank: nullability is taken from the
 * property type in the converter context, blank text reads as null, null writes as empty text, and
 * the choice list gets a null entry.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Calvitro.Gui.Wpf.Controls.Converters
{
    /// <summary>
    /// Converter for bool and bool?: blank text is null for a nullable property, and the choice
    /// list holds true and false, plus null for a nullable property.
    /// </summary>
    public class BoolTypeConverter : BooleanConverter
    {
        private static bool IsNullable(ITypeDescriptorContext context)
        {
            // Without a context or property descriptor the property counts as a plain bool.
            return context?.PropertyDescriptor?.PropertyType == typeof(bool?);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text && string.IsNullOrWhiteSpace(text) && IsNullable(context))
            {
                return null;
            }
            // Other text is trimmed before the base parses it, so " True " reads like "True";
            // blank text for a plain bool reaches the base as empty text.
            return base.ConvertFrom(context, culture, value is string s ? s.Trim() : value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Null becomes empty text whatever the context, also for a plain bool.
            if (value == null && destinationType == typeof(string))
            {
                return string.Empty;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (IsNullable(context))
            {
                return new StandardValuesCollection(new object[] { null, true, false });
            }
            return new StandardValuesCollection(new object[] { true, false });
        }
    }
}
