/*
 * Runs a trained multilayer perceptron on measured traces and handles its training, saving and
 * loading. NeuroNetzLaden(string) copies the threshold, peak width, max-hold and top/bottom
 * settings into fields that the evaluation methods read. For distance traces, events are cut out
 * with DTFMessungZerlegen, each is resized to the network's input width by AuflösungÄndern,
 * normalised and propagated. The largest output index j becomes 2^j, which the translator classes
 * map to a result. Frequency and transmission traces go through Musteraufbereitung as one pattern,
 * and each path returns a fallback with a message when reading the input width fails.
 */
using Calvitro.Gamma;
using ZendazaControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Controls;
using CheckerKonfigurator;
using System.Media;



namespace NeuronalesNetzwerk
{
    [Serializable()]
    public class KI
    {
        /// <summary>
        /// This is the dB threshold for cutting events. It is set by NeuroNetzLaden(string) or the
        /// property, and lowered only temporarily during the search in
        /// KompletteDistanceMessungenBewerten.
        /// </summary>
        private double m_dtfBewertungsuntergrenze = 0;

        private double m_ausgabe = 0;

        private double m_kurzschlussMitte = 0;
        private double m_dtfAbsoluteEndposition = 0;
        private double m_antAvvEventposition = 0;
        private double m_initMax = 0;
        private double m_initMin = 0;
        /// <summary>
        /// Holds the error sums of the last Lernen run and starts as a one-element array.
        /// </summary>
        private double[] m_fehlerSummme = new double[1];

        private MultiEbenenPerceptron m_perceptron = new MultiEbenenPerceptron();
        private bool m_kurveTopBottom = false;
        private bool m_kurvenMaxhold = false;
        /// <summary>
        /// Multiplier for the minimum event width, assigned only when a network file is loaded.
        /// </summary>
        private double m_peakBreitenMultiplikator = 0;
        public double PeakBreitenMultiplikator { get { return m_peakBreitenMultiplikator; } }

        #region Eigenschafts_ZugriffsMethoden

        public bool KurvenMaxhold
        {
            get { return m_kurvenMaxhold; }
            set { m_kurvenMaxhold = value; }
        }
        public bool KurveTopBottom
        {
            get { return m_kurveTopBottom; }
            set { m_kurveTopBottom = value; }
        }
        public MultiEbenenPerceptron Perceptron
        {
            get { return m_perceptron; }
            set { m_perceptron = value; }
        }
        public double[] FehlerSummme
        {
            get { return m_fehlerSummme; }
        }
        public double InitialisierungMin
        {
            get { return m_initMin; }
            set { m_initMin = value; }
        }
        public double InitialisierungMax
        {
            get { return m_initMax; }
            set { m_initMax = value; }
        }
        public double AntAvvEventposition
        {
            get { return m_antAvvEventposition; }
            set { m_antAvvEventposition = value; }
        }
        public double DtfAbsoluteEndposition
        {
            get { return m_dtfAbsoluteEndposition; }
            set { m_dtfAbsoluteEndposition = value; }
        }
        public double KurzschlussMitte
        {
            get { return m_kurzschlussMitte; }
            set { m_kurzschlussMitte = value; }
        }
        public double Ausgabe { get { return m_ausgabe; } }
        public double DtfBewertungsuntergrenze
        {
            get { return m_dtfBewertungsuntergrenze; }
            set { m_dtfBewertungsuntergrenze = value; }
        }
        #endregion Eigenschafts_ZugriffsMethoden

