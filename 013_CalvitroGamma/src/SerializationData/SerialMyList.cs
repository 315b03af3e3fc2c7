/*
 * Serializable list wrapper used for traces, data sets, markers, limits and images. The items live
 * in m_list. Events are declared for added, removed and cleared items and for item and field
 * changes. The two private handlers pass on a change only if the reporting element is still in the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Mithilfe dieser Klasse kann eine Liste innerhalb des Datensatzes gepflegt werden
    /// </summary>
    [Serializable]
    internal class SerialMyList<T> : SerialChangedEventBasisClass
    {
        /// <summary>
        /// Die eigentliche Liste
        /// </summary>
        public List<T> m_list;

        public event MyListChangedEventHandler ItemAdded;
        public event MyListChangedEventHandler ItemRemoved;
        public event MyListClearedEventHandler Cleared;
        public event ItemValueChangedEventHandler ItemChanged;
        public event ItemFieldChangedEventHandler ItemFieldChanged;
        public delegate void ItemFieldChangedEventHandler(object sender, object item, string fieldname);

        public delegate void ItemValueChangedEventHandler(object sender, object item);

        public delegate void MyListChangedEventHandler(object sender, SerialMyListChangedEventArgs e);
        public delegate void MyListClearedEventHandler(object sender, SerialMyList<T> copy);


        /// <summary>
        /// Uses the non-generic IList.Contains so the sender, typed as object, can be searched
        /// without a cast to T. A sender that is not in the list, or is of another type, is
        /// ignored. On a match, ItemChanged gets the list as sender and the element as item, and
        /// OnChanged follows.
        /// </summary>
        private void ItemValueChanged(object sender)
        {
            if (((System.Collections.IList)m_list).Contains(sender))
            {
                // The null check stops a NullReferenceException when no handler is attached.
                if (ItemChanged != null)
                    ItemChanged(this, sender);
                OnChanged();
            }
        }

        /// <summary>
        /// Works like ItemValueChanged but also passes the changed field name on through
        /// ItemFieldChanged.
        /// </summary>
        private void ItemFieldValueChanged(object sender, string fieldname)
        {
            if (((System.Collections.IList)m_list).Contains(sender))
            {
                if (ItemFieldChanged != null)
                    ItemFieldChanged(this, sender, fieldname);
                OnChanged();
            }
        }

    }
}
