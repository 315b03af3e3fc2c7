/*
 * Serializable base for the Serial* data classes. It declares change notifications in two forms,
 * per instance and static, each carrying either only the sender or the sender plus a field name.
 * Derived classes call the protected OnChanged and OnFieldChanged helpers.
 */
using System;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Eine einfache Basisklasse, die einen <see cref="Changed">Change</see>-Event bietet.
    /// </summary>
    [Serializable]
    internal abstract class SerialChangedEventBasisClass
    {
        public delegate void ChangedEventHandler(object sender);
        public event ChangedEventHandler Changed;
        public static event ChangedEventHandler ChangedStatic;
        public delegate void ChangedFieldEventHandler(object sender, string fliedname);
        public event ChangedFieldEventHandler ChangedField;
        public static event ChangedFieldEventHandler ChangedFieldStatic;
        protected void OnChanged()
        {

        }

        protected void OnFieldChanged(string fieldname)
        {

        }

    }
}
