namespace Calvitro.Gui.Wpf.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Collections.Generic;

    public class ItemsControlDragAndDropHandler<T, I> : IDisposable where I : FrameworkElement
    {
        public bool DragAfterMinDistance { get; set; }

        public ItemsControlDragAndDropHandler(ItemsControl itemsControl, bool dragAfterMinDistance = true)
        {
            this.DragAfterMinDistance = dragAfterMinDistance;

            // Setters are also added to an existing style, so they affect every container that
            // shares that style.
            if (itemsControl.ItemContainerStyle == null)
            {
                itemsControl.ItemContainerStyle = new Style(typeof(I));
            }

            itemsControl.ItemContainerStyle.Setters.Add(new Setter(UIElement.AllowDropProperty, true));
            if (this.DragAfterMinDistance)
            {
                itemsControl.ItemContainerStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(this.ItemsControl_PreviewMouseLeftButtonDown)));
            }

            itemsControl.ItemContainerStyle.Setters.Add(new EventSetter(UIElement.DropEvent, new DragEventHandler(this.ItemsControl_Drop)));

            this.m_itemsControl = itemsControl;
            m_itemsControl.PreviewMouseMove += M_itemsControl_PreviewMouseMove;
        }

        private void ItemsControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Positions taken relative to null use the same reference as the mouse-move check, so
            // the two points can be subtracted.
            m_dragStartPoint = e.GetPosition(null);
        }

        private void ItemsControl_Drop(object sender, DragEventArgs e)
        {
            var item = sender as I;
            if (item != null)
            {
                // The payload is looked up by type T, which matches the DataContext passed to
                // DoDragDrop when that object is a T.
                var source = (T)e.Data.GetData(typeof(T));
                var target = (T)item.DataContext;

                int sourceIndex = this.m_itemsControl.Items.IndexOf(source);
                int targetIndex = this.m_itemsControl.Items.IndexOf(target);

                this.Move(source, sourceIndex, targetIndex);
            }
        }

        private void M_itemsControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (DragAfterMinDistance)
            {
                Point point = e.GetPosition(null);
                // A drag starts only once the pointer has moved at least the system minimum
                // distance along X or Y from the recorded press point.
                Vector diff = this.m_dragStartPoint - point;

                if (Math.Abs(diff.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(diff.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The event source may be a part inside a container, such as a text element, so
                // the visual tree is walked up to the nearest I.
                var elementUnderMouse = FindVisualParent<I>(((DependencyObject)e.OriginalSource));
                if (elementUnderMouse != null)
                    DragDrop.DoDragDrop(elementUnderMouse, elementUnderMouse.DataContext, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Only the mouse-move subscription is removed; the setters added to the item container
        /// style remain.
        /// </summary>
        public void Dispose()
        {
            m_itemsControl.PreviewMouseMove -= M_itemsControl_PreviewMouseMove;
        }

        /// <summary>
        /// Recurses upward through visual parents, starting above the child itself. It returns null
        /// at the root if no ancestor is a P.
        /// </summary>
        static P FindVisualParent<P>(DependencyObject child) where P : DependencyObject
        {
            // get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            // we've reached the end of the tree
            if (parentObject == null) return null;

            // check if the parent matches the type we're looking for
            P parent = parentObject as P;
            if (parent != null)
                return parent;
            else
                return FindVisualParent<P>(parentObject);
        }

        /// <summary>
        /// Inserts before removing. Dragging down, such as A at 0 onto C at 2 in [A,B,C,D]:
        /// inserting at 3 gives [A,B,C,A,D], and removing index 0 gives [B,C,A,D]. The item lands
        /// after the target.
        /// </summary>
        private void Move(T source, int sourceIndex, int targetIndex)
        {
            if (sourceIndex < targetIndex)
            {
                var items = this.m_itemsControl.ItemsSource as IList<T>;
                if (items != null)
                {
                    items.Insert(targetIndex + 1, source);
                    items.RemoveAt(sourceIndex);
                }
            }
            else
            {
                var items = this.m_itemsControl.ItemsSource as IList<T>;
                if (items != null)
                {
                    // Dragging up, the insertion shifts the original one place right, hence
                    // sourceIndex + 1. For D at 3 onto B at 1, [A,D,B,C,D] loses index 4, giving
                    // [A,D,B,C]. Equal indices insert and then remove a duplicate, leaving the
                    // order unchanged.
                    int removeIndex = sourceIndex + 1;
                    if (items.Count + 1 > removeIndex)
                    {
                        items.Insert(targetIndex, source);
                        items.RemoveAt(removeIndex);
                    }
                }
            }
        }

        private void ItemsControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (DragAfterMinDistance)
            {
                Point point = e.GetPosition(null);
                Vector diff = this.m_dragStartPoint - point;

                if (Math.Abs(diff.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(diff.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var elementUnderMouse = FindVisualParent<I>(((DependencyObject)e.OriginalSource));
                if(elementUnderMouse != null) 
                    DragDrop.DoDragDrop(elementUnderMouse, elementUnderMouse.DataContext, DragDropEffects.Move);
            }
        }

        private readonly System.Windows.Controls.ItemsControl m_itemsControl;
        /// <summary>
        /// Last left-button press position. It is only updated when the mouse-down setter was
        /// installed.
        /// </summary>
        private System.Windows.Point m_dragStartPoint;

    }
}
