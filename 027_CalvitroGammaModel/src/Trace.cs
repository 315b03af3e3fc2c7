/*
 * Holds one measured curve of a data set: a list of raw points, a parallel phase list, the
 * measurement settings, markers, limits and free metadata. Most setters go through SetValue or
 * their own equality check into OnChanged, which raises Changed and then notifies the owning data
 * set, and the constructor wires marker and limit list changes into the same path. Point indices
 * map linearly onto x values from Start to End. Displayed values come from the conversion delegate
 * of the measurement mode, and the peak searches compare those converted values. Clone builds an
 * empty instance through the overridable CreateClone, fills it through CopyTo, then copies the
 * markers and re-links their references through a map shared by the caller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Calvitro.Collections;

namespace Calvitro.Gamma
{
    /// <summary>
    /// One measured curve: the points (GammaPoints, equally spaced from Start to End), the
    /// measurement settings, markers and limits.
    /// </summary>
    public class Trace : IChange
    {
        /// <summary>
        /// The owning data set. It may be null, and GetDokument and OnChanged both check for that.
        /// </summary>
        private readonly Datensatz m_datensatz;
        private readonly List<double> m_gammaPoints = new List<double>();
        private readonly List<double> m_phasePoints = new List<double>();
        private readonly MarkerCollection m_markers;
        private readonly ListWithEvents<Limit> m_limits = new ListWithEvents<Limit>();
        private readonly MetaData m_metaData = new MetaData();
        /// <summary>
        /// Exposed without a setter, so callers change its Value and IsUsed in place, and this
        /// class does not observe those changes.
        /// </summary>
        private readonly DoubleRef m_cutOff = new DoubleRef();
        private IMeasurementMode m_measurementMode;
        private string m_name;
        private bool m_isVorlage;
        private string m_gerät;
        private string m_softwareVersion;
        private string m_serialNumber;
        private string m_bemerkung;
        private string m_operator;
        private string m_cableType;
        private string m_ausgelesenVon;
        private DateTime m_zeit;
        private double m_start;
        private double m_end;
        private double m_startFrequency;
        private double m_stopFrequency;
        private double m_scaleTop;
        private double m_scaleBottom;
        private double m_minimumStepSize;
        private double m_relativePropagationVelocy;
        private double m_cableLoss;
        private double m_outputPower;
        private bool m_cal;
        private bool m_cwMode;
        private bool m_biasTee;
        private bool m_unitMetric;
        private double? m_impedance;
        private double? m_biasTeeVoltage;
        private double? m_biasTeeCurrent;
        private Color m_color;
        private DTFWindowingModes m_dtfWindowingMode;

        public event ChangedEventHandler Changed;

        public event NameChangedEventHandler NameChanged;

        public event ChangedEventHandler TraceIsVorlageChanged;

        public event ChangedEventHandler TraceMeasurementModeChanged;

        /// <summary>
        /// Both collections report every list change through AfterChanged into OnChanged, so adding
        /// or removing a marker or limit notifies listeners like a property change does.
        /// SignalStandard starts as a new instance with an empty name.
        /// </summary>
        public Trace(Datensatz datensatz)
        {
            m_datensatz = datensatz;
            m_markers = new MarkerCollection(this);
            m_markers.AfterChanged += (sender, items, action) => OnChanged();
            m_limits.AfterChanged += (sender, items, action) => OnChanged();
            SignalStandard = new SignalStandard();
        }

        #region Daten

        public string Name
        {
            get { return m_name; }
            set
            {
                // An unchanged name returns early, so assigning the same value raises no events at
                // all.
                if (m_name == value)
                {
                    return;
                }
                string alt = m_name;
                m_name = value;
                // NameChanged receives the new name first and the old one second, and it is raised
                // before the general Changed event.
                NameChanged?.Invoke(this, value, alt);
                OnChanged();
            }
        }

        /// <summary>
        /// The name followed by the name of the measurement mode.
        /// </summary>
        public string NameExt
        {
            // With no measurement mode the result is the bare name. With a trace named "T1" and a
            // mode named "M", the result is "T1 M".
            get { return m_measurementMode == null ? m_name : m_name + " " + m_measurementMode.Name; }
        }

        public IMeasurementMode MeasurementMode
        {
            get { return m_measurementMode; }
            set
            {
                // The comparison is by reference, because an interface cannot overload ==. Two
                // distinct mode objects for the same mode therefore count as a change.
                if (m_measurementMode == value)
                {
                    return;
                }
                m_measurementMode = value;
                TraceMeasurementModeChanged?.Invoke(this);
                OnChanged();
            }
        }

        public string MeasurementModeName
        {
            get { return m_measurementMode == null ? string.Empty : m_measurementMode.Name; }
        }

        public bool IsVorlage
        {
            get { return m_isVorlage; }
            set
            {
                if (m_isVorlage == value)
                {
                    return;
                }
                m_isVorlage = value;
                // Listeners get the specific TraceIsVorlageChanged first, then Changed.
                TraceIsVorlageChanged?.Invoke(this);
                OnChanged();
            }
        }

        /// <summary>
        /// A plain auto-property, so setting it raises no event, although CopyTo still carries it
        /// over.
        /// </summary>
        public int Index { get; set; }

        public string Gerät
        {
            get { return m_gerät; }
            set { SetValue(ref m_gerät, value); }
        }

        public string SoftwareVersion
        {
            get { return m_softwareVersion; }
            set { SetValue(ref m_softwareVersion, value); }
        }

        public string SerialNumber
        {
            get { return m_serialNumber; }
            set { SetValue(ref m_serialNumber, value); }
        }

        public string Bemerkung
        {
            get { return m_bemerkung; }
            set { SetValue(ref m_bemerkung, value); }
        }

        public string Operator
        {
            get { return m_operator; }
            set { SetValue(ref m_operator, value); }
        }

        public string CableType
        {
            get { return m_cableType; }
            set { SetValue(ref m_cableType, value); }
        }

        /// <summary>
        /// The login name of the user who read the trace from the instrument.
        /// </summary>
        public string AusgelesenVon
        {
            get { return m_ausgelesenVon; }
            set { SetValue(ref m_ausgelesenVon, value); }
        }

        public DateTime Zeit
        {
            get { return m_zeit; }
            set { SetValue(ref m_zeit, value); }
        }

        /// <summary>
        /// The x value of the first point.
        /// </summary>
        public double Start
        {
            get { return m_start; }
            set { SetValue(ref m_start, value); }
        }

        /// <summary>
        /// The x value of the last point.
        /// </summary>
        public double End
        {
            get { return m_end; }
            set { SetValue(ref m_end, value); }
        }

        public double StartFrequency
        {
            get { return m_startFrequency; }
            set { SetValue(ref m_startFrequency, value); }
        }

        public double StopFrequency
        {
            get { return m_stopFrequency; }
            set { SetValue(ref m_stopFrequency, value); }
        }

        public double ScaleTop
        {
            get { return m_scaleTop; }
            set { SetValue(ref m_scaleTop, value); }
        }

        public double ScaleBottom
        {
            get { return m_scaleBottom; }
            set { SetValue(ref m_scaleBottom, value); }
        }

        public double MinimumStepSize
        {
            get { return m_minimumStepSize; }
            set { SetValue(ref m_minimumStepSize, value); }
        }

        public double RelativePropagationVelocy
        {
            get { return m_relativePropagationVelocy; }
            set { SetValue(ref m_relativePropagationVelocy, value); }
        }

        public double CableLoss
        {
            get { return m_cableLoss; }
            set { SetValue(ref m_cableLoss, value); }
        }

        public double OutputPower
        {
            get { return m_outputPower; }
            set { SetValue(ref m_outputPower, value); }
        }

        public bool Cal
        {
            get { return m_cal; }
            set { SetValue(ref m_cal, value); }
        }

        public bool CWmode
        {
            get { return m_cwMode; }
            set { SetValue(ref m_cwMode, value); }
        }

        public bool BiasTee
        {
            get { return m_biasTee; }
            set { SetValue(ref m_biasTee, value); }
        }

        public bool UnitMetric
        {
            get { return m_unitMetric; }
            set { SetValue(ref m_unitMetric, value); }
        }

        /// <summary>
        /// SetValue compares nullable values by value, so null replacing null counts as unchanged
        /// and raises nothing.
        /// </summary>
        public double? Impedance
        {
            get { return m_impedance; }
            set { SetValue(ref m_impedance, value); }
        }

        public double? BiasTeeVoltage
        {
            get { return m_biasTeeVoltage; }
            set { SetValue(ref m_biasTeeVoltage, value); }
        }

        public double? BiasTeeCurrent
        {
            get { return m_biasTeeCurrent; }
            set { SetValue(ref m_biasTeeCurrent, value); }
        }

        public Color Color
        {
            get { return m_color; }
            set { SetValue(ref m_color, value); }
        }

        public DTFWindowingModes DTFWindowingMode
        {
            get { return m_dtfWindowingMode; }
            set { SetValue(ref m_dtfWindowingMode, value); }
        }

        public DoubleRef CutOff
        {
            get { return m_cutOff; }
        }

        /// <summary>
        /// An auto-property with no change event. CopyTo hands the copy this same instance, so the
        /// two traces share one SignalStandard object.
        /// </summary>
        public SignalStandard SignalStandard { get; set; }

        /// <summary>
        /// The measured points (reflection coefficient or the raw value of the mode).
        /// </summary>
        public List<double> GammaPoints
        {
            // Returns the live list. Adding or removing points through it raises no Changed, while
            // AnzahlPoints, GetX, GetIndex and the peak searches all follow its current count.
            get { return m_gammaPoints; }
        }

        /// <summary>
        /// Kept separately from GammaPoints, and nothing in this class checks that both lists have
        /// the same length.
        /// </summary>
        public List<double> PhasePoints
        {
            get { return m_phasePoints; }
        }

        public int AnzahlPoints
        {
            get { return m_gammaPoints.Count; }
        }

        public MarkerCollection Markers
        {
            get { return m_markers; }
        }

        public ListWithEvents<Limit> Limits
        {
            get { return m_limits; }
        }

        public MetaData MetaData
        {
            get { return m_metaData; }
        }

        #endregion

        #region Navigation

        public Datensatz GetDatensatz()
        {
            return m_datensatz;
        }

        public Dokument GetDokument()
        {
            // Returns null when the trace has no data set.
            return m_datensatz == null ? null : m_datensatz.GetDokument();
        }

        #endregion

        #region Punkte

        /// <summary>
        /// Selects the measurement mode whose name is given; an unknown name leaves the mode unchanged.
        /// </summary>
        public void SetMeasurementMode(string name)
        {
            // Tries every enum value, builds a fresh MeasurementMode for it and takes the first
            // whose Name matches. Because the instance is new, the setter sees a different
            // reference and raises its events even if the same mode was already selected.
            foreach (MeasurementModes mode in Enum.GetValues(typeof(MeasurementModes)))
            {
                var measurementMode = new MeasurementMode(mode);
                if (measurementMode.Name == name)
                {
                    MeasurementMode = measurementMode;
                    return;
                }
            }
        }

        /// <summary>
        /// The x value of a point index (fractional indices lie between the points).
        /// </summary>
        public double GetX(double index)
        {
            int anzahl = m_gammaPoints.Count;
            // With fewer than two points there is no spacing to scale by, so every index maps to
            // Start.
            if (anzahl < 2)
            {
                return m_start;
            }
            // The index is not clamped, so values outside 0 to count-1 extrapolate. With Start 0,
            // End 100 and 11 points the step is 10, so index 2.5 gives 25 and index -1 gives -10.
            return m_start + index * (m_end - m_start) / (anzahl - 1);
        }

        /// <summary>
        /// The fractional point index of an x value, not limited to the points.
        /// </summary>
        public double GetIndex(double x)
        {
            int anzahl = m_gammaPoints.Count;
            // Returning 0 here avoids dividing by zero when there is no spacing or no span.
            if (anzahl < 2 || m_end == m_start)
            {
                return 0;
            }
            // This is the inverse of GetX: with Start 0, End 100 and 11 points, x 25 gives (25 -
            // 0) * 10 / 100 = 2.5.
            return (x - m_start) * (anzahl - 1) / (m_end - m_start);
        }

        /// <summary>
        /// The index of the point nearest to the x value.
        /// </summary>
        public int GetPointAt(double x)
        {
            int anzahl = m_gammaPoints.Count;
            if (anzahl == 0)
            {
                // With no points the result is 0, which does not refer to an existing point.
                return 0;
            }
            // Math.Round rounds midpoints to the even neighbour by default, so 2.5 gives 2 and 3.5
            // gives 4. The clamp then maps x outside the trace to the first or last point: with
            // Start 0, End 100 and 11 points, x -50 gives 0 and x 250 gives 10.
            int index = (int)Math.Round(GetIndex(x));
            return Math.Max(0, Math.Min(anzahl - 1, index));
        }

        /// <summary>
        /// The displayed value of a point: the point converted by the measurement mode.
        /// </summary>
        public double GetWert(int index)
        {
            // An index outside the list makes the List indexer throw ArgumentOutOfRangeException.
            double punkt = m_gammaPoints[index];
            if (m_measurementMode == null || m_measurementMode.Umrechnung == null)
            {
                return punkt;
            }
            // Passes reverse = false for the forward conversion into display units, and passes
            // this trace so the conversion can read its settings.
            return m_measurementMode.Umrechnung(punkt, false, this);
        }

        /// <summary>
        /// The n-th highest peak (or n-th lowest valley) of the whole trace; -1 when there is none.
        /// </summary>
        public int GetPeak(int n, bool peak)
        {
            // On an empty trace toIdx becomes -1, which is below fromIdx 0, so the overload
            // returns -1.
            return GetPeak(n, 0, m_gammaPoints.Count - 1, peak);
        }

        /// <summary>
        /// The n-th highest peak (or n-th lowest valley, n counted from 1) between two point indices;
        /// -1 when there is none. A point counts as a peak when it is higher than its left neighbour
        /// and not lower than its right neighbour; the ends of the range count with their one neighbour.
        /// </summary>
        public int GetPeak(int n, int fromIdx, int toIdx, bool peak)
        {
            // Swapping lets callers pass the range in either order. The clamping after it keeps
            // both ends inside the existing points.
            if (fromIdx > toIdx)
            {
                int tmp = fromIdx;
                fromIdx = toIdx;
                toIdx = tmp;
            }
            fromIdx = Math.Max(0, fromIdx);
            toIdx = Math.Min(m_gammaPoints.Count - 1, toIdx);
            if (n < 1 || toIdx < fromIdx)
            {
                return -1;
            }
            // Candidates are judged against the range ends, not the trace ends, so a point at
            // fromIdx or toIdx can qualify with only one neighbour.
            var kandidaten = new List<int>();
            for (int i = fromIdx; i <= toIdx; i++)
            {
                if (IstSpitze(i, fromIdx, toIdx, peak))
                {
                    kandidaten.Add(i);
                }
            }
            // Caching the converted values means each candidate's conversion runs once, not once
            // per comparison during the sort.
            var werte = new Dictionary<int, double>();
            foreach (int i in kandidaten)
            {
                werte[i] = GetWert(i);
            }
            // Peaks sort descending and valleys ascending. Ties go to the lower index, which keeps
            // the order fixed. With values 1, 3, 2, 3, 0 and peak = true, the candidates are
            // indices 1 and 3, both with value 3, so n = 1 gives 1 and n = 2 gives 3.
            kandidaten.Sort((a, b) =>
            {
                int vergleich = peak ? werte[b].CompareTo(werte[a]) : werte[a].CompareTo(werte[b]);
                return vergleich != 0 ? vergleich : a.CompareTo(b);
            });
            // An n larger than the number of candidates gives -1.
            return n <= kandidaten.Count ? kandidaten[n - 1] : -1;
        }

        /// <summary>
        /// The nearest peak (or valley) right or left of a position; -1 when there is none.
        /// </summary>
        public int GetNextPeak(int pos, bool right, bool peak)
        {
            // Peaks are judged against the ends of the whole trace. The search starts one step
            // past pos, so pos itself is never returned.
            int letzter = m_gammaPoints.Count - 1;
            if (right)
            {
                // Math.Max lets a pos before the first point start the search at index 0. On an
                // empty trace letzter is -1 and the loop does not run.
                for (int i = Math.Max(0, pos + 1); i <= letzter; i++)
                {
                    if (IstSpitze(i, 0, letzter, peak))
                    {
                        return i;
                    }
                }
            }
            else
            {
                // Math.Min lets a pos past the end start the search at the last point. On an empty
                // trace the start index is negative and the loop does not run.
                for (int i = Math.Min(letzter, pos - 1); i >= 0; i--)
                {
                    if (IstSpitze(i, 0, letzter, peak))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        private bool IstSpitze(int i, int fromIdx, int toIdx, bool peak)
        {
            double wert = GetWert(i);
            // Multiplying by -1 turns the valley test into the same comparison as the peak test.
            int vorzeichen = peak ? 1 : -1;
            // At a range end the neighbour on that side is neither checked nor read. The left test
            // is strict and the right test is not, so on a plateau only its first point qualifies:
            // for 1, 2, 2, 1 only index 1 is a peak.
            bool links = i == fromIdx || vorzeichen * (wert - GetWert(i - 1)) > 0;
            bool rechts = i == toIdx || vorzeichen * (wert - GetWert(i + 1)) >= 0;
            return links && rechts;
        }

        #endregion

        #region Kopieren

        /// <summary>
        /// Copies the trace with its points, markers and limits into a data set (the copy is not
        /// added there). Each copied marker is entered into markerMap (original to copy), and
        /// references between the markers of the trace point to the copies.
        /// </summary>
        public Trace Clone(Datensatz datensatz, Dictionary<Marker, Marker> markerMap)
        {
            // Markers are copied only after CopyTo, and references are re-linked only after all
            // markers are in markerMap, so a reference to a marker later in the list also finds
            // its copy.
            Trace trace = CreateClone(datensatz);
            CopyTo(trace);
            foreach (var marker in m_markers)
            {
                var kopie = marker.Clone(trace);
                markerMap[marker] = kopie;
                trace.Markers.Add(kopie);
            }
            // The whole map is walked, so when one map is passed for several traces, references
            // between markers of different traces resolve once both traces have been copied into
            // it.
            SetReferenceMarkersToClone(markerMap);
            return trace;
        }

        /// <summary>
        /// Points the reference of each copied marker to the copy of the marker it referred to.
        /// </summary>
        public static void SetReferenceMarkersToClone(Dictionary<Marker, Marker> markerMap)
        {
            foreach (var kopie in markerMap.Values)
            {
                Marker referenzKopie;
                // A copy whose reference is not a key in the map keeps the reference it has.
                if (kopie.ReferenceMarker != null && markerMap.TryGetValue(kopie.ReferenceMarker, out referenzKopie))
                {
                    kopie.ReferenceMarker = referenzKopie;
                }
            }
        }

        /// <summary>
        /// A new, empty trace of the same kind.
        /// </summary>
        protected virtual Trace CreateClone(Datensatz datensatz)
        {
            // Subclasses return their own type here, so that their CopyTo overrides run on an
            // instance of the matching type.
            return new Trace(datensatz);
        }

        /// <summary>
        /// Copies the data (not the markers) into another trace; subclasses add their own.
        /// </summary>
        protected virtual void CopyTo(Trace trace)
        {
            // A target that already has a MeasurementModeOTDR keeps it. Any other target takes
            // this trace's mode object itself, so both traces share it.
            if (!(trace.MeasurementMode is MeasurementModeOTDR))
            {
                trace.MeasurementMode = m_measurementMode;
            }
            // Each assignment goes through the target's setters, so the copy raises its own events
            // and notifies the data set passed to Clone as the values arrive.
            trace.Name = m_name;
            trace.Gerät = m_gerät;
            trace.SoftwareVersion = m_softwareVersion;
            trace.SerialNumber = m_serialNumber;
            trace.Zeit = m_zeit;
            trace.Start = m_start;
            trace.End = m_end;
            trace.StartFrequency = m_startFrequency;
            trace.StopFrequency = m_stopFrequency;
            trace.MinimumStepSize = m_minimumStepSize;
            trace.ScaleTop = m_scaleTop;
            trace.ScaleBottom = m_scaleBottom;
            trace.RelativePropagationVelocy = m_relativePropagationVelocy;
            trace.CableLoss = m_cableLoss;
            trace.Cal = m_cal;
            trace.CWmode = m_cwMode;
            trace.BiasTee = m_biasTee;
            trace.OutputPower = m_outputPower;
            trace.UnitMetric = m_unitMetric;
            // The copy owns its own DoubleRef, so the two values are copied across instead of
            // sharing the object.
            trace.CutOff.Value = m_cutOff.Value;
            trace.CutOff.IsUsed = m_cutOff.IsUsed;
            trace.Color = m_color;
            trace.Bemerkung = m_bemerkung;
            trace.Operator = m_operator;
            trace.DTFWindowingMode = m_dtfWindowingMode;
            trace.IsVorlage = m_isVorlage;
            trace.Impedance = m_impedance;
            trace.BiasTeeVoltage = m_biasTeeVoltage;
            trace.BiasTeeCurrent = m_biasTeeCurrent;
            trace.CableType = m_cableType;
            trace.AusgelesenVon = m_ausgelesenVon;
            trace.Index = Index;
            trace.SignalStandard = SignalStandard;
            // The points are appended to the copy's lists directly and raise no Changed of their
            // own.
            trace.GammaPoints.AddRange(m_gammaPoints);
            trace.PhasePoints.AddRange(m_phasePoints);
            foreach (var limit in m_limits)
            {
                // Each limit is cloned with the copy as its owner, and each Add raises the copy's
                // AfterChanged.
                trace.Limits.Add(limit.Clone(trace));
            }
            foreach (var eintrag in m_metaData)
            {
                // Set appends keys that are new, so the copy keeps the insertion order of the
                // metadata.
                trace.MetaData.Set(eintrag.Key, eintrag.Value);
            }
        }

        #endregion

        #region Ereignisse

        protected void SetValue<T>(ref T feld, T wert)
        {
            // The default comparer handles null strings and nullable values, so events are raised
            // only on a real change of value.
            if (EqualityComparer<T>.Default.Equals(feld, wert))
            {
                return;
            }
            feld = wert;
            OnChanged();
        }

        /// <summary>
        /// Raises Changed and tells the data set that its diagram has changed.
        /// </summary>
        private void OnChanged()
        {
            // Changed is raised before the data set is told. Without a data set only Changed is
            // raised.
            Changed?.Invoke(this);
            if (m_datensatz != null)
            {
                m_datensatz.OnGraphicChanged();
            }
        }

        #endregion
    }
}
