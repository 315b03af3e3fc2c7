using System;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Marks a property whose values are shown translated, with the translator's context and
    /// country code.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Enum)]
    public class TranslateableAttribute : Attribute
    {
        public TranslateableAttribute(bool translateable = true, string context = "", string countryCode = "de")
        {
            Translateable = translateable;
            Context = context;
            CountryCode = countryCode;
        }

        public bool Translateable { get; }

        public string Context { get; }

        public string CountryCode { get; }
    }
}
