/*
 * Validation attribute that reports a message when File.Exists does not find a string path. Values
 * that are neither null nor a string throw ArgumentException once the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Calvitro.Validation;

namespace Calvitro.Gui.Wpf.Controls
{
    public class UIValidationFileExistsAttribute : UIValidationAttribute
    {
        private readonly ValidationState m_invalidState;

        public UIValidationFileExistsAttribute(ValidationState invalidState) 
            : base(invalidState)
        {
            m_invalidState = invalidState;
        }

        public override IEnumerable<IValidationMessage> Validate(object value, ITypeDescriptorContext context)
        {
            if (value != null && !(value is string))
                throw new ArgumentException(GlobalTranslatorService.Translate("Validierung kann nur auf string angewendet werden!", "", "de"));

            var s = value as string;
            // The path is checked only when IsEmpty() reports false. File.Exists returns false for
            // a path that names a directory, and for invalid or inaccessible paths.
            if (s.IsEmpty() == false)
                if (!File.Exists(s))
                    yield return new ValidationMessage(m_invalidState, string.Format(GlobalTranslatorService.Translate("Die Datei {0} existiert nicht.", "", "de"), s));
        }
    }
}
