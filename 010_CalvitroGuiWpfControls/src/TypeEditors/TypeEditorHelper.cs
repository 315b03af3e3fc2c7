using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Calvitro.Gui.Wpf.Controls.TypeEditors
{
    /// <summary>
    /// Finds the editors a property declares with EditorAttribute and creates them.
    /// </summary>
    public static class TypeEditorHelper
    {
        /// <summary>
        /// The editor types of the property (including those of its type) that implement T, in the
        /// order of the attributes, each once.
        /// </summary>
        public static IEnumerable<Type> GetEditorTypes<T>(PropertyDescriptor property, object component)
        {
            List<Type> result = new List<Type>();
            foreach (EditorAttribute attribute in property.Attributes.OfType<EditorAttribute>())
            {
                Type editorType = Type.GetType(attribute.EditorTypeName, false);
                if (editorType != null && typeof(T).IsAssignableFrom(editorType) && !result.Contains(editorType))
                {
                    result.Add(editorType);
                }
            }
            return result;
        }

        /// <summary>
        /// Uses a constructor taking the property type where the editor has one, else the
        /// parameterless one.
        /// </summary>
        public static object CreateEditorInstance(Type editor, Type propertyType)
        {
            if (editor.GetConstructor(new[] { typeof(Type) }) != null)
            {
                return Activator.CreateInstance(editor, propertyType);
            }
            return Activator.CreateInstance(editor);
        }
    }
}
