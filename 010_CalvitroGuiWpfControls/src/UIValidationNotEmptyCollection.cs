/*
 * Validation attribute that yields its message when a sequence has no elements; null counts as
 * empty. Any value that is neither null nor IEnumerable throws ArgumentException, raised only once
 * the result of the iterator Validate is enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Calvitro.Validation;

namespace Calvitro.Gui.Wpf.Controls
{
    public class UIValidationNotEmptyCollection : UIValidationAttribute
    {
        private readonly ValidationState m_invalidState;
        private readonly string m_message;
        private readonly string m_context;
        private readonly string m_countryCode;

        public UIValidationNotEmptyCollection(ValidationState invalidState, 
            string message = "darf nicht leer sein",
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
            if (value == null || value is IEnumerable)
            {
                var any = false;

                // Only the first element is read before breaking out, so a long or endless
                // sequence is not walked. A string is IEnumerable too, so "" counts as empty.
                if (value is IEnumerable)
                    foreach (var v in value as IEnumerable)
                    {
                        any = true;
                        break;
                    }

                // The message is translated with the stored context and country code but not
                // formatted with the value.
                if (!any)
                    yield return new ValidationMessage(m_invalidState, GlobalTranslatorService.Translate(m_message, m_context, m_countryCode));
            }
            else
                throw new ArgumentException("Validierung kann nur auf IEnumerable angewendet werden");
        }
    }
}
