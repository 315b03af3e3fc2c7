/*
 * Parses numbers from a text line of the form "name=value ..." using invariant culture.
 * Extrahieren returns the first space-separated token after the first '=', and
 * LimitParameterExtrahieren returns two such tokens with the second negated.
 */
using System.Globalization;

namespace Remote_Plugin;

internal static class S331EParameterExtrahieren
	{
		public static double Extrahieren(string zeile)
		{
			CultureInfo entwicklungskultur =CultureInfo.InvariantCulture;
			return double.Parse(zeile.Split('=')[1].Split(' ')[0], entwicklungskultur);
		}
		public static double[] LimitParameterExtrahieren(string zeile)
		{
			CultureInfo entwicklungskultur = CultureInfo.InvariantCulture;
			var para = new double[2];
			string[] data  = zeile.Split('=')[1].Split(' ');
		 
			// Only the parsing is guarded: a bad or missing second token yields {0, 0}. For
			// example, "a=1.5 20" gives {1.5, -20}.
			try
			{
				para[0] = double.Parse(data[0], entwicklungskultur);
				para[1] = 0 - double.Parse(data[1], entwicklungskultur);
			}
			catch
			{
				para[0] = 0;
				para[1] = 0;
			}

			return para;

		}

	}
