using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using Calvitro.Gamma;

namespace ZendazaControls
{
    /// <summary>
    /// Keeps position and size of a window, and any serialisable data of its owner, in a file in
    /// the application's local path.
    /// </summary>
    public static class FensterGrößeSpeichern
    {
        /// <summary>
        /// Reads the file and applies the stored bounds to the window. Without a readable file the
        /// window keeps its position and gets the given size.
        /// </summary>
        public static SettingsContainer Laden(IApplication application, string dateiName, int höhe, int breite, Window fenster)
        {
            SettingsContainer container = SettingsContainer.Lesen(Path.Combine(application.LocalPath(), dateiName));
            if (container == null)
            {
                container = new SettingsContainer()
                {
                    Left = fenster.Left,
                    Top = fenster.Top,
                    Breite = breite,
                    Höhe = höhe,
                };
            }
            fenster.Left = container.Left;
            fenster.Top = container.Top;
            fenster.Width = container.Breite;
            fenster.Height = container.Höhe;
            return container;
        }

        public static void Speichern(Window fenster, IApplication application, string dateiName)
        {
            Speichern(fenster, null, application, dateiName);
        }

        public static void Speichern(Window fenster, object sonstigeDaten, IApplication application, string dateiName)
        {
            Rect grenzen = fenster.WindowState == WindowState.Normal
                ? new Rect(fenster.Left, fenster.Top, fenster.ActualWidth, fenster.ActualHeight)
                : fenster.RestoreBounds;
            SettingsContainer container = new SettingsContainer()
            {
                Left = grenzen.Left,
                Top = grenzen.Top,
                Breite = grenzen.Width,
                Höhe = grenzen.Height,
                SonstigeDaten = sonstigeDaten,
            };
            container.Schreiben(Path.Combine(application.LocalPath(), dateiName));
        }

        [Serializable]
        public class SettingsContainer
        {
            public double Left;
            public double Top;
            public double Breite;
            public double Höhe;

            /// <summary>
            /// Whatever the window's owner stores besides the bounds; its type must be serialisable.
            /// </summary>
            public object SonstigeDaten;

            internal void Schreiben(string pfad)
            {
                using (Stream stream = new FileStream(pfad, FileMode.Create, FileAccess.Write))
                {
                    new BinaryFormatter().Serialize(stream, this);
                }
            }

            /// <summary>
            /// Null when the file is missing or cannot be read.
            /// </summary>
            internal static SettingsContainer Lesen(string pfad)
            {
                if (!File.Exists(pfad))
                {
                    return null;
                }
                try
                {
                    using (Stream stream = new FileStream(pfad, FileMode.Open, FileAccess.Read))
                    {
                        BinaryFormatter formatter = new BinaryFormatter() { Binder = new GeladeneAssembliesBinder() };
                        return formatter.Deserialize(stream) as SettingsContainer;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The types of the stored data live in plug-ins loaded from their own folder, which the
        /// formatter's own lookup does not search; they are taken from the loaded assemblies.
        /// </summary>
        private class GeladeneAssembliesBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.FullName == assemblyName)
                    {
                        Type typ = assembly.GetType(typeName);
                        if (typ != null)
                        {
                            return typ;
                        }
                    }
                }
                return Type.GetType(typeName + ", " + assemblyName);
            }
        }
    }
}
