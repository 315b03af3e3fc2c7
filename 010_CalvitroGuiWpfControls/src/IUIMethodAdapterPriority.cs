namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Adapter with a priority used to rank it among other entries.
    /// </summary>
    public interface IUIMethodAdapterPriority : IUIMethodAdapter
    {
        /// <summary>
        /// Gets the priority of this adapter. 
        /// </summary>
        int Priority { get; }
    }
}
