/*
 * Validation attribute that yields its translated message, with the state from the constructor,
 * only when the value is null; every other value yields nothing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Calvitro.Validation;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Testet ob der Wert NULL ist
    /// </summary>
    public class UIValidationNotNullAttribute : UIValidationAttribute
    {
        private readonly ValidationState m_invalidState;
        private readonly string m_message;
        private readonly string m_context;
        private readonly string m_countryCode;

        public UIValidationNotNullAttribute(ValidationState invalidState = ValidationState.Error,
            string message = "darf nicht null sein",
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
            // A Nullable without a value boxes to null, so an empty nullable property is reported
            // too. The message is not formatted with the value, and every constructor argument is
            // optional.
            if (value == null)
                yield return new ValidationMessage(m_invalidState, GlobalTranslatorService.Translate(m_message, m_context, m_countryCode));
        }
    }
}
