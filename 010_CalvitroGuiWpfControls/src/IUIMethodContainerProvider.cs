/*
 * Looks up the method container for an arbitrary item.
 */
namespace Calvitro.Gui.Wpf.Controls
{
    public interface IUIMethodContainerProvider
    {
        IUIMethodContainer GetContainer(object item);
    }
}
