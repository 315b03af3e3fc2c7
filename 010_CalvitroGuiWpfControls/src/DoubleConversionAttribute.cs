/*
 * Attribute that carries display settings for a double value: a format string, a multiplication
 * factor and its reciprocal, a unit name and a flag exposed as NullLeer. Every constructor
 * overload funnels into the four-argument one, which rejects a zero factor, so FaktorSet never
 * divides by zero. UnitName returns the stored unit and ignores both of its arguments, which lets
 * it satisfy IUnitNameAttribute.
 */
using System;

namespace Calvitro.Gui.Wpf.Controls
{
    public class DoubleConversionAttribute : Attribute, IUnitNameAttribute
    {
        private string m_formatString;
        private double m_faktorGet;
        private string m_unitName;
        private bool m_isNullEmpty;

        public string FormatString
        {
            get { return m_formatString; }
        }

        public double FaktorGet
        {
            get { return m_faktorGet; }
        }

        public double FaktorSet
        {
            // Returns the reciprocal of FaktorGet: for FaktorGet 1000 this is 0.001, and for 0.5
            // it is 2.
            get { return 1d / m_faktorGet; }
        }

        public bool NullLeer
        {
            get { return m_isNullEmpty; }
        }

        public DoubleConversionAttribute(string formatString, double faktorGet, string unitName, bool isNullEmpty)
        {
            // Only an exact zero is rejected. -0.0 compares equal to 0.0 and is rejected too,
            // while NaN passes because NaN == 0.0 is false.
            if (faktorGet == 0.0)
            {
                throw new ArgumentException("0.0 ist ein ungültiger Faktor für Umrechnungen");
            }
            m_faktorGet = faktorGet;
            m_formatString = formatString;
            m_unitName = unitName;
            m_isNullEmpty = isNullEmpty;
        }

        public DoubleConversionAttribute(string formatString, double faktorGet, string unitName)
            : this(formatString, faktorGet, unitName, false)
        {}

        public DoubleConversionAttribute(string formatString,  double faktorGet)
            : this(formatString, faktorGet, "", false)
        { }

        public DoubleConversionAttribute(string formatString, string unitName)
            : this(formatString, 1.0, unitName, false)
        { }

        public DoubleConversionAttribute(string formatString)
            : this(formatString, 1.0, "", false)
        { }

        /// <summary>
        /// Overloads without a format string store null. Overloads without a unit store an empty
        /// string rather than null. isNullEmpty is false unless it is passed.
        /// </summary>
        public DoubleConversionAttribute(double faktorGet)
            : this(null, faktorGet, "", false)
        { }

        public DoubleConversionAttribute(double faktorGet, string unitName)
            : this(null, faktorGet, unitName, false)
        { }

        public DoubleConversionAttribute(string formatString, double faktorGet, bool isNullEmpty)
            : this(formatString, faktorGet, "", isNullEmpty)
        {}

        public DoubleConversionAttribute(string formatString, string unitName, bool isNullEmpty)
            : this(formatString, 1.0, unitName, isNullEmpty)
        { }

        public DoubleConversionAttribute(string formatString, bool isNullEmpty)
            : this(formatString, 1.0, "", isNullEmpty)
        { }

        public DoubleConversionAttribute(double faktorGet, bool isNullEmpty)
            : this(null, faktorGet, "", isNullEmpty)
        { }

        public DoubleConversionAttribute(double faktorGet, string unitName, bool isNullEmpty)
            : this(null, faktorGet, unitName, isNullEmpty)
        { }

        public string UnitName(System.ComponentModel.ITypeDescriptorContext context, object value)
        {
            return m_unitName;
        }
    }
}
