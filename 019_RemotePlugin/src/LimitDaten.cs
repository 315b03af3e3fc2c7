/*
 * Holds the settings of six limits as parallel arrays indexed 0 to 5, plus the index of the active
 * limit, and can copy or clear them.
 */
using System;

namespace Remote_Plugin
{
	[Serializable]
	public class LimitDaten
	{
		public double[] LimitStart = new double[6];
		public double[] LimitStop = new double[6];
		public double[] LimitHöhe = new double[6];
		public bool[] LimitIsOn = new bool[6];
		public int AktivesLimit;

		/// <summary>
		/// Copies each element into ziel's own arrays, so ziel keeps its arrays instead of taking
		/// over quelle's.
		/// </summary>
		public void LimitDatenKopieren(LimitDaten quelle, LimitDaten ziel)
		{
			for (int i = 0; i < 6; i++)
			{
				ziel.LimitHöhe[i] = quelle.LimitHöhe[i];
				ziel.LimitIsOn[i] = quelle.LimitIsOn[i];
				ziel.LimitStart[i] = quelle.LimitStart[i];
				ziel.LimitStop[i] = quelle.LimitStop[i];
			}
			ziel.AktivesLimit = quelle.AktivesLimit;
		}

		/// <summary>
		/// AktivesLimit is left unchanged.
		/// </summary>
		public void Löschen()
		{
			for (int i = 0; i < 6; i++)
			{
				LimitIsOn[i] = false;
				LimitStart[i] = 0;
				LimitStop[i] = 0;
				LimitHöhe[i] = 0;
			}
		}
	}
}