        public DtfKiEnum KompletteDistanceMessungenBewerten(Trace trace, Kundendaten kundendaten)
        {
            // The trace's scale is set to 0..-60 for the analysis, and the caller's values are put
            // back before each return.
            double maxYPoint = trace.ScaleTop;
            double minYPoint = trace.ScaleBottom;
            trace.ScaleTop = 0;
            trace.ScaleBottom = -60;

            bool tonTopBottom = m_kurveTopBottom;
            bool kurvenMaxHold = m_kurvenMaxhold;

            List<Ereignisse> ereignisse = new List<Ereignisse>();
            bool weitersuchen = true;
            double untergrenzeRemember = m_dtfBewertungsuntergrenze;
            DtfKiEnum loserSteckerFaktor = DtfKiEnum.AVV;
            //Scheife um immer ein Ereiget

            while (weitersuchen)
            {
                ereignisse = DTFMessungZerlegen.Zerlegen(trace, m_dtfBewertungsuntergrenze, m_peakBreitenMultiplikator);
                if (ereignisse.Count < 2) m_dtfBewertungsuntergrenze -= 1;

                if (ereignisse.Count > 1) weitersuchen = false;

                if (trace.ScaleBottom > m_dtfBewertungsuntergrenze) weitersuchen = false;
            }
            m_dtfBewertungsuntergrenze = untergrenzeRemember;

            if (ereignisse.Count < 2)
            {
                trace.ScaleTop = maxYPoint;
                trace.ScaleBottom = minYPoint;
            }
            // With exactly one event the result is NichtsGefunden, and with none it is Peak.
            if (ereignisse.Count == 1) return DtfKiEnum.NichtsGefunden;
            if (ereignisse.Count == 0) return DtfKiEnum.Peak;


            double maximum = 0;

            int eingangLength = 0;
            try
            {
                eingangLength = Perceptron.Eingang.Length;
            }
            catch
            {
                MyMessageBox messageBox = new MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Keine KI Daten geladen"));
                messageBox.ShowDialog();

                trace.ScaleTop = maxYPoint;
                trace.ScaleBottom = minYPoint;
                return DtfKiEnum.NichtsGefunden;
            }

            m_antAvvEventposition = 0;
            // The last event's position is kept as the absolute end position.
            m_dtfAbsoluteEndposition = ereignisse[ereignisse.Count - 1].PositionInMeter;


            string error = Calvitro.GlobalTranslatorService.Translate("Musterfehler");

            for (int i = 0; i < ereignisse.Count; i++)
            {
                // The event's full point range is resized to the network's input width. With
                // max-hold on, the groups keep their peaks instead of their means.
                double[] ereignisScaliert = AuflösungÄndern.Scalierer(ereignisse[i].MessPunkte, eingangLength, trace, kurvenMaxHold, 0, ereignisse[i].MessPunkte.Count);
                Muster muster = new Muster();
                muster.EingangsMuster = ereignisScaliert.ToList<double>();
                Muster normiertesMuster = Normieren.MusterWerteNormieren(muster, tonTopBottom, trace);

                // After this message, the event is skipped.
                if (normiertesMuster.EingangsMuster == null)
                {
                    MyMessageBox messageBox = new MyMessageBox(error);
                    messageBox.ShowDialog();
                    continue;
                }

                double[] antwort = AntwortAbfragen(normiertesMuster.EingangsMuster.ToArray());

                // Picks the output index with the largest value, taking the first one on ties;
                // e.g. index 3 gives 2^3 = 8 for the translator. An empty answer leaves index 0
                // and so gives 1.
                maximum = double.MinValue;
                int outPutKi = 0;
                for (int j = 0; j < antwort.Length; j++)
                {
                    if (antwort[j] > maximum)
                    {
                        maximum = antwort[j];
                        outPutKi = j;
                    }
                }
                loserSteckerFaktor = KiEnumÜbersetzerDTF.Übersetzen(Math.Pow(2, outPutKi));

                // DoppelterPeak, LoserStecker, NichtsGefunden and Sonstiges are all reported as
                // Sonstiges here.
                if (loserSteckerFaktor == DtfKiEnum.DoppelterPeak ||
                    loserSteckerFaktor == DtfKiEnum.LoserStecker ||
                    loserSteckerFaktor == DtfKiEnum.NichtsGefunden ||
                    loserSteckerFaktor == DtfKiEnum.Sonstiges) loserSteckerFaktor = DtfKiEnum.Sonstiges;

                // The scan stops at the first AVV or ANT event with a non-zero position, or at any
                // OffenesEnde event, which also stores the event centre as KurzschlussMitte. A
                // Peak records its position but lets the scan go on. The class returned is that of
                // the last event that was classified.
                if (loserSteckerFaktor == DtfKiEnum.AVV)
                {
                    if (ereignisse[i].PositionInMeter != 0)
                    {
                        m_antAvvEventposition = ereignisse[i].PositionInMeter;
                        break;
                    }
                }
                if (loserSteckerFaktor == DtfKiEnum.ANT)
                {
                    if (ereignisse[i].PositionInMeter != 0)
                    {
                        m_antAvvEventposition = ereignisse[i].PositionInMeter;
                        break;
                    }
                }
                if (loserSteckerFaktor == DtfKiEnum.OffenesEnde)
                {
                    m_antAvvEventposition = ereignisse[i].PositionInMeter;
                    m_kurzschlussMitte = ereignisse[i].PositionEventmitte;
                    break;
                }
                if (loserSteckerFaktor == DtfKiEnum.Peak)
                {
                    m_antAvvEventposition = ereignisse[i].PositionInMeter;
                }
            }

            trace.ScaleTop = maxYPoint;
            trace.ScaleBottom = minYPoint;

            // If no event set a position, the trace end is used instead.
            if (m_antAvvEventposition == 0) m_antAvvEventposition = trace.End;

            double maxWert = double.MinValue;

            foreach (var ereignis in ereignisse)
            {
                // An event's width is estimated as its point count times the trace length per
                // gamma point, and maxWert keeps the widest.
                double distanz = trace.End / (double)trace.GammaPoints.Count * (double)ereignis.MessPunkte.Count;
                if (distanz > maxWert)
                {
                    maxWert = distanz;
                }
            }
            double pulslaenge = 150 * (trace.GammaPoints.Count - 1) * trace.RelativePropagationVelocy / (trace.StopFrequency - trace.StartFrequency);

            double pulslaengeJeGamma = pulslaenge / trace.GammaPoints.Count;


            // The stored position is moved back by one pulse length per gamma point.
            m_antAvvEventposition -= pulslaengeJeGamma;


            // An ANT result stands only if the widest event exceeds four pulse lengths per point;
            // a narrower one gives Peak, and exactly four stays ANT. E.g. with 0.5 per point the
            // limit is 2, so a widest event of 1.5 becomes Peak.
            if (loserSteckerFaktor == DtfKiEnum.ANT)
            {
                if (maxWert > 4 * pulslaengeJeGamma)
                {
                    return DtfKiEnum.ANT;
                }
                else
                {
                    if (maxWert < 4 * pulslaengeJeGamma)
                    {
                        return DtfKiEnum.Peak;
                    }
                    else
                        return DtfKiEnum.ANT;
                }
            }
            return loserSteckerFaktor;
        }

