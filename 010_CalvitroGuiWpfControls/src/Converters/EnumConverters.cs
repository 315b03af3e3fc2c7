/*
 * Two EnumConverter wrappers that change how enum values appear as text and pass everything else
 * to the converter they wrap. EnumValueDisplayNameTypeConverter uses EnumValueDisplayNameAttribute
 * on the enum fields, and EnumTranslateConverter runs the inner converter's text through
 * GlobalTranslatorService. Both read text back by converting each enum value forward and comparing
 * with the trimmed input, so only text exactly matching some value's output is recognised before
 * the inner converter is asked. Because each takes an EnumConverter, a translate converter can
 * wrap a display-name converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Calvitro.Gui.Wpf;

namespace Calvitro.Gui.Wpf.Controls.Converters
{
    /// <summary>
    /// Shows enum values by their EnumValueDisplayNameAttribute and reads those names back;
    /// values without the attribute go to the inner converter.
    /// </summary>
    public class EnumValueDisplayNameTypeConverter : EnumConverter
    {
        private readonly EnumConverter m_innerConverter;

        public EnumValueDisplayNameTypeConverter(EnumConverter innerConverter)
            : base(GetEnumType(innerConverter))
        {
            m_innerConverter = innerConverter;
        }

        /// <summary>
        /// Reads the non-public EnumType property of EnumConverter by reflection, so the base
        /// constructor gets the same enum type as the wrapped converter.
        /// </summary>
        internal static Type GetEnumType(EnumConverter converter)
        {
            return (Type)typeof(EnumConverter).GetProperty("EnumType", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(converter);
        }

        private static string GetDisplayName(Type enumType, object value)
        {
            // Enum.GetName gives null for a value with no named member, such as a flag
            // combination, and then there is no display name.
            string name = Enum.GetName(enumType, value);
            return name == null ? null : enumType.GetField(name)?.GetCustomAttribute<EnumValueDisplayNameAttribute>()?.DisplayName;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only values of exactly the enum type with the attribute use the display name;
            // everything else goes to the inner converter.
            if (destinationType == typeof(string) && value != null && value.GetType() == EnumType && GetDisplayName(EnumType, value) is string displayName)
            {
                return displayName;
            }
            return m_innerConverter.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                // First match wins if two values share a display name; only the input is trimmed,
                // not the stored names.
                foreach (object enumValue in Enum.GetValues(EnumType))
                {
                    if (GetDisplayName(EnumType, enumValue) == text.Trim())
                    {
                        return enumValue;
                    }
                }
            }
            return m_innerConverter.ConvertFrom(context, culture, value);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The choice list comes unchanged from the inner converter; its texts come from
            // ConvertTo.
            return m_innerConverter.GetStandardValues(context);
        }
    }

    /// <summary>
    /// Translates the texts of the inner converter with the global translator and reads
    /// translated texts back.
    /// </summary>
    public class EnumTranslateConverter : EnumConverter
    {
        private readonly EnumConverter m_innerConverter;
        private readonly string m_context;
        private readonly string m_countryCode;

        public EnumTranslateConverter(EnumConverter innerConverter, string context, string countryCode)
            : base(EnumValueDisplayNameTypeConverter.GetEnumType(innerConverter))
        {
            m_innerConverter = innerConverter;
            m_context = context;
            m_countryCode = countryCode;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The inner converter runs first; only string results are translated, other target
            // types pass through.
            object result = m_innerConverter.ConvertTo(context, culture, value, destinationType);
            if (destinationType == typeof(string) && result is string text)
            {
                return GlobalTranslatorService.Translate(text, m_context, m_countryCode);
            }
            return result;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                foreach (object enumValue in Enum.GetValues(EnumType))
                {
                    // Calls this class's ConvertTo, so input is compared with translated texts;
                    // untranslated text falls through to the inner ConvertFrom.
                    if (ConvertTo(context, culture, enumValue, typeof(string)) as string == text.Trim())
                    {
                        return enumValue;
                    }
                }
            }
            return m_innerConverter.ConvertFrom(context, culture, value);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return m_innerConverter.GetStandardValues(context);
        }
    }
}
