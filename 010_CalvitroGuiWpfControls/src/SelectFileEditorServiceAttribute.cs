/*
 * Attribute that attaches a System.Type to its target through a public readonly field; the type is
 * stored unchecked and may be null.
 */
using System;

namespace Calvitro.Gui.Wpf.Controls
{
    public class SelectFileEditorServiceAttribute : System.Attribute
    {
        public readonly System.Type SelectFileEditorServiceType;
        public SelectFileEditorServiceAttribute(System.Type selectFileEditorService)
        {
            SelectFileEditorServiceType = selectFileEditorService;
        }
    }
}