        /// <summary>
        /// Returns 2^index of the largest output, as the translator classes expect. Ties take the
        /// lowest index, and an empty array gives 1.
        /// </summary>
        private int AusgabeKiErmitteln(double[] antwort)
        {
            double maximum = double.MinValue;
            int outPutKi = 0;
            for (int j = 0; j < antwort.Length; j++)
            {
                if (antwort[j] > maximum)
                {
                    maximum = antwort[j];
                    outPutKi = j;
                }
            }

            return (int)Math.Pow(2, outPutKi);
        }

        /// <summary>
        /// Wertet die Messungen per ki aus
        /// </summary>
        /// <param name="trace"></param>
        /// <returns></returns>
        public double FrequencyMessungenBewerten(Trace trace, int startPoint, int endPoint)
        {
            bool tonTopBottom = m_kurveTopBottom;
            bool kurvenMaxHold = m_kurvenMaxhold;

            // A null trace gives 0, and so does a failed read of the input width after its
            // message. Since AusgabeKiErmitteln never returns less than 1, 0 means no result.
            if (trace == null) return 0;
            int eingangLength = 0;
            try
            {
                eingangLength = Perceptron.Eingang.Length;
            }
            catch
            {
                MyMessageBox messageBox = new MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Keine KI Daten geladen"));
                messageBox.ShowDialog();

                return 0;
            }

            // The chosen point range becomes one pattern of the network's input width.
            Muster muster = Musteraufbereitung.Aufbereitung(trace, eingangLength, tonTopBottom, kurvenMaxHold, startPoint, endPoint);
            double[] antwort = AntwortAbfragen(muster.EingangsMuster.ToArray());

            return AusgabeKiErmitteln(antwort);

        }

        public TransmissionKIEnum.TransmissionKiEnum TransmissionMessungenBewerten(Trace trace, int gammaStart, int gammaEnd)
        {
            bool tonTopBottom = m_kurveTopBottom;
            bool kurvenMaxHold = m_kurvenMaxhold;

            // A null trace returns AVVmitBetriebsSpannung, while a failed read of the input width
            // returns KeineAntwort.
            if (trace == null) return TransmissionKIEnum.TransmissionKiEnum.AVVmitBetriebsSpannung;
            int eingangLength = 0;
            try
            {
                eingangLength = Perceptron.Eingang.Length;
            }
            catch
            {
                MyMessageBox messageBox = new MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Keine KI Daten geladen"));
                messageBox.ShowDialog();

                return TransmissionKIEnum.TransmissionKiEnum.KeineAntwort;
            }

            Muster muster = Musteraufbereitung.Aufbereitung(trace, eingangLength, tonTopBottom, kurvenMaxHold, gammaStart, gammaEnd);
            double[] antwort = AntwortAbfragen(muster.EingangsMuster.ToArray());
            return KiEnumÜbersetzerTransmission.Übersetzen(AusgabeKiErmitteln(antwort));
        }

