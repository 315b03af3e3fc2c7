/*
 * Carries the position and the element of a list item for the list events.
 */
using System;

namespace Calvitro.Gamma.SerializationData
{
    internal class SerialMyListChangedEventArgs : EventArgs
    {
        public int Index;
        public object Item;
    }
}
