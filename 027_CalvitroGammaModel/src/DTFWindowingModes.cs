namespace Calvitro.Gamma
{
    /// <summary>
    /// Die Fensterung einer DTF-Messung. Die Werte 0 bis 4 folgen dem alten Dateiformat. Aliase:
    ///   Rectangular: Rectangle, Rechteck, Square, Uniform
    ///   NominalSideLobe: Nominal, Normal, NormalMode
    ///   LowSideLobe: Medium (018: None, Nominal, Medium, Minimum)
    ///   MinimumSideLobe: Minimum, Minimal, MinimalSidelobe
    ///   None: NoWindowingMode
    ///   Chebychev40dB: Cheb
    /// </summary>
    public enum DTFWindowingModes
    {
        Rectangular = 0,
        NominalSideLobe = 1,
        LowSideLobe = 2,
        MinimumSideLobe = 3,
        None = 4,
        Chebychev40dB = 5,
        Dirac,
        Gaussian3,
        Gaussian7,
        GaussianHalb,
        Hamming,
        Hanning,
        Kaiser,
        Maximum,
        NoMinimalSidelobe,
        PreDriven,
        Taylor,
        Trapezoid,
        Unspecified,
        WinFour,
        _2,
        _5,
        _60,

        Rectangle = Rectangular,
        Rechteck = Rectangular,
        Square = Rectangular,
        Uniform = Rectangular,
        Nominal = NominalSideLobe,
        Normal = NominalSideLobe,
        NormalMode = NominalSideLobe,
        Medium = LowSideLobe,
        Minimum = MinimumSideLobe,
        Minimal = MinimumSideLobe,
        MinimalSidelobe = MinimumSideLobe,
        NoWindowingMode = None,
        Cheb = Chebychev40dB,
    }
}
