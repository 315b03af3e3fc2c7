using Calvitro.Collections;

namespace Calvitro.Gamma
{
    /// <summary>
    /// The data sets of a document.
    /// </summary>
    public class DatensatzCollection : ListWithEvents<Datensatz>
    {
    }
}
