/*
 * Validation attribute that reports a message when a bool value is true. Validate is an iterator,
 * so it does nothing until it is enumerated, and it yields at most one message, using the state
 * given to the constructor.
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
    public class UIValidationAssertFalseAttribute : UIValidationAttribute
    {
        private readonly ValidationState m_invalidState;

        public UIValidationAssertFalseAttribute(ValidationState invalidState)
            : base(invalidState)
        {
            m_invalidState = invalidState;
        }

        public override IEnumerable<IValidationMessage> Validate(object value, ITypeDescriptorContext context)
        {
            // Trace of the guard: true fails both tests and falls through to the message. False,
            // null and any non-bool value each reach a yield break. A boxed bool? that has a value
            // is a boxed bool, so it takes the same path.
            if (!(value is bool) || (bool)value == false)
                if (!(value is bool?))
                    yield break;
                else
                {
                    var temp = (bool?)value;
                    if (!temp.HasValue)
                        yield break;
                    else if (temp.Value == false)
                        yield break;
                }

            object ttt = value;
            object c = false;
            // When the property converter can produce strings, both the actual value and the
            // expected false are shown as its text. Otherwise the raw objects are formatted.
            if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.Converter != null && context.PropertyDescriptor.Converter.CanConvertTo(context, typeof(string)))
            {
                ttt = context.PropertyDescriptor.Converter.ConvertTo(context, System.Globalization.CultureInfo.CurrentCulture, (bool)value, typeof(string));
                c = context.PropertyDescriptor.Converter.ConvertTo(context, System.Globalization.CultureInfo.CurrentCulture, false, typeof(string));
            }

            var messageToken = GlobalTranslatorService.Translate("Wert {0} muss {1} sein", "", "de");
            string message = String.Format(messageToken, ttt, c);
            yield return new ValidationMessage(m_invalidState, message);
        }
    }
}
