namespace Calvitro.Gamma
{
    /// <summary>
    /// Raised after the name of a document, data set, trace, marker or limit has changed.
    /// </summary>
    public delegate void NameChangedEventHandler(object sender, string newName, string oldName);
}
