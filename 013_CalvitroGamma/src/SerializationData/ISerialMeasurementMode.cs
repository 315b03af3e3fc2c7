namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Alle Angaben, die sich auf die Darstellung beziehen, können in dynamische <see cref="IMeasurementMode"/> umgerechnet werden.
    /// </summary>
    internal interface ISerialMeasurementMode
    {
        /// <summary>
        /// Every stored display mode exposes only a name; the concrete type is kept in the file.
        /// </summary>
        string Name { get; }
    }
}
