namespace Calvitro.Gamma
{
    /// <summary>
    /// The signal standard a trace was measured with (only its name is used).
    /// </summary>
    public class SignalStandard
    {
        public string Name { get; set; } = string.Empty;
    }
}
