/*
 * Holds a position/value pair and helpers that parse text with one fixed culture, so number
 * formats do not depend on the machine's regional settings.
 */
using versionInt = System.Int64;
using StatusTypen = System.Int64;
using System;
using System.Windows.Forms;
using System.Globalization;

namespace Calvitro.Gamma.ImportVNA
{
	public class PositionValue
	{
		public double Position;
		public double Value;

		public PositionValue(double position, double value)
		{
			this.Position = position;
			this.Value = value;
		}
	}




    internal static class HilfsMethoden
    {
        static CultureInfo m_cultureCalvitro = CultureInfo.CreateSpecificCulture("en-en");

        public static double GetDouble(string wert)
        {
            return double.Parse(wert, m_cultureCalvitro);
        }

        public static int GetInt(string wert)
        {
            // Parsing goes through double and the cast truncates toward zero, so "3.9" gives 3 and
            // "-3.9" gives -3.
            return (int)GetDouble(wert);
        }

        public static bool GetBool(string wert)
        {
            // Any nonzero number, such as "0.5", counts as true.
            return GetDouble(wert) != 0;
        }
    }
}
