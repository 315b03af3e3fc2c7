/*
 * Holds one line segment from (X1, Y1) to (X2, Y2) in unscaled drawing units.
 */
namespace Remote_Plugin
{
	class Strich
	{
		public float X1;
		public float Y1;
		public float X2;
		public float Y2;

		public Strich(float x1, float y1, float x2, float y2)
		{
			X1 = x1;
			X2 = x2;
			Y1 = y1;
			Y2 = y2;
		}
	}
}
