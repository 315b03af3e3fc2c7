/*
 * Validation attribute that checks a collection's element count against optional lower and upper
 * bounds. Validate counts the elements, builds one translated message covering each bound that is
 * broken, and yields it with the configured state. When both bounds hold it yields nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;

namespace Calvitro.Gui.Wpf.Controls
{
    public class UIValidationCollectionSizeAttribute : UIValidationAttribute
    {
        readonly int? m_min;
        readonly int? m_max;
        readonly Calvitro.Validation.ValidationState m_invalidState;
        readonly string m_messageMin;
        readonly string m_messageMax;
        readonly string m_context;
        readonly string m_countryCode;

        /// <summary>
        /// Either bound may be null to leave that side open. The messages are format strings in
        /// which {0} is replaced by the bound.
        /// </summary>
        public UIValidationCollectionSizeAttribute(int? min, int? max, Calvitro.Validation.ValidationState invalidState = Calvitro.Validation.ValidationState.InvalidForSave, string messageMin = "muss mindestens {0} enthalten", string messageMax = "darf höchstens {0} enthalten", string context = "", string countryCode = "de") : base(min, max, invalidState, messageMin, messageMax)
        {
            m_min = min;
            m_max = max;
            m_invalidState = invalidState;
            m_messageMin = messageMin;
            m_messageMax = messageMax;
            m_context = context;
            m_countryCode = countryCode;
        }

        public override IEnumerable<Validation.IValidationMessage> Validate(object value, ITypeDescriptorContext context)
        {
            // Null counts as an empty collection, so a minimum above zero fails for null. Strings
            // are IEnumerable and are counted by character. Any other type throws, but only once
            // the result is enumerated, because this method is an iterator.
            if (value is System.Collections.IEnumerable || value == null)
            {
                int size = 0;
                if (value != null)
                {
                    // ICollection reports its Count directly; other sequences are walked once to
                    // count them.
                    if (value is System.Collections.ICollection)
                    {
                        size = ((System.Collections.ICollection)value).Count;
                    }
                    else
                    {
                        foreach (var item in ((System.Collections.IEnumerable)value))
                        {
                            size++;
                        }
                    }
                }

                StringBuilder sb = new StringBuilder();
                bool findMessage = false;
                if (m_min.HasValue && size < m_min.Value)
                {
                    sb.Append(string.Format(GlobalTranslatorService.Translate(m_messageMin, m_context, m_countryCode), m_min.Value));
                    findMessage = true;
                }
                // Both bounds fail together only when min exceeds max, and the two texts are then
                // joined with a translated "und". Example: with min 2 and max 5, three items yield
                // nothing, while one item yields the minimum message filled with 2.
                if (m_max.HasValue && size > m_max.Value)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" ");
                        sb.Append(GlobalTranslatorService.Translate("und", "", "de"));
                        sb.Append(" ");
                    }
                    sb.Append(string.Format(GlobalTranslatorService.Translate(m_messageMax, m_context, m_countryCode), m_max.Value));
                    findMessage = true;
                }
                if (findMessage)
                {
                    yield return new Validation.ValidationMessage(m_invalidState, sb.ToString());
                }
            }
            else
            {
                throw new ArgumentException("Validierung kann nur auf IEnumerable angewendet werden");
            }
        }
    }
}