        /// <summary>
        /// Wertet die Distancemessungen per Ki aus
        /// </summary>
        /// <param name="trace"></param>
        /// <param name="kundendaten"></param>
        /// <returns></returns>
        public List<Fehler> DTFloserStecker(Trace trace, Kundendaten kundendaten)
        {
            double untergrenze = kundendaten.DTFdaten.DtfLoseSteckerBewertungsobergrenze;
            double peakbreite = m_peakBreitenMultiplikator;
            double peakbreiteRemember = m_dtfBewertungsuntergrenze;
            bool tonTopBottom = m_kurveTopBottom;
            bool kurvenMaxHold = m_kurvenMaxhold;



            List<Fehler> ereignisse2 = new List<Fehler>();

            List<Ereignisse> ereignisse = new List<Ereignisse>();
            // Events are cut once with the stored threshold (held in peakbreiteRemember) and peak
            // width, without the threshold lowering of KompletteDistanceMessungenBewerten. If no
            // events are found, the list returned is empty.
            ereignisse = DTFMessungZerlegen.Zerlegen(trace, peakbreiteRemember, peakbreite);
            if (ereignisse.Count == 0) return ereignisse2;
            int eingangLenght = 0;
            try
            {
                eingangLenght = Perceptron.Eingang.Length;
            }
            catch
            {
                MyMessageBox messageBox = new MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Keine KI Daten geladen"));
                messageBox.ShowDialog();

                return ereignisse2;
            }

            for (int i = 0; i < ereignisse.Count; i++)
            {
                double[] ereignisScaliert = AuflösungÄndern.Scalierer(ereignisse[i].MessPunkte, eingangLenght, trace, kurvenMaxHold, 0, ereignisse[i].MessPunkte.Count);
                Muster muster = new Muster();
                muster.EingangsMuster = ereignisScaliert.ToList<double>();
                Muster normiertesMuster = Normieren.MusterWerteNormieren(muster, tonTopBottom, trace);
                // An event whose pattern cannot be normalised is reported and skipped.
                if (normiertesMuster.EingangsMuster == null)
                {
                    MyMessageBox messageBox = new MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Musterfehler"));
                    messageBox.ShowDialog();
                    continue;
                }
                double[] antwort = AntwortAbfragen(normiertesMuster.EingangsMuster.ToArray());

                DtfKiEnum faktor = KiEnumÜbersetzerDTF.Übersetzen(AusgabeKiErmitteln(antwort));
                // Each event's class is written back into it, and only LoserStecker events become
                // Fehler entries.
                ereignisse[i].EreignisTyp = faktor;

                if (faktor == DtfKiEnum.LoserStecker)
                {
                    Fehler fehler = new Fehler();
                    fehler.EreignisPosition = ereignisse[i].PositionInMeter;
                    fehler.EventTyp = faktor;
                    fehler.StartIndex = ereignisse[i].StartIndex;
                    fehler.EndeIndex = ereignisse[i].EndeIndex;
                    fehler.MaxIndex = ereignisse[i].MaxIndex;
                    fehler.MaxWertYinDB = ereignisse[i].MaxWertInDB;
                    ereignisse2.Add(fehler);
                }

            }
            return ereignisse2;
        }

        /// <summary>
        ///  initialisiert das Neuronal Network 
        /// </summary>
        /// <param name="ebenen"></param>
        /// <param name="initMin"></param>
        /// <param name="initMax"></param>
        public void INIT(int[] ebenen, double initMin, double initMax)
        {
            // ebenen lists the neuron count of each layer: the first entry is the inputs, the last
            // the outputs, and Length-1 is the layer count. E.g. {50, 20, 8} gives 2 layers, 50
            // inputs and 8 outputs. Null leaves the current network unchanged.
            if (ebenen == null) return;
            m_initMin = initMin;
            m_initMax = initMax;

            Perceptron = new MultiEbenenPerceptron();

            int fehlerMlpErstellung = Perceptron.CreateMultiLayerPerceptron(ebenen.Length - 1, ebenen[0], ebenen[ebenen.Length - 1], ebenen);
            // A -1 from creation is reported, but the weights are still initialised in the range
            // initMin to initMax.
            if (fehlerMlpErstellung == -1)
            {
                MyMessageBox messageBox = new MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Fehler beim Initialisieren"));
                messageBox.ShowDialog();
            }
            Perceptron.InitGewicht(initMin, initMax);
        }

        /// <summary>
        /// Speichert das NeuroNetz
        /// </summary>
        public void NeuroNetzSpeichern(NeuroKonfiguration configuration)
        {
            SaveFile save = new SaveFile();

            save.Filter = new string[] { "*.neuro" };
            save.ShowDialog();

            try
            {
                // The file is written only if the dialog returned true, and errors while writing
                // are shown with the exception text.
                if (save.DialogResult.Value)
                {
                    Perceptron.PerceptronSpeichern(save.Pfad, configuration);
                }
            }
            catch (Exception ex)
            {
                MyMessageBox messageBox = new MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Speicherfehler") + ex);
                messageBox.ShowDialog();
            }
        }

