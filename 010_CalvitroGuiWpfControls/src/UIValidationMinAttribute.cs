/*
 * Validation attribute that yields a message when a value is smaller than a stored minimum; equal
 * values pass. Null is skipped, and the minimum is compared to the value through
 * ImplicitConverter.TryConvert and IComparable in two tries. If neither try settles the case, the
 * value is reported. The message is the constructor's text, translated with its context and
 * country code, or a built-in text for the state.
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
    /// Validierung auf Mindestwert
    /// </summary>
    public class UIValidationMinAttribute : UIValidationAttribute
    {
        private readonly object m_min;
        private readonly ValidationState m_invalidState;
        private readonly string m_message;
        private readonly string m_context;
        private readonly string m_countryCode;

        public UIValidationMinAttribute(object min,
            ValidationState invalidState = ValidationState.Error,
            string message = "", 
            string context = "",
            string countryCode = "de")
            : base(min, invalidState, message)
        {
            m_min = min;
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
            // First try: convert the minimum to the value's type and let the value compare itself.
            // With minimum 0, value 0 gives 0 and value 4 gives a positive result, so both pass.
            // Value -1 gives a negative result and is reported.
            if (value is IComparable && Calvitro.Gui.Wpf.Controls.UIValidation.ImplicitConverter.TryConvert(value.GetType(), m_min, out cmp))
            {
                if ((value as IComparable).CompareTo(cmp) >= 0)
                    yield break;
            }
            else if (m_min is IComparable)
            {
                // Used when the value is not IComparable or the first conversion fails. The
                // minimum compares itself with the value converted to its own type, or else with
                // the raw value, and a result of zero or less passes.
                if (Calvitro.Gui.Wpf.Controls.UIValidation.ImplicitConverter.TryConvert(m_min.GetType(), value, out cmp))
                {
                    if ((m_min as IComparable).CompareTo(cmp) <= 0)
                        yield break;
                }
                else if ((m_min as IComparable).CompareTo(value) <= 0)
                    yield break;
            }

            object ttt = value;
            object minttt = m_min;
            if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.Converter != null && context.PropertyDescriptor.Converter.CanConvertTo(context, typeof(string)))
            {
                ttt = context.PropertyDescriptor.Converter.ConvertTo(context, System.Globalization.CultureInfo.CurrentCulture, value, typeof(string));
                minttt = context.PropertyDescriptor.Converter.ConvertTo(context, System.Globalization.CultureInfo.CurrentCulture, m_min, typeof(string));
            }

            //Message to show
            string outputMessage;
            // A non-empty constructor message replaces the built-in texts. Those texts are chosen
            // by state, with Error and any other state sharing the first wording, and are
            // translated with an empty context and "de".
            if (!string.IsNullOrEmpty(m_message))
                outputMessage = GlobalTranslatorService.Translate(m_message, m_context, m_countryCode);
            else
            {
                outputMessage = "Wert {0} darf nicht kleiner als {1} sein.";
                if (m_invalidState == ValidationState.Warning)
                    outputMessage = "Wert {0} sollte nicht kleiner als {1} sein.";
                if (m_invalidState == ValidationState.Info)
                    outputMessage = "Wert {0} ist kleiner als {1}.";

                outputMessage = GlobalTranslatorService.Translate(outputMessage, "", "de");
            }
            yield return new ValidationMessage(m_invalidState, string.Format(outputMessage, ttt, minttt));
        }
    }
}
