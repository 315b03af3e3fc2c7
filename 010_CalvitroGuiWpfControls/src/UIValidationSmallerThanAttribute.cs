/*
 * Validation attribute that accepts a value no greater than a configured maximum and otherwise
 * yields one message showing both values. The maximum is stored as object. Before comparing, it is
 * converted to the value's type, or the value is converted to the maximum's type. Null values
 * yield nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace Calvitro.Gui.Wpf.Controls
{
    public class UIValidationSmallerThanAttribute : UIValidationAttribute
    {
        private readonly object m_max;
        private readonly Calvitro.Validation.ValidationState m_invalidState;
        private readonly string m_message;
        private readonly string m_context;
        private readonly string m_countryCode;

        public UIValidationSmallerThanAttribute(object max, Calvitro.Validation.ValidationState invalidState = Calvitro.Validation.ValidationState.InvalidForSave, string message = "", string context = "", string countryCode = "de") : base(max, invalidState, message)
        {
            m_max = max;
            m_invalidState = invalidState;
            m_message = message;
            m_context = context;
            m_countryCode = countryCode;
        }

        public override IEnumerable<Validation.IValidationMessage> Validate(object value, ITypeDescriptorContext context)
        {
            object max;
            if (value != null)
            {
                // First try: compare in the value's own type after converting the maximum; the
                // value passes when it is less than or equal to it. If the conversion succeeds but
                // this comparison fails, the else branch is skipped.
                if (value is IComparable && UIValidation.ImplicitConverter.TryConvert(value.GetType(), m_max, out max))
                {
                    if ((value as IComparable).CompareTo(max) <= 0)
                    {
                        yield break;
                    }
                }
                else if (m_max is IComparable)
                {
                    // Second try, in the maximum's type. Here the value passes only when the
                    // maximum is strictly greater. If the value cannot be converted, the raw value
                    // is compared directly.
                    if (UIValidation.ImplicitConverter.TryConvert(m_max.GetType(), value, out max))
                    {
                        if ((m_max as IComparable).CompareTo(max) > 0)
                        {
                            yield break;
                        }
                    }
                    else if ((m_max as IComparable).CompareTo(value) > 0)
                    {
                        yield break;
                    }
                }

                // Reached when no comparison passed, including when neither side is IComparable.
                var valueResolved = value;
                var maxResolved = m_max;

                // If the property has a converter that produces strings, both values are shown as
                // that converter formats them in the current culture.
                if (context != null && context.PropertyDescriptor?.Converter != null && context.PropertyDescriptor.Converter.CanConvertTo(context, typeof(string)))
                {
                    valueResolved = context.PropertyDescriptor.Converter.ConvertTo(context, System.Globalization.CultureInfo.CurrentCulture, value, typeof(string));
                    maxResolved = context.PropertyDescriptor.Converter.ConvertTo(context, System.Globalization.CultureInfo.CurrentCulture, m_max, typeof(string));
                }

                string txt;
                // A custom message is translated in its own context. Otherwise the default wording
                // depends on the validation state and is translated with an empty context. In
                // either case {0} is the value and {1} the maximum.
                if (!string.IsNullOrEmpty(m_message))
                {
                    txt = GlobalTranslatorService.Translate(m_message, m_context, m_countryCode);
                }
                else
                {
                    txt = "Wert {0} muss kleiner als {1} sein.";
                    if (m_invalidState == Validation.ValidationState.InvalidForCalculation)
                    {
                        txt = "Wert {0} sollte kleiner als {1} sein.";
                    }
                    if (m_invalidState == Validation.ValidationState.Obsolete)
                    {
                        txt = "Wert {0} ist kleiner/gleich als {1}.";
                    }
                    txt = GlobalTranslatorService.Translate(txt, "", "de");
                }
                yield return new Validation.ValidationMessage(m_invalidState,
                    string.Format(txt,
                    valueResolved,
                    maxResolved)
                );
            }
        }
    }
}
