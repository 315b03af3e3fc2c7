namespace Calvitro.Gamma.Serialization.Data
{
    /// <summary>
    /// Measurement mode as stored in a document file. SaveMapper writes the names with the prefix
    /// Serial, LoadMapper reads the names without it; a prefixed name that stands for the same
    /// mode of the data model as an unprefixed one has its value, so that a saved trace loads back.
    /// The names after SerialAnalyzerRFExplorerd are written and read by both.
    /// </summary>
    public enum SerialMeasurementModes
    {
        Channel,
        Crossover,
        CrossoverSweepPim,
        DTF,
        ESD,
        OTDR,
        PhasedDTF,
        PIM,
        PIM3f,
        PIM3fSweepPim,
        Poi,
        PerDistance,
        RL,
        Snr,
        Spectrum,
        SweepPim,
        SwitchedPhasedRL,
        TDR,
        TDT,
        PhasedRL,
        VSWR,
        CableLoss,

        SerialAnalyzerLogMag,
        SerialAnalyzerSingleCarrier,
        SerialFarbmarkierungen,
        SerialHandheldAnalyzingSpectrumAnalysis,
        SerialHandheldAnalyzingLogMag,
        SerialLuftogramm,
        SerialHandheldAnalyzingSingleCarrier,
        SerialPhotoLightning,
        SerialOTDRpro,
        SerialPIMDistancetoPIM,
        SerialSmithChart,
        SerialTrackingLogMag,
        SerialTrackingLogMagHandheld,
        SerialTDR_Handheld,
        SerialTextmarkierungen,
        SerialAnalyzerQuantumd,
        SerialAnalyzerRFExplorerd,
        Transmission,
        SwrDistance,
        InsertionLoss,
        InsertionGain,
        PowerMonitor,
        RFSource,
        MrhoDistance,
        DBvSpektrumanalyse,
        RlDistanceTime,
        dBmPIMFrequency,
        SweepPIMdBm,
        NoiseFloorSpektrumView,
        PIM_IM_VS_TIME,
        Analyzer,
        ScalarLoss,
        CableTest,
        KTest,
        VectorNetworKAnalyser,
        S11OpenShortLoad,
        S11OpenShort,
        S11ShortLoad,
        OpenShort,
        OpenShortLoad,
        S21Duration,
        DistanceInsertionsLoss,
        Distance,

        SerialAnalyzerSpectrumm = Spectrum,
        SerialOTDR = OTDR,
        SerialPIMfrequency = PIM,
        SerialPIMSweepPIM = SweepPim,
        SerialTDR = TDR,
    }

    /// <summary>
    /// Windowing of a DTF measurement as stored; prefixed names as in <see cref="SerialMeasurementModes"/>.
    /// </summary>
    public enum SerialDTFWindowingModes
    {
        Chebychev40dB,
        Hamming,
        Hanning,
        PreDriven,
        Rectangle,
        Taylor,
        WinFour,

        SerialNormal,
        SerialGaussian3,
        SerialMinimal,
        SerialGaussian7,
        SerialGaussianHalb,
        LowSideLobe,
        None,
        Trapezoid,
        NoMinimalSidelobe,
        Maximum,
        Unspecified,
        Kaiser,
        Dirac,

        SerialCheb = Chebychev40dB,
        SerialHamming = Hamming,
    }

    public enum SerialPIMFrequencyOrder
    {
        _3rd,
        _5th,
        _7th,

        SerialThird = _3rd,
        SerialFith = _5th,
        SerialSeventh = _7th,
    }

    public enum SerialWertReferenzMarker
    {
        Delta,
        Erster,
        Zweiter,

        SerialKein,
        SerialLastUsed,
        SerialMarkerNummer,
        Durchschnitt,
        DeltaDomain,
    }
}
