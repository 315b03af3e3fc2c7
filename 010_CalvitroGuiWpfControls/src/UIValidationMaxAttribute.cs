/*
 * Validation attribute that yields a message when a value is greater than a stored maximum; equal
 * values pass. Null is skipped, and the comparison goes through ImplicitConverter.TryConvert and
 * IComparable in two tries. If neither try settles the case, the value is reported. The message
 * comes from the constructor, translated with its context and country code, or from a built-in
 * text chosen by state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Calvitro.Validation;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Validierung auf Maximalwert
    /// </summary>
    public class UIValidationMaxAttribute : UIValidationAttribute
    {
        private readonly object m_max;
        private readonly ValidationState m_invalidState;
        private readonly string m_message;
        private readonly string m_context;
        private readonly string m_countryCode;

        public UIValidationMaxAttribute(object max, 
            ValidationState invalidState = ValidationState.Error,
            string message = "", 
            string context="", 
            string countryCode="de")
            : base(max, invalidState, message)
        {
            m_max = max;
            m_invalidState = invalidState;
            m_message = message;
            m_context = context;
            m_countryCode = countryCode;
        }

        public override IEnumerable<IValidationMessage> Validate(object value, ITypeDescriptorContext context)
        {
            if (value == null)
                yield break;

            object cmp;
            // First try: convert the maximum to the value's type and let the value compare itself.
            // With maximum 10, value 10 gives 0 and value 9 gives a negative result, so both pass.
            // Value 11 gives a positive result and is reported.
            if (value is IComparable && Calvitro.Gui.Wpf.Controls.UIValidation.ImplicitConverter.TryConvert(value.GetType(), m_max, out cmp))
            {
                if ((value as IComparable).CompareTo(cmp) <= 0)
                    yield break;
            }
            else if (m_max is IComparable)
            {
                // Reached when the value is not IComparable or the conversion fails. The maximum
                // compares itself to the value converted to its own type, or else to the raw
                // value, and a result of zero or more passes.
                if (Calvitro.Gui.Wpf.Controls.UIValidation.ImplicitConverter.TryConvert(m_max.GetType(), value, out cmp))
                {
                    if ((m_max as IComparable).CompareTo(cmp) >= 0)
                        yield break;
                }
                else if ((m_max as IComparable).CompareTo(value) >= 0)
                    yield break;
            }

            object ttt = value;
            object maxttt = m_max;
            // The value and the maximum are shown as the property converter's text when it can
            // produce strings. Otherwise they are passed to string.Format as raw objects.
            if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.Converter != null && context.PropertyDescriptor.Converter.CanConvertTo(context, typeof(string)))
            {
                ttt = context.PropertyDescriptor.Converter.ConvertTo(context, System.Globalization.CultureInfo.CurrentCulture, value, typeof(string));
                maxttt = context.PropertyDescriptor.Converter.ConvertTo(context, System.Globalization.CultureInfo.CurrentCulture, m_max, typeof(string));
            }

            //Message to show
            string outputMessage;
            if (!string.IsNullOrEmpty(m_message))
                outputMessage = GlobalTranslatorService.Translate(m_message, m_context, m_countryCode);
            else
            {
                outputMessage = "Wert {0} darf nicht größer als {1} sein.";
                if (m_invalidState == ValidationState.Warning)
                    outputMessage = "Wert {0} sollte nicht größer als {1} sein.";
                if (m_invalidState == ValidationState.Info)
                    outputMessage = "Wert {0} ist größer als {1}.";

                outputMessage = GlobalTranslatorService.Translate(outputMessage, "", "de");
            }
            yield return new ValidationMessage(m_invalidState, string.Format(outputMessage, ttt, maxttt));
        }
    }
}
