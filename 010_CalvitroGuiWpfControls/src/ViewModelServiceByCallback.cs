/*
 * Builds view-model services that create one view model per item on first request through the
 * given callback. Each view model is cached in a dictionary keyed by the item, so later requests
 * for the same item return the cached instance. Dispose disposes every cached view model that
 * implements IDisposable and empties the cache.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Calvitro.Gui.Wpf.Controls
{
    public static class ViewModelServiceByCallback<T>
    {
        public static IViewModelServiceDisposeable<T, M> Create<M>(Func<T, M> createViewModelCallback)
        {
            return new ViewModelServiceByCallbackImpl<M>(createViewModelCallback);
        }

        private class ViewModelServiceByCallbackImpl<M> : IViewModelServiceDisposeable<T, M>
        {
            private readonly Func<T, M> m_createViewModelCallback;
            /// <summary>
            /// Keyed by the item itself, so the item type's equality decides which requests share a
            /// view model.
            /// </summary>
            private readonly Dictionary<T, M> m_viewModelsDict = new Dictionary<T, M>();
            public ViewModelServiceByCallbackImpl(Func<T, M> createViewModelCallback)
            {
                m_createViewModelCallback = createViewModelCallback;
            }
            public Type ModelType
            {
                get
                {
                    return typeof(M);
                }
            }
            public void Dispose()
            {
                foreach (var m in m_viewModelsDict.Values)
                {
                    (m as IDisposable)?.Dispose();
                }
                m_viewModelsDict.Clear();
            }
            public M GetViewModel(T item)
            {
                return m_viewModelsDict.GetOrCreateAndAddThreadsafe(item, () =>
                {
                    return m_createViewModelCallback(item);
                });
            }
            /// <summary>
            /// Non-generic entry point. An object that is not a T makes the cast throw instead of
            /// returning null.
            /// </summary>
            object IViewModelService.GetViewModel(object item)
            {
                return GetViewModel((T)item);
            }
        }
    }
}
