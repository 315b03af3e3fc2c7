using System.Windows.Controls;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Registered by a bound PropertyControl: the text box a drop-down editor belongs to.
    /// </summary>
    public class DropDownService : IDropdownService
    {
        private readonly TextBox m_textBox;

        public DropDownService(TextBox textBox)
        {
            m_textBox = textBox;
        }
    }
}
