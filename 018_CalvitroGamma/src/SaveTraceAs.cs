using System.Collections.Generic;

namespace Calvitro.Gamma
{
	static class SaveTraceAs
	{
		/// <summary>
		/// Saves one trace on its own by wrapping a clone in a new document with one data set named
		/// after the trace.
		/// </summary>
		public static void Do(Trace trace)
		{
			// Dokument mit Datensatz zum speichern vorbereiten. 
			// Idee: Der neuen Kurve einen Datensatz und ein Dokument bauen, indem die entstehende Kurve gespeichert wird.
			var newDokument = new Dokument();
			var newDatensatz = new Datensatz(newDokument);
			newDatensatz.Name = trace.Name;
			newDokument.Datensätze.Add(newDatensatz);

			// Datenstrukturen für TracesClonen der benötigten Funktionen erstellen.
			var markerCloneDict = new Dictionary<Marker, Marker>();
					
			// Kopiere Trace.
			var clonedTrace = trace.Clone(newDatensatz, markerCloneDict);
					
			// Referenzmarker auf die kopierten Marker umsetzen.
			Trace.SetReferenceMarkersToClone(markerCloneDict);

			// Kopierte Kurve dem Datensatz anhängen.
			newDatensatz.Traces.Add(clonedTrace);

			// Dokument abspeichern.
			Controller.Instance.SaveDokument(newDokument);
		}
	}
}
