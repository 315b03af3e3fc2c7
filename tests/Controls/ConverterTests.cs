/*
 * Drives the property converters through a TypeDescriptorContext built over one property of
 * Messwert, so each converter takes its format string, scale factor and blank-for-zero setting
 * from the attribute on that property. The tests check both directions: a value shown as scaled
 * text, and text read back through the reciprocal scale. Further tests cover enum display names, a
 * nullable bool with a blank entry, and a read-only wrapper that must swallow every write to a
 * databinder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Calvitro.Gui.Wpf;
using Calvitro.Gui.Wpf.Controls;
using Calvitro.Gui.Wpf.Controls.Converters;
using Xunit;

namespace Calvitro.Tests.Controls
{
    // The Databinder that joins these converters with the parser's fallback for number fields
    // cannot run under Mono: its property binder builds editor adapters whose signatures name
    // WPF types. These tests run the converters and helpers it uses.
    public class ConverterTests
    {
        public enum Modus
        {
            [EnumValueDisplayName("Reflexion")]
            S11,
            S21
        }

        public class Messwert
        {
            /// <summary>
            /// Shown as value × 1000 with two decimals: 0.25 becomes "250.00". Text read back is
            /// divided by 1000: "12.5" becomes 0.0125.
            /// </summary>
            [DoubleConversion("0.00", 1000.0, "mV")]
            public double Spannung { get; set; }

            /// <summary>
            /// The true flag makes zero show as empty text, and empty text read back gives 0.
            /// </summary>
            [DoubleConversion("0.0", true)]
            public double Offset { get; set; }

            /// <summary>
            /// Scale 100: 0.125f is shown as "12.5", and "40" reads back as 0.4f.
            /// </summary>
            [FloatConversion("0.0", 100f)]
            public float Anteil { get; set; }
        }

        /// <summary>
        /// A new Messwert on each call; the converter finds the attribute through the property
        /// descriptor looked up by name.
        /// </summary>
        private static ITypeDescriptorContext Context(string property)
        {
            var messwert = new Messwert();
            return new TypeDescriptorContext(messwert, TypeDescriptor.GetProperties(messwert)[property]);
        }

        [Fact]
        public void DoubleIsShownScaledAndReadBackWithTheReciprocal()
        {
            var converter = new DoubleConversionConverter();
            var context = Context(nameof(Messwert.Spannung));

            Assert.Equal("250.00", converter.ConvertTo(context, CultureInfo.InvariantCulture, 0.25, typeof(string)));
            // The blanks around the text are expected to be ignored when reading.
            Assert.Equal(0.0125, (double)converter.ConvertFrom(context, CultureInfo.InvariantCulture, " 12.5 "), 12);
        }

        [Fact]
        public void ZeroIsBlankWhenTheAttributeSaysSo()
        {
            var converter = new DoubleConversionConverter();
            var context = Context(nameof(Messwert.Offset));

            Assert.Equal("", converter.ConvertTo(context, CultureInfo.InvariantCulture, 0.0, typeof(string)));
            Assert.Equal(0.0, converter.ConvertFrom(context, CultureInfo.InvariantCulture, ""));
            Assert.Equal("1.5", converter.ConvertTo(context, CultureInfo.InvariantCulture, 1.5, typeof(string)));
        }

        [Fact]
        public void FloatIsScaledLikeDouble()
        {
            var converter = new FloatConversionConverter();
            var context = Context(nameof(Messwert.Anteil));

            Assert.Equal("12.5", converter.ConvertTo(context, CultureInfo.InvariantCulture, 0.125f, typeof(string)));
            Assert.Equal(0.4f, (float)converter.ConvertFrom(context, CultureInfo.InvariantCulture, "40"), 6);
        }

        [Fact]
        public void TextThatIsNoNumberIsRejected()
        {
            var converter = new DoubleConversionConverter();

            // Only plain numbers are read; an expression or words must throw, of any exception
            // type.
            Assert.ThrowsAny<Exception>(() => converter.ConvertFrom(Context(nameof(Messwert.Spannung)), CultureInfo.InvariantCulture, "2*3"));
            Assert.ThrowsAny<Exception>(() => converter.ConvertFrom(Context(nameof(Messwert.Spannung)), CultureInfo.InvariantCulture, "zwei Volt"));
        }

        [Fact]
        public void EnumValuesUseTheirDisplayNames()
        {
            // Wraps a standard EnumConverter: a member with the attribute converts to and from its
            // display name, and one without it, S21, falls back to its member name.
            var converter = new EnumValueDisplayNameTypeConverter(new EnumConverter(typeof(Modus)));

            Assert.Equal("Reflexion", converter.ConvertTo(null, CultureInfo.InvariantCulture, Modus.S11, typeof(string)));
            Assert.Equal("S21", converter.ConvertTo(null, CultureInfo.InvariantCulture, Modus.S21, typeof(string)));
            Assert.Equal(Modus.S11, converter.ConvertFrom(null, CultureInfo.InvariantCulture, "Reflexion"));
            Assert.Equal(Modus.S21, converter.ConvertFrom(null, CultureInfo.InvariantCulture, "S21"));
        }

        [Fact]
        public void NullableBoolReadsBlankAsNull()
        {
            var holder = new NullableHolder();
            var context = new TypeDescriptorContext(holder, TypeDescriptor.GetProperties(holder)[nameof(NullableHolder.Aktiv)]);
            var converter = new BoolTypeConverter();

            // Because the property is bool?, a blank entry reads as null. The standard values
            // offered are null, true and false, in that order.
            Assert.Null(converter.ConvertFrom(context, CultureInfo.InvariantCulture, " "));
            Assert.Equal(true, converter.ConvertFrom(context, CultureInfo.InvariantCulture, "True"));
            Assert.Equal(new object[] { null, true, false }, converter.GetStandardValues(context).Cast<object>());
        }

        public class NullableHolder
        {
            public bool? Aktiv { get; set; }
        }

        /// <summary>
        /// Minimal binder whose setters all write Wert, which starts as "alt", so any write passing
        /// through a wrapper would show up in GetValue.
        /// </summary>
        private class WertBinder : IDatabinder
        {
            public object Wert = "alt";

            public event Action<RefreshProperties> ValueUpdated { add { } remove { } }
            public IEnumerable<IDatabindingEditor> Editors => null;
            public bool IsReadOnly => false;
            public bool StandardValuesExclusive => false;
            public bool StandardValuesSupported => false;
            public IServiceRegistry ServiceRegistry => null;
            public void SetFromString(string text) { Wert = text; }
            public string ConvertToString(object value) => value as string;
            public string GetEmptyValueText() => "";
            public IEnumerable GetStandardValues() => null;
            public object GetValue() => Wert;
            public void SetValue(object value) { Wert = value; }
            public Type GetValueType() => typeof(string);
            public void Refresh() { }
            public void SetDefaultValue() { Wert = null; }
            public void Dispose() { }
        }

        [Fact]
        public void ReadOnlyBinderDoesNotWrite()
        {
            var inner = new WertBinder();
            // All three setters are called on the wrapper, and the inner value must still be
            // "alt".
            IDatabinder binder = inner.WithReadOnly();

            binder.SetValue("neu");
            binder.SetFromString("neu");
            binder.SetDefaultValue();

            Assert.True(binder.IsReadOnly);
            Assert.Equal("alt", binder.GetValue());
        }
    }
}
