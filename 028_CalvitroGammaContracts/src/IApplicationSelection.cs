using System;
using System.Collections;

namespace Calvitro.Gamma
{
    public delegate void SelectionChangedEventHandler(object sender);

    /// <summary>
    /// The objects (documents, data sets, traces, markers, limits) selected in the program.
    /// </summary>
    public interface IApplicationSelection : IEnumerable
    {
        event SelectionChangedEventHandler Changed;

        int Count { get; }

        void Clear();

        void Set(object item);

        void SetRange(IEnumerable items);

        void Add(object item);

        void AddRange(IEnumerable items);

        bool Remove(object item);

        void RemoveRange(IEnumerable items);

        /// <summary>
        /// While the returned object is not disposed, Changed is raised at most once, at the end.
        /// </summary>
        IDisposable GetUpdateService();
    }
}
