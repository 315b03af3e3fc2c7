/*
 * Presents several IUIMethod objects as one. Display data comes from the first method, the enabled
 * state is the conjunction of all of them, and Do runs each of them. Enable changes of any method
 * are forwarded as a change of this object. Dispose unsubscribes from the methods and disposes
 * each of them, so this object owns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// One entry for the same method of several selected items: it shows the first one, is
    /// enabled when all are, and runs them all.
    /// </summary>
    public class UIMethodMulti : IUIMethod
    {
        private readonly List<IUIMethod> m_methods;

        public event Action<IUIMethod> IsEnableChanged;

        public UIMethodMulti(IEnumerable<IUIMethod> methods)
        {
            // The methods are copied into a list once, so later changes to the source sequence are
            // not seen.
            m_methods = methods.ToList();
            foreach (IUIMethod method in m_methods)
            {
                // A change in any single method is raised again with this object as the sender, so
                // listeners re-read the combined IsEnabled.
                method.IsEnableChanged += Method_IsEnableChanged;
            }
        }

        private void Method_IsEnableChanged(IUIMethod method)
        {
            IsEnableChanged?.Invoke(this);
        }

        public UIElement Image
        {
            // With no methods, Image and Text are null.
            get { return m_methods.FirstOrDefault()?.Image; }
        }

        public string Text
        {
            get { return m_methods.FirstOrDefault()?.Text; }
        }

        public bool IsEnabled
        {
            // All returns true for an empty list, so an empty combination counts as enabled.
            get { return m_methods.All(method => method.IsEnabled); }
        }

        public void Do()
        {
            foreach (IUIMethod method in m_methods)
            {
                // The methods run in the order they were given; an exception stops the remaining
                // ones.
                method.Do();
            }
        }

        public void Dispose()
        {
            foreach (IUIMethod method in m_methods)
            {
                // The handler is removed before each method is disposed, so a disposed method can
                // no longer raise through this object.
                method.IsEnableChanged -= Method_IsEnableChanged;
                method.Dispose();
            }
        }
    }
}
