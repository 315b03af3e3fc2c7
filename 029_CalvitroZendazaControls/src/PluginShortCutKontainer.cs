namespace ZendazaControls
{
    public delegate void PluginStartenEventHandler();

    /// <summary>
    /// Travels in the Tag of a plug-in's menu item: the main window compares a pressed key with
    /// ShortCut and then calls Starten, which raises PluginStarten.
    /// </summary>
    public class PluginShortCutKontainer
    {
        private readonly string m_shortCut;

        public event PluginStartenEventHandler PluginStarten;

        public PluginShortCutKontainer(string shortCut)
        {
            m_shortCut = shortCut;
        }

        /// <summary>
        /// The key as text, e.g. "F7".
        /// </summary>
        public string ShortCut
        {
            get { return m_shortCut; }
        }

        public void Starten()
        {
            PluginStarten?.Invoke();
        }
    }
}
