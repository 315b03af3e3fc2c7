/*
 * Holds the current read as an array and a hold list.
 */
using System.Collections.Generic;

namespace Remote_Plugin
{
	public class Messkurven
	{
		public List<double> NormalKurveHold = new List<double>();
		public float[] KurveAktiv = new float[1];       
	}
}
