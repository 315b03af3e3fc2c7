/*
 * Describes one named frequency range from F1 to F2, with point indices that stay 0 until set, a
 * KI result and a flag for ranges without a limit.
 */
using NeuronalesNetzwerk;

namespace Checker_Plugin
{
	public class MultiRTLFrequenzbereich
	{
		public int GammaStartPoint = 0;
		public int GammaEndePoint = 0;

		public double F1 = 0;
		public double F2 = 0;
		public string Bereichsname = "";

		public RtlKIEnum.RTLKiEnum KiErgebnis = new RtlKIEnum.RTLKiEnum();

		public bool KeinLimit = false;

		public MultiRTLFrequenzbereich(double f1, double f2, string bereich)
		{
			F1 = f1;
			F2 = f2;
			Bereichsname = bereich;
		}
	}
}
