namespace Calvitro.Gamma
{
    /// <summary>
    /// A value that can be missing: Value counts only when IsUsed is set.
    /// </summary>
    public class DoubleRef
    {
        public bool IsUsed { get; set; }

        public double Value { get; set; }
    }
}
