/*
 * Validation attribute that limits a string's trimmed length and yields one translated message
 * when the limit is exceeded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Calvitro.Gui.Wpf.Controls
{
    public class UIValidationStringMaxLength : UIValidationAttribute
    {
        private readonly int m_maxLength;
        private readonly Calvitro.Validation.ValidationState m_invalidState;
        private readonly string m_message;
        private readonly string m_context;
        private readonly string m_countryCode;
        public UIValidationStringMaxLength(int maxLength, Calvitro.Validation.ValidationState invalidState = Calvitro.Validation.ValidationState.InvalidForSave, string message = "der Text ist zu lang (max:{0})", string context = "", string countryCode = "de") : base(maxLength, invalidState, message)
        {
            // A negative limit is rejected when the attribute is constructed, not later during
            // validation.
            if (maxLength < 0) throw new ArgumentException("maxLenght sollte größergleich 0 sein");
            m_maxLength = maxLength;
            m_invalidState = invalidState;
            m_message = message;
            m_context = context;
            m_countryCode = countryCode;
        }

        public override IEnumerable<Validation.IValidationMessage> Validate(object value, ITypeDescriptorContext context)
        {
            // Null passes. A non-string value throws only once the result is enumerated.
            if (value == null)
            {
                yield break;
            }
            if (value is string)
            {
                string val = (string)value;
                // Length is measured after trimming, so "  ab  " with limit 2 passes. An empty
                // string passes as well.
                if (val.Trim().Length > m_maxLength)
                {
                    // The message is translated first and then formatted with the limit as {0}.
                    yield return new Validation.ValidationMessage(m_invalidState,
                        string.Format(GlobalTranslatorService.Translate(m_message, m_context, m_countryCode), m_maxLength));
                }
            }
            else
            {
                throw new ArgumentException("Validierung kann nur auf string angewendet werden");
            }
        }
    }
}
