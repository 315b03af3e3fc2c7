/*
 * Clears the drawn curve when a document closes. If the panel shows one of the document's
 * Datensätze, it clears at once and stops. Otherwise it counts the controller's documents and
 * clears only when exactly one is left.
 */
namespace Calvitro.Gamma
{
    internal static class DokumentAusZeichenPanelLöschen
    {
        public static void Do(Dokument dokument, MeinZeichenPanel zeichenPanel)
        {
            var dz = zeichenPanel.DatensatzZeichnen;
            var dokumentgefunden = false;
            foreach(var ds in dokument.Datensätze)
            {
                if(dz == ds)
                {
                    zeichenPanel.KurveLöschen();
                    dokumentgefunden = true;
                    return;
                }
            }
            var anzahl = 0;
            // The count is taken by enumerating, because Dokumente is used only as a sequence
            // here.
            foreach(var doc in Controller.Instance.Dokumente)
            {
                anzahl++;
            }
            if(!dokumentgefunden && anzahl == 1)
            {
                zeichenPanel.KurveLöschen();
            }
        }
    }
}
