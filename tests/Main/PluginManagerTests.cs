/*
 * Emits real plug-in DLLs with Reflection.Emit into the Plugins folder next to the test binaries,
 * then checks the order in which PluginManager finds and loads them. The Load method of each
 * emitted IPlugin calls PluginLadeProtokoll.Laden with its own name. The shared static list
 * therefore records the order in which Load actually ran, and that order is compared with
 * PluginManager.Plugins. The folder must not exist beforehand and is removed afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Calvitro.Gamma;
using Xunit;

namespace Calvitro.Tests.MainProgram
{
    public static class PluginLadeProtokoll
    {
        /// <summary>
        /// The list is static and never cleared, so it keeps every load of the test run; the
        /// assertion expects exactly the five names from one LoadPlugins call.
        /// </summary>
        public static readonly List<string> Geladen = new List<string>();

        public static void Laden(string name)
        {
            Geladen.Add(name);
        }
    }

    [Collection("Controller")]
    public class PluginManagerTests
    {
        /// <summary>
        /// Writes a plug-in assembly whose Load notes its name in PluginLadeProtokoll.
        /// </summary>
        private static void PluginSchreiben(string ordner, string dateiName, string pluginName, int? priority)
        {
            Directory.CreateDirectory(ordner);
            // The GUID suffix makes each emitted assembly's identity differ from any assembly
            // already loaded in the domain, while the module keeps the plain file name.
            var assemblyName = new AssemblyName(Path.GetFileNameWithoutExtension(dateiName) + "_" + Guid.NewGuid().ToString("N"));
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Save, ordner);
            var module = assembly.DefineDynamicModule(assemblyName.Name, dateiName);
            var typ = module.DefineType("TestPlugin.Main", TypeAttributes.Public | TypeAttributes.Class);
            typ.AddInterfaceImplementation(typeof(IPlugin));
            typ.DefineDefaultConstructor(MethodAttributes.Public);
            // Virtual, Final and NewSlot are what let an emitted public method implicitly
            // implement an interface member; without them CreateType rejects the type for missing
            // implementations.
            const MethodAttributes schnittstelle = MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.NewSlot;

            // Defines one interface method and always appends Ret, so each body only pushes the
            // return value, or nothing for void methods.
            Action<string, Type, Type[], Action<ILGenerator>> methode = (name, rückgabe, parameter, körper) =>
            {
                var il = typ.DefineMethod(name, schnittstelle, rückgabe, parameter).GetILGenerator();
                körper(il);
                il.Emit(OpCodes.Ret);
            };
            // Interface properties are implemented by emitting their get_ accessor methods.
            methode("get_Name", typeof(string), Type.EmptyTypes, il => il.Emit(OpCodes.Ldstr, pluginName));
            methode("get_Programmer", typeof(string), Type.EmptyTypes, il => il.Emit(OpCodes.Ldstr, "Test"));
            methode("get_SupportsSettingsDialog", typeof(bool), Type.EmptyTypes, il => il.Emit(OpCodes.Ldc_I4_0));
            methode("Load", typeof(void), new[] { typeof(IApplication) }, il =>
            {
                il.Emit(OpCodes.Ldstr, pluginName);
                il.Emit(OpCodes.Call, typeof(PluginLadeProtokoll).GetMethod(nameof(PluginLadeProtokoll.Laden)));
            });
            // UnLoad returns true, which is why UnloadPlugins(true) below is expected to report
            // success.
            methode("UnLoad", typeof(bool), Type.EmptyTypes, il => il.Emit(OpCodes.Ldc_I4_1));
            methode("ShowSettingsDialog", typeof(void), Type.EmptyTypes, il => { });
            if (priority != null)
            {
                typ.AddInterfaceImplementation(typeof(IPluginPriority));
                methode("get_Priority", typeof(int), Type.EmptyTypes, il => il.Emit(OpCodes.Ldc_I4, priority.Value));
            }
            typ.CreateType();
            assembly.Save(dateiName);
        }

        [Fact]
        public void PluginsWerdenGefundenUndMitPrioritätZuerstGeladen()
        {
            string plugins = AppDomain.CurrentDomain.BaseDirectory + "Plugins";
            Assert.False(Directory.Exists(plugins));
            try
            {
                PluginSchreiben(plugins, "b_plugin.dll", "B", null);
                PluginSchreiben(plugins, "a_plugin.dll", "A", null);
                PluginSchreiben(plugins, "c_plugin.dll", "C", 5);
                PluginSchreiben(plugins, "d_plugin.dll", "D", 1);
                PluginSchreiben(Path.Combine(plugins, "x"), "e_plugin.dll", "E", null);
                // This file also holds an IPlugin type, yet it is missing from the expected order,
                // so its file name alone keeps it from being loaded.
                PluginSchreiben(plugins, "hilfe.dll", "keinPlugin", null);

                PluginManager.LoadPlugins(Controller.Instance);

                // Plug-ins with a priority come first, the lower value first: D with 1 before C
                // with 5. Then come A and B, A first although B's file was written first, and last
                // E from the subfolder x.
                Assert.Equal(new[] { "D", "C", "A", "B", "E" }, PluginLadeProtokoll.Geladen);
                Assert.Equal(new[] { "D", "C", "A", "B", "E" }, PluginManager.Plugins.Select(p => p.Plugin.Name));
                Assert.All(PluginManager.Plugins, p => Assert.True(p.IsLoaded));
                Assert.True(PluginManager.UnloadPlugins(true));
                Assert.All(PluginManager.Plugins, p => Assert.False(p.IsLoaded));
            }
            finally
            {
                Directory.Delete(plugins, true);
            }
        }
    }
}
