namespace Calvitro.Gamma
{
    /// <summary>
    /// A plug-in as the host finds it in Plugins/*plugin*.dll.
    /// </summary>
    public interface IPlugin
    {
        string Name { get; }

        string Programmer { get; }

        bool SupportsSettingsDialog { get; }

        void Load(IApplication application);

        bool UnLoad();

        void ShowSettingsDialog();
    }

    /// <summary>
    /// A plug-in that asks to be loaded before others: lower numbers load first.
    /// </summary>
    public interface IPluginPriority
    {
        int Priority { get; }
    }

    public class PluginCollectionItem
    {
        public PluginCollectionItem(IPlugin plugin, string fileName)
        {
            Plugin = plugin;
            FileName = fileName;
        }

        public IPlugin Plugin { get; }

        public string FileName { get; }

        public bool IsLoaded { get; set; }
    }
}
