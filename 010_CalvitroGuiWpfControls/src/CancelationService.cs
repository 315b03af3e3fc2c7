/*
 * Passes a validity flag to all Cancel subscribers; OnCancel does nothing when there are none.
 */
namespace Calvitro.Gui.Wpf.Controls
{
    public class CancelationService : ICancelationService
    {
        public event CancelEventHandler Cancel;

        public void OnCancel(bool isValid)
        {
            if (Cancel != null) Cancel(isValid);
        }
    }
}
