/*
 * Validation attribute that yields a translated message when a string value does not match a
 * regular expression.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace Calvitro.Gui.Wpf.Controls
{
    public class UIValidationStringRegexAttribute : UIValidationAttribute
    {
        private readonly string m_regexExpression;
        private readonly RegexOptions m_regexOptions;
        private readonly Calvitro.Validation.ValidationState m_invalidState;
        private readonly string m_message;
        private readonly string m_context;
        private readonly string m_countryCode;
        public UIValidationStringRegexAttribute(string regexExpression, string message, Calvitro.Validation.ValidationState invalidState = Calvitro.Validation.ValidationState.InvalidForSave, RegexOptions regexOptions = RegexOptions.None, string context = "", string countryCode = "de") : base(regexExpression, regexOptions, message)
        {
            this.m_regexExpression = regexExpression;
            this.m_regexOptions = regexOptions;
            this.m_invalidState = invalidState;
            this.m_message = message;
            this.m_context = context;
            this.m_countryCode = countryCode;
        }

        public override IEnumerable<Validation.IValidationMessage> Validate(object value, ITypeDescriptorContext context)
        {
            // Null is checked as an empty string, so a pattern that can match empty text accepts
            // null. Other types throw ArgumentException once the result is enumerated.
            if (value == null || value is string)
            {
                string str = string.Empty;
                if (value != null)
                {
                    str = value as string;
                }
                // The Regex is built on each call, so an invalid pattern fails here rather than at
                // construction. Match searches anywhere in the string, so \d+ accepts "ab1" unless
                // the pattern is anchored with ^ and $.
                Regex regex = new Regex(this.m_regexExpression, this.m_regexOptions);
                if (!regex.Match(str).Success)
                {
                    yield return new Validation.ValidationMessage(
                        this.m_invalidState,
                        GlobalTranslatorService.Translate(this.m_message, this.m_context, this.m_countryCode)
                        );
                }
            }
            else
            {
                throw new ArgumentException("Validierung kann nur auf string angewendet werden");
            }
        }
    }
}
