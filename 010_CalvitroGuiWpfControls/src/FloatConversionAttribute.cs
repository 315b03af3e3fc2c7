/*
 * Attribute describing how a float is displayed and entered: a format string, a conversion factor,
 * a unit name and a flag exposed as NullLeer. Every constructor chains to the four-argument one,
 * which rejects a zero factor. Omitted parts default to a null format, factor 1, an empty unit and
 * false. Through IUnitNameAttribute, it returns its fixed unit name whatever context and value are
 * passed.
 */
using System;
using System.ComponentModel;

namespace Calvitro.Gui.Wpf.Controls
{

    public class FloatConversionAttribute : System.Attribute, IUnitNameAttribute
    {
        private string m_formatString;
        private float m_faktorGet;
        private string m_unitName;
        private bool m_isNullEmpty;

        public string FormatString
        {
            get { return m_formatString; }
        }

        /// <summary>
        /// Wert, um den SetWert = InputWert/FaktorGet gerechnet wird
        /// </summary>
        public float FaktorGet
        {
            get { return m_faktorGet; }
        }
        /// <summary>
        /// Wert, um den der SetWert = InputWert*FaktorSet gerechnet wird
        /// </summary>
        public float FaktorSet
        {
            // Reciprocal of the stored factor; for 3.6 it is about 0.2778. The constructor's zero
            // check keeps this finite.
            get { return 1.0f / m_faktorGet; }
        }
        public bool NullLeer
        {
            get { return m_isNullEmpty; }
        }

        /// <summary>
        /// Initialisert für geänderte Anzeige/Eingabe der Einheit auf dem Bildschirm
        /// Bsp: Faktor=3.6f für Eingabe einer Zahl in m/s, Anzeige in km/h
        /// </summary>
        public FloatConversionAttribute(string formatString, float faktorGet, string unitName, bool isNullEmpty)
        {
            // Exact comparison; -0.0f equals 0.0f, so it is rejected too.
            if (faktorGet == 0.0f) 
                throw new System.ArgumentException("0.0 ist ein ungültiger Faktor für Umrechnungen");
            m_faktorGet = faktorGet;
            m_formatString = formatString;
            m_unitName = unitName;
            m_isNullEmpty = isNullEmpty;
        }
        public FloatConversionAttribute(string formatString, float faktorGet, string unitName) : this(formatString, faktorGet, unitName, false)
        {
        }
        public FloatConversionAttribute(string formatString, float faktorGet) : this(formatString, faktorGet, "", false)
        {
        }
        public FloatConversionAttribute(string formatString, string unitName) : this(formatString, 1.0f, unitName, false)
        {
        }
        public FloatConversionAttribute(string formatString) : this(formatString, 1.0f, "", false)
        {
        }
        /// <summary>
        /// Factor-only constructors leave the format string null.
        /// </summary>
        public FloatConversionAttribute(float faktorGet) : this(null, faktorGet, "", false)
        {
        }
        public FloatConversionAttribute(float faktorGet, string unitName) : this(null, faktorGet, unitName, false)
        {
        }

        public FloatConversionAttribute(string formatString, float faktorGet, bool isNullEmpty) : this(formatString, faktorGet, "", isNullEmpty)
        {
        }
        public FloatConversionAttribute(string formatString, string unitName, bool isNullEmpty) : this(formatString, 1.0f, unitName, isNullEmpty)
        {
        }
        public FloatConversionAttribute(string formatString, bool isNullEmpty) : this(formatString, 1.0f, "", isNullEmpty)
        {
        }
        public FloatConversionAttribute(float faktorGet, bool isNullEmpty) : this(null, faktorGet, "", isNullEmpty)
        {
        }
        public FloatConversionAttribute(float faktorGet, string unitName, bool isNullEmpty) : this(null, faktorGet, unitName, isNullEmpty)
        {
        }

        /// <summary>
        /// Ignores both arguments and always returns the unit name given at construction.
        /// </summary>
        public string UnitName(ITypeDescriptorContext context, object value) { return m_unitName; }
    }

    /// <summary>
    /// Lets a unit name depend on the descriptor context and the value.
    /// </summary>
    public interface IUnitNameAttribute
    {
        string UnitName(ITypeDescriptorContext context, object value);
    }
}
