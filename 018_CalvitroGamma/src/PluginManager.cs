/*
 * Finds DLLs matching "*plugin*.dll" anywhere under the Plugins folder of the application base
 * directory. For each file it creates an instance of the first exported concrete class that
 * implements IPlugin, sorts the instances and loads them. All state is static. A list records
 * every registered plugin and whether its Load succeeded, and the static constructor hooks
 * AssemblyResolve so that requests for assemblies already in the domain are answered. Unloading
 * walks that list backwards and stops at the first plugin that refuses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;


namespace Calvitro.Gamma
{
    internal static class PluginManager
    {
        public delegate void LoadPluginEventHandler(string name);
        /// <summary>
        /// Raised with the plugin name just before each plugin's Load call.
        /// </summary>
        public static event LoadPluginEventHandler LoadPluginName;


        #region private

        /// <summary>
        /// Holds plugins in registration order, including those whose Load threw; IsLoaded tells
        /// them apart.
        /// </summary>
        private static List<PluginCollectionItem> m_plugins = new List<PluginCollectionItem>();
        private static AppDomain m_currentDomain;

        #endregion

        static PluginManager()
        {
            m_currentDomain = AppDomain.CurrentDomain;
            m_currentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        /// <summary>
        /// Matches only on the exact full name of an assembly already loaded in the domain;
        /// returning null lets resolution fail as usual.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            foreach (Assembly a in m_currentDomain.GetAssemblies())
            {
                if (a.FullName == args.Name)
                    return a;
            }

            return null;
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the registry.
        /// </summary>
        public static PluginCollectionItem[] Plugins { get { return m_plugins.ToArray(); } }

        public static void LoadPlugins(IApplication application)
        {
            var path = AppDomain.CurrentDomain.BaseDirectory + "Plugins";
            string[] files = new string[0];
            string pattern = "*plugin*.dll";

            // A missing Plugins folder means nothing is loaded; other directory errors propagate.
            try
            {
                files = Directory.GetFiles(path, pattern, SearchOption.AllDirectories);
            }
            catch (DirectoryNotFoundException)
            {
                return;
            }

            List<Tuple<IPlugin, string>> plugins = new List<Tuple<IPlugin, string>>();

            foreach (var f in files)
            {
                IPlugin plugin = GetPlugin(f);

                if (plugin != null)
                {
                    plugins.Add(new Tuple<IPlugin, string>(plugin, f));
                }
            }

            // sort plugins
            plugins.Sort(delegate (Tuple<IPlugin, string> x, Tuple<IPlugin, string> y)
            {
                // Plugins implementing IPluginPriority come first in ascending Priority (5 before
                // 10, since 5 - 10 = -5), and the rest follow by file path. List.Sort is unstable,
                // so equal keys may come in any order.
                IPluginPriority p1 = x.Item1 as IPluginPriority;
                IPluginPriority p2 = y.Item1 as IPluginPriority;
                if (p1 != null && p2 != null)
                    return p1.Priority - p2.Priority;

                if (p1 != null)
                    return -1;

                if (p2 != null)
                    return 1;

                return string.Compare(x.Item2, y.Item2);
            });

            foreach (var p in plugins)
            {
                LoadPlugin(p.Item1, p.Item2, application);
            }
        }

        /// <summary>
        /// A plugin whose Name is already registered is skipped, so when names repeat the first one
        /// in sorted order wins.
        /// </summary>
        public static void LoadPlugin(IPlugin plugin, string filename, IApplication application)
        {
            if (!PluginLoaded(plugin.Name))
            {
                // It is registered before Load, so a plugin that fails stays listed with IsLoaded
                // false.
                PluginCollectionItem pci = new PluginCollectionItem(plugin, filename);
                m_plugins.Add(pci);

                OnPluginLoad(plugin.Name);

                try
                {
                    plugin.Load(application);
                    pci.IsLoaded = true;
                }
                catch (Exception)
                {
                    // After a failed Load, UnLoad is attempted and any exception from it is
                    // ignored.
                    try
                    {
                        plugin.UnLoad();
                    }
                    catch { }
                    pci.IsLoaded = false;
                }
            }
        }

        private static IPlugin GetPlugin(string filename)
        {
            // An exception from loading the file or listing its types is not caught here and stops
            // LoadPlugins.
            Type[] types = Assembly.LoadFrom(filename).GetExportedTypes();

            foreach (var t in types)
            {
                if (!t.IsAbstract && t.IsClass)
                {
                    // GetInterfaces also returns interfaces inherited from base classes, so
                    // subclasses of a plugin class qualify.
                    var ifaces = t.GetInterfaces();

                    foreach (Type iface in ifaces)
                    {
                        if (iface == typeof(IPlugin))
                        {
                            // Requires a public parameterless constructor. Only the first
                            // qualifying type in the assembly is used.
                            return Activator.CreateInstance(t) as IPlugin;
                        }
                    }
                }
            }

            return null;
        }

        private static void OnPluginLoad(string name)
        {
            if (LoadPluginName != null)
                LoadPluginName(name);
        }

        private static bool PluginLoaded(string name)
        {
            foreach (var pci in m_plugins)
            {
                if (pci.Plugin.Name == name)
                    return true;
            }

            return false;
        }

        public static bool UnloadPlugins(bool shutdown)
        {
            // Plugins are unloaded in reverse registration order. A false from UnLoad returns
            // false immediately and leaves that plugin and all earlier ones loaded. An exception
            // is swallowed, and that plugin keeps IsLoaded true while the loop continues.
            for (int i = m_plugins.Count - 1; i >= 0; i--)
            {
                if (m_plugins[i].IsLoaded)
                {
                    try
                    {
                        if (!m_plugins[i].Plugin.UnLoad())
                            return false;

                        m_plugins[i].IsLoaded = false;
                    }
                    catch { }
                }
            }
            return true;
        }
    }
}
