namespace Calvitro.Gamma
{
    /// <summary>
    /// Die Messart einer Trace mit ihrer Darstellung (Einheiten, Umrechnung der Messpunkte).
    /// </summary>
    public interface IMeasurementMode
    {
        MeasurementModes Mode { get; }

        bool IsFrequency { get; }

        bool IsAnalyzerMode { get; }

        string EinheitX { get; }

        string EinheitY { get; }

        string Name { get; }

        string Kürzel { get; }

        MessungUmrechnen Umrechnung { get; }
    }
}
