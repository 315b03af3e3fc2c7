/*
 * Validation attribute that yields a message unless the value is strictly greater than a stored
 * minimum. Validate skips null, tries to bring the minimum and the value to a common type through
 * ImplicitConverter.TryConvert, and compares them with IComparable. When no comparison succeeds,
 * it falls through and reports. The message is either the constructor's text, translated with its
 * context and country code, or a built-in text picked by the validation state.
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
    /// Test if a variable is greater than
    /// </summary>
    public class UIValidationGreaterThanAttribute : UIValidationAttribute
    {
        private readonly object m_min;
        private readonly ValidationState m_invalidState;
        private readonly string m_message;
        private readonly string m_context;
        private readonly string m_countryCode;

        /// <summary>
        /// Overloads without a message pass string.Empty, which makes Validate use the built-in
        /// text for the chosen state.
        /// </summary>
        public UIValidationGreaterThanAttribute(object min)
            : this(min,
            ValidationState.Error,
            string.Empty)
        {}

        public UIValidationGreaterThanAttribute(object min, ValidationState invalidState)
            : this(min, invalidState, string.Empty)
        { }

        public UIValidationGreaterThanAttribute(object min, string message, string context = "", string countryCode = "de")
            : this(min,
            ValidationState.Error,
            message, context, countryCode)
        { }

        public UIValidationGreaterThanAttribute(object min, ValidationState invalidState, string message, string context = "", string countryCode = "de")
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
            // First try: convert the minimum to the value's runtime type and let the value compare
            // itself. For value 5 and minimum 3, if the conversion yields 3 of that type,
            // 5.CompareTo(3) is positive and no message follows. For value 3 the result is 0, and
            // the value is reported.
            if (value is IComparable && Calvitro.Gui.Wpf.Controls.UIValidation.ImplicitConverter.TryConvert(value.GetType(), m_min, out cmp))
            {
                if ((value as IComparable).CompareTo(cmp) > 0)
                    yield break;
            }
            else if (m_min is IComparable)
            {
                // Second try, used when the value is not IComparable or the first conversion
                // fails. The minimum compares itself to the value converted to its own type, or
                // else to the raw value, and a negative result means the minimum is below the
                // value.
                if (Calvitro.Gui.Wpf.Controls.UIValidation.ImplicitConverter.TryConvert(m_min.GetType(), value, out cmp))
                {
                    if ((m_min as IComparable).CompareTo(cmp) < 0)
                        yield break;
                }
                else if ((m_min as IComparable).CompareTo(value) < 0)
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
            // Warning and Info replace the first wording; Error and any other state keep it. Only
            // the built-in text is translated, with an empty context and "de".
            if (!string.IsNullOrEmpty(m_message))
                outputMessage = GlobalTranslatorService.Translate(m_message, m_context, m_countryCode);
            else
            {
                outputMessage = "Wert {0} muss größer als {1} sein.";
                if (m_invalidState == ValidationState.Warning)
                    outputMessage = "Wert {0} sollte größer als {1} sein.";
                if (m_invalidState == ValidationState.Info)
                    outputMessage = "Wert {0} ist größer/gleich als {1}.";

                outputMessage = GlobalTranslatorService.Translate(outputMessage, "", "de");
            }
            yield return new ValidationMessage(m_invalidState, string.Format(outputMessage, ttt, minttt));
        }
    }
}
