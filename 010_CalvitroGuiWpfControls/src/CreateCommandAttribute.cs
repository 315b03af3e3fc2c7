/*
 * Attribute carrying a single bool, fixed in the constructor and read through Create.
 */
using System;

namespace Calvitro.Gui.Wpf.Controls
{
    public class CreateCommandAttribute : System.Attribute
    {
        private readonly bool m_create;

        /// <summary>
        /// Create
        /// </summary>
        public bool Create => m_create;

        public CreateCommandAttribute(bool create)
        {
            m_create = create;
        }

    }
}
