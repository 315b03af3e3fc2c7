namespace DTFparameterÄndern_Plugin
{
    /// <summary>
    /// Serializable holder for the name-shortening flag, saved and restored with window settings.
    /// </summary>
    [System.Serializable]
    public class PlotnamenContainer
    {
        public bool PlotnamenKürzen;

        public PlotnamenContainer(bool kürzen)
        {
            PlotnamenKürzen = kürzen;
        }
    }
}
