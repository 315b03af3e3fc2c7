/*
 * Validation attribute that flags a DateTime earlier than the current local time. Validate ignores
 * null, including a DateTime? without a value, and throws ArgumentException for any other
 * non-DateTime value. Otherwise it compares the value against DateTime.Now. Because Validate is an
 * iterator, that exception appears only when the result is enumerated.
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
    /// Gibt true wenn der Zeitpunkt in der Zukunft liegt
    /// </summary>
    public class UIValidationDateTimeFutureAttribute : UIValidationAttribute
    {
        private readonly ValidationState m_invalidState;
        private readonly string m_message;
        private readonly string m_context;
        private readonly string m_countryCode;

        /// <summary>
        /// The parameterless form uses the Error state and a message that is already translated
        /// here. Validate then translates that message again, with an empty context and "de".
        /// </summary>
        public UIValidationDateTimeFutureAttribute()
            : this(ValidationState.Error, GlobalTranslatorService.Translate("Zeitpunkt {0} muss in der Zukunft liegen.", "", "de"), "", "de")
        { }

        public UIValidationDateTimeFutureAttribute(
            ValidationState invalidState,
            string message,
            string context = "",
            string countryCode = "de")
            : base(invalidState, message)
        {
            m_invalidState = invalidState;
            m_message = message;
            m_context = context;
            m_countryCode = countryCode;
        }

        public override IEnumerable<IValidationMessage> Validate(object value, ITypeDescriptorContext context)
        {
            if (value == null)
                yield break;

            if (!(value is DateTime) && !(value is DateTime?))
                throw new ArgumentException("Validierung kann nur auf DateTime angewendet werden");

            if (value is DateTime?)
            {
                if (((DateTime?)value).HasValue == false)
                    yield break;
            }

            var wert = value is DateTime?
                ? ((DateTime?)value).Value
                : (DateTime)value;

            // A positive result means now is later than the value, so the value lies in the past.
            // A value equal to now is accepted. CompareTo looks only at ticks, so a UTC value is
            // compared as if it were local.
            if (DateTime.Now.CompareTo(wert) > 0)
            {
                object ttt = value;
                if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.Converter != null && context.PropertyDescriptor.Converter.CanConvertTo(context, typeof(string)))
                {
                    ttt = context.PropertyDescriptor.Converter.ConvertTo(context, System.Globalization.CultureInfo.CurrentCulture, value, typeof(string));
                }

                // The translated message serves as a format string. The value is passed as {0},
                // converted to text when the property converter allows it.
                yield return new ValidationMessage(m_invalidState, string.Format(GlobalTranslatorService.Translate(m_message, m_context, m_countryCode), ttt));
            }
        }
    }
}
