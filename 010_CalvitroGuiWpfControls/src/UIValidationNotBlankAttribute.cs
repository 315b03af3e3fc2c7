/*
 * Validation attribute that yields its message when a value turns into blank text: null, an empty
 * string, or whitespace only. The value is turned into text by the property's converter when it
 * can produce strings, and by ToString otherwise.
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
    /// Validation if object is null or empty or spaces
    /// </summary>
    public class UIValidationNotBlankAttribute : UIValidationAttribute
    {
        private readonly ValidationState m_invalidState;
        private readonly string m_message;
        private readonly string m_context;
        private readonly string m_countryCode;

        public UIValidationNotBlankAttribute(ValidationState invalidState, 
            string message = "darf nicht leer sein",
            string context="",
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
            //use string converter if available
            var ttt = string.Empty;
            if (value != null)
            {
                if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.Converter != null && context.PropertyDescriptor.Converter.CanConvertTo(context, typeof(string)))
                {
                    // This converter call uses CurrentUICulture. A result that is not a string
                    // becomes null through the as-cast and is then treated as blank.
                    ttt = context.PropertyDescriptor.Converter.ConvertTo(context, System.Globalization.CultureInfo.CurrentUICulture, value, typeof(string)) as string;
                }
                else
                    ttt = value.ToString();
            }

            // Example: "  " trims to length 0 and is reported, while " a " is not. The message is
            // translated but not formatted with the value.
            if (ttt == null || ttt.Trim().Length == 0)
                yield return new ValidationMessage(m_invalidState, GlobalTranslatorService.Translate(m_message, m_context, m_countryCode));
        }
    }
}