        public void NeuroNetzLaden(string fileName)
        {
            try
            {
                Perceptron.PerceptronLaden(fileName);
                // The evaluation methods read these settings, so a network must be loaded before
                // evaluating. If loading throws, the fields keep their previous values.
                m_dtfBewertungsuntergrenze = Perceptron.DtfBewertungsuntergrenze;
                m_peakBreitenMultiplikator = Perceptron.PeakBreitenMultiplikator;
                m_kurvenMaxhold = Perceptron.KurvenMaxhold;
                m_kurveTopBottom = Perceptron.KurveTopBottom;
            }
            catch (Exception ex)
            {
                MyMessageBox messageBox = new MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Speicherfehler") + ex);
                messageBox.ShowDialog();

            }
        }


        public NeuroKonfiguration NeuroNetzLaden(NeuroKonfiguration configuration)
        {
            OpenFile open = new OpenFile();
            open.Filter = new string[] { "*.neuro" };
            open.ShowDialog();

            // A cancelled dialog or a failed load returns the configuration passed in.
            if (open.DialogResult == true)
            {
                try
                {
                    configuration = Perceptron.PerceptronLaden(open.PfadMitDateinameFürSettingsSpeicherung, configuration);
                }
                catch (Exception ex)
                {

                    MyMessageBox messageBox = new MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Ladefehler") + ex.Message);
                    messageBox.ShowDialog();
                }
            }
            return configuration;

        }

        public void Lernen(int lernzyklen, BackgroundWorker worker, Label label, double lernrate)
        {
            OpenFile open = new OpenFile();
            open.Filter = new string[] { "*.lrn" };
            open.ShowDialog();

            if (open.DialogResult == true)
            {
                try
                {
                    Perceptron.DateiName = open.PfadMitDateinameFürSettingsSpeicherung;
                }
                catch (Exception ex)
                {
                    MyMessageBox messageBox = new MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Ladefehler") + ex);
                    messageBox.ShowDialog();
                }
            }

            // Without a chosen path, training does not start.
            if (open.Pfad == string.Empty) return;

            // Only the cycle count and the learning rate come from the caller; the other training
            // values are fixed here.
            Perceptron.MaxDurchläufe = lernzyklen;
            Perceptron.Sigma = lernrate;
            Perceptron.DynamischSigma = 0.999;
            Perceptron.Momentum = 0.8;
            Perceptron.DynamischMomentum = 0.999;
            // DateiName ends up as open.Pfad, replacing the value set after the dialog.
            Perceptron.DateiName = open.Pfad;
            worker.RunWorkerAsync();

            List<string> lernDateiProjekte = Perceptron.LernDateiÖffnene(Perceptron.DateiName);
            Perceptron.Backpropagation(worker, 10, label, lernDateiProjekte);

            double maxerror = double.MinValue;
            double minerror = double.MaxValue;

            // The minimum and maximum error are taken over all error sums, and the curve window
            // opens only when both are non-zero.
            if (Perceptron.Fehlersumme == null) return;

            foreach (double value in Perceptron.Fehlersumme)
            {
                if (value > maxerror) maxerror = (double)value;
                if (value < minerror) minerror = (double)value;
            }
            MyMessageBox messageBox2 = new MyMessageBox(Calvitro.GlobalTranslatorService.Translate("MIN Fehlerrate") + " " + minerror);
            messageBox2.ShowDialog();

            m_fehlerSummme = Perceptron.Fehlersumme;
            if (minerror != 0 & maxerror != 0)
            {
                FehlerKurveAnzeigen fehleranzeigen = new FehlerKurveAnzeigen(Perceptron.Fehlersumme.ToList<double>());
                fehleranzeigen.ShowDialog();
            }

        }
        public double[] AntwortAbfragen(double[] inputpattern)
        {
            // Without outputs a message is shown and an empty array is returned, which the argmax
            // in the callers reads as index 0.
            if (Perceptron.Ausgabe == null)
            {
                MyMessageBox messageBox = new MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Projektdaten FEHLEN"));
                messageBox.ShowDialog();

                return new double[0];
            }

            Perceptron.Eingang = inputpattern;
            Perceptron.Propagation();

            // The answer is the output array of the last layer.
            return Perceptron.Ausgabe[Perceptron.AnzahlEbenen - 1];
        }

    }
}
