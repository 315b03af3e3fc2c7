/*
 * Maps a model item to its view model; ModelType names the item type, and the generic form adds a
 * typed overload.
 */
using System;

namespace Calvitro.Gui.Wpf.Controls
{
    public interface IViewModelService
    {
        Type ModelType { get; }

        object GetViewModel(object item);
    }

    public interface IViewModelService<T, M> : IViewModelService
    {
        M GetViewModel(T item);
    }
}
