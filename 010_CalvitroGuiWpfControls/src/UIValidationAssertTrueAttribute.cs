/*
 * Validation attribute that reports a message when a bool value is false; it mirrors the
 * false-asserting attribute with the expected value swapped. Validate is an iterator, so nothing
 * runs until it is enumerated, and it yields at most one message with the constructor's state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Calvitro.Validation;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// This class provides a validation attribute for invalid states of bool type values
    /// </summary>
    public class UIValidationAssertTrueAttribute : UIValidationAttribute
    {
        private readonly ValidationState m_invalidState;

        public UIValidationAssertTrueAttribute(ValidationState invalidState)
            : base(invalidState)
        {
            m_invalidState = invalidState;
        }

        public override IEnumerable<IValidationMessage> Validate(object value, ITypeDescriptorContext context)
        {
            // Trace of the guard: false fails both tests and falls through to the message. True,
            // null and non-bool values end in yield break. A nullable bool that holds a value
            // arrives boxed as a plain bool.
            if (!(value is bool) || (bool)value == true)
                if (!(value is bool?))
                    yield break;
                else
                {
                    var temp = (bool?)value;
                    if (!temp.HasValue)
                        yield break;
                    else if (temp.Value == true)
                        yield break;
                }

            object ttt = value;
            // This starts as true and is replaced only when a converter exists.
            // Without one, the message shows true as the required value.
            object c = true;
            if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.Converter != null && context.PropertyDescriptor.Converter.CanConvertTo(context, typeof(string)))
            {
                ttt = context.PropertyDescriptor.Converter.ConvertTo(context, System.Globalization.CultureInfo.CurrentCulture, (bool)value, typeof(string));
                c = context.PropertyDescriptor.Converter.ConvertTo(context, System.Globalization.CultureInfo.CurrentCulture, true, typeof(string));
            }

            // The template is always translated with an empty context and country code "de". {0}
            // takes the actual value and {1} the required one.
            var messageToken = GlobalTranslatorService.Translate("Wert {0} muss {1} sein", "", "de");
            string message = String.Format(messageToken, ttt, c);
            yield return new ValidationMessage(m_invalidState, message);
        }
    }
}
