namespace Calvitro.Gamma
{
    /// <summary>
    /// A value that can be missing: Value counts only when IsUsed is set. Setting Value marks it used.
    /// </summary>
    public class DoubleRef
    {
        private double m_value;

        public bool IsUsed { get; set; }

        public double Value
        {
            get { return m_value; }
            set { m_value = value; IsUsed = true; }
        }
    }
}
