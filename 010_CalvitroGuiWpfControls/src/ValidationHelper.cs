/*
 * Maps a validation state to its cached drawing for Error, Warning and Info; every other state
 * returns null.
 */
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls
{
    public static class ValidationHelper
    {
        public static Drawing GetValidationDrawing(this Validation.ValidationState state)
        {
            switch (state)
            {
                case Validation.ValidationState.Error: return ResourcesCached.Error;
                case Validation.ValidationState.Warning: return ResourcesCached.Warning;
                case Validation.ValidationState.Info: return ResourcesCached.Info;
            }
            return null;
        }
    }
}
