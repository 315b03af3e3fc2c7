/*
 * Marker label parameters for export, with MarkerDeltaImmerPositiv fixed to true.
 */
namespace Calvitro.Gamma.ExportBitmap
{
    class MarkerBeschriftungParameter : IMarkerBeschriftungParameter
    {
        public bool MarkerDeltaImmerPositiv => true;
    }
}
