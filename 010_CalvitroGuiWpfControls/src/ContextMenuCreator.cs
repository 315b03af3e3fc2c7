/*
 * Fills an element's context menu with items built by a callback each time the menu opens, and
 * removes them again when it closes. The extension methods create a private handler that
 * subscribes to the element's ContextMenuOpening and ContextMenuClosing events. The handler
 * records the items it added, so it takes out exactly those and disposes any that implement
 * IDisposable. Items placed in the menu by other code stay where they are.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace Calvitro.Gui.Wpf.Controls
{
    public static class ContextMenuCreator
    {
        #region Public methods

        public static void CreateMenu(this FrameworkElement element, Func<IEnumerable<object>> createMenuItemsCallback)
        {
            // With a null callback no handler is attached and the element is left as it was.
            if (createMenuItemsCallback == null)
                return;

            // The handler is not stored anywhere, but the element's event subscriptions keep it
            // alive as long as the element is.
            new ContextMenuCreatorHandler(element, createMenuItemsCallback);
        }

        /// <summary>
        /// The same for a context menu given to the element here: the menu gets its items when it
        /// opens on that element.
        /// </summary>
        public static void CreateMenu(this ContextMenu contextMenu, FrameworkElement element, Func<IEnumerable<object>> createMenuItemsCallback)
        {
            element.ContextMenu = contextMenu;
            element.CreateMenu(createMenuItemsCallback);
        }

        #endregion

        #region Private declarations

        private class ContextMenuCreatorHandler
        {
            private readonly Func<IEnumerable<object>> m_createMenuItemsCallback;

            private readonly FrameworkElement m_element;

            private readonly List<object> m_createdItems = new List<object>();

            public ContextMenuCreatorHandler(FrameworkElement element, Func<IEnumerable<object>> createMenuItemsCallback)
            {
                m_element = element;
                m_createMenuItemsCallback = createMenuItemsCallback;

                m_element.ContextMenuOpening += Element_ContextMenuOpening;
                m_element.ContextMenuClosing += Element_ContextMenuClosing;
            }

            private void Element_ContextMenuClosing(object sender, ContextMenuEventArgs e)
            {
                foreach (object obj in m_createdItems)
                {
                    m_element.ContextMenu.Items.Remove(obj);

                    (obj as IDisposable)?.Dispose();
                }
                m_createdItems.Clear();
            }

            private void Element_ContextMenuOpening(object sender, ContextMenuEventArgs e)
            {
                // Removes the items from a previous opening first, so each opening shows only the
                // callback's fresh items and none twice.
                Element_ContextMenuClosing(sender, e);

                IEnumerable<object> createdItems = m_createMenuItemsCallback();

                // If the element has no context menu, the callback still runs but its items are
                // neither added nor tracked; null entries are skipped.
                if (createdItems != null && m_element.ContextMenu != null)
                {
                    foreach (object obj in createdItems)
                    {
                        if (obj != null)
                        {
                            m_element.ContextMenu.Items.Add(obj);
                            m_createdItems.Add(obj);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
