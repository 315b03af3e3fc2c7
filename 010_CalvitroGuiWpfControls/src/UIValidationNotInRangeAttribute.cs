/*
 * Validation attribute that yields a message when a value lies inside a range, both bounds
 * included. Validate skips null, then runs two checks built the same way. The first check leaves
 * when the value is below the start, the second when it is above the end, and only a value that
 * survives both is reported. Each check compares through ImplicitConverter.TryConvert and
 * IComparable, trying the value's type first and the bound's type second.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Calvitro.Validation;

namespace Calvitro.Gui.Wpf.Controls
{
    public class UIValidationNotInRangeAttribute : UIValidationAttribute
    {
        private readonly object m_rangeStart;
        private readonly object m_rangeEnd;
        private readonly ValidationState m_invalidState;
        private readonly string m_message;
        private readonly string m_context;
        private readonly string m_countryCode;

        /// <summary>
        /// Validierung auf Wert außerhalb des Bereichs
        /// </summary>
        /// <param name="rangeStart">Anfangswert</param>
        /// <param name="rangeEnd">Endwert</param>
        /// <param name="invalidState">Gewählter Fehler Typ (Info|Warning|Error)</param>
        /// <param name="message">Angezeigte Message (kann Formatvariable {0} für Value, {1} für rangeStart und {2} für rangeEnd enthalten)</param>
        /// <param name="context">Context for translation</param>
        /// <param name="countryCode">Countrycode for translation</param>
        public UIValidationNotInRangeAttribute(object rangeStart,
            object rangeEnd,
            ValidationState invalidState = ValidationState.Error,
            string message = "",
            string context = "",
            string countryCode = "de")
            : base(rangeStart, invalidState, message)
        {
            m_rangeStart = rangeStart;
            m_rangeEnd = rangeEnd;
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
            // Lower bound: with start 10, value 5 gives a negative result and leaves without a
            // message. Values 10 and 15 continue to the upper check.
            if (value is IComparable && Calvitro.Gui.Wpf.Controls.UIValidation.ImplicitConverter.TryConvert(value.GetType(), m_rangeStart, out cmp))
            {
                if ((value as IComparable).CompareTo(cmp) < 0)
                    yield break;
            }
            else if (m_rangeStart is IComparable)
            {
                // Used when the value is not IComparable or the first conversion fails; a positive
                // CompareTo result from the start means the value lies below it. If the start is
                // not IComparable either, this check is skipped and the value counts as not below.
                if (Calvitro.Gui.Wpf.Controls.UIValidation.ImplicitConverter.TryConvert(m_rangeStart.GetType(), value, out cmp))
                {
                    if ((m_rangeStart as IComparable).CompareTo(cmp) > 0)
                        yield break;
                }
                else if ((m_rangeStart as IComparable).CompareTo(value) > 0)
                    yield break;
            }

            // Upper bound: with end 20, value 25 gives a positive result and leaves, while 20
            // gives 0 and is reported, so both ends belong to the range. When both comparisons
            // succeed and the start is greater than the end, every value leaves in one of the two
            // checks and nothing is reported.
            if (value is IComparable && Calvitro.Gui.Wpf.Controls.UIValidation.ImplicitConverter.TryConvert(value.GetType(), m_rangeEnd, out cmp))
            {
                if ((value as IComparable).CompareTo(cmp) > 0)
                    yield break;
            }
            else if (m_rangeEnd is IComparable)
            {
                if (Calvitro.Gui.Wpf.Controls.UIValidation.ImplicitConverter.TryConvert(m_rangeEnd.GetType(), value, out cmp))
                {
                    if ((m_rangeEnd as IComparable).CompareTo(cmp) < 0)
                        yield break;
                }
                else if ((m_rangeEnd as IComparable).CompareTo(value) < 0)
                    yield break;
            }

            object ttt = value;
            object startttt = m_rangeStart;
            object endttt = m_rangeEnd;
            // All three values are shown as converter text when the property converter can produce
            // strings. Otherwise they are passed as raw objects.
            if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.Converter != null && context.PropertyDescriptor.Converter.CanConvertTo(context, typeof(string)))
            {
                ttt = context.PropertyDescriptor.Converter.ConvertTo(context, System.Globalization.CultureInfo.CurrentCulture, value, typeof(string));
                startttt = context.PropertyDescriptor.Converter.ConvertTo(context, System.Globalization.CultureInfo.CurrentCulture, m_rangeStart, typeof(string));
                endttt = context.PropertyDescriptor.Converter.ConvertTo(context, System.Globalization.CultureInfo.CurrentCulture, m_rangeEnd, typeof(string));
            }

            //Message to show
            string outputMessage;
            // Without a custom message, the built-in text is chosen by state and translated with
            // an empty context and "de". Error and any other state share the first wording.
            if (!string.IsNullOrEmpty(m_message))
                outputMessage = GlobalTranslatorService.Translate(m_message, m_context, m_countryCode);
            else
            {
                outputMessage = "Wert {0} darf nicht zwischen {1} und {2} liegen.";
                if (m_invalidState == ValidationState.Warning)
                    outputMessage = "Wert {0} sollte nicht zwischen {1} und {2} liegen.";
                if (m_invalidState == ValidationState.Info)
                    outputMessage = "Wert {0} liegt zwischen {1} und {2}.";

                outputMessage = GlobalTranslatorService.Translate(outputMessage, "", "de");
            }
            yield return new ValidationMessage(m_invalidState, string.Format(outputMessage, ttt, startttt, endttt));
        }
    }
}
