/*
 * A fully connected feed-forward network of sigmoid units, trained by online backpropagation with
 * momentum and stored as a text file. CreateMultiLayerPerceptron, called directly or by
 * PerceptronLaden, must run first: it sizes the weight, bias, input, target and output arrays that
 * every other method indexes. For training, LernDateiÖffnene checks the file header against the
 * net and sets the pattern count, InitGewicht fills weights and biases, and Backpropagation reads
 * each pattern into Eingang and Ziel and runs Propagation. For use, callers fill Eingang, call
 * Propagation and read the last row of Ausgabe; PerceptronSpeichern and PerceptronLaden write and
 * read the same layout.
 */
using System;
using System.IO;
using System.Windows.Controls;

namespace NeuronalesNetzwerk
{
    [Serializable()]
    public class MultiEbenenPerceptron
    {
        /// <summary>
        /// Bias per neuron of each non-input layer: m_bias[i] has one entry per neuron of layer
        /// i+1.
        /// </summary>
        double[][] m_bias = null;
        /// <summary>
        /// Fixed capacity of Backpropagation's scratch arrays in each neuron dimension, so no layer
        /// may have more than 1000 neurons; the weight delta array alone takes 8,000,000 bytes per
        /// weight layer.
        /// </summary>
        const int m_maxneuron = 1000;
        public double DtfBewertungsuntergrenze { get { return m_dtfBewertungsuntergrenze; } }
        public double PeakBreitenMultiplikator { get { return m_peakBreitenMultiplikator; } }
        public bool KurvenMaxhold { get { return m_kurvenMaxhold; } }
        public bool KurveTopBottom { get { return m_kurveTopBottom; } }
        public int AnzahlEbenen { get { return m_anzahlEbenen; } set { m_anzahlEbenen = value; } }
        public int AnzahlEingangsNeuronen { get { return m_anzahlEingangsNeuronen; } set { m_anzahlEingangsNeuronen = value; } }
        public int AnzahlAusgangsNeuronen { get { return m_anzahlAusgangsNeuronen; } set { m_anzahlAusgangsNeuronen = value; } }
        public int[] Ebenen { get { return m_ebenen; } set { m_ebenen = value; } }

        /// <summary>
        /// Indexed [weight layer][source neuron][target neuron]; weight layer i links layer i to
        /// layer i+1.
        /// </summary>
        public double[][][] Gewichtung { get { return m_gewichtung; } }

        public double[] Eingang { get { return m_eingang; } set { m_eingang = value; } }
        public double[] Ziel { get { return m_ziel; } set { m_ziel = value; } }
        /// <summary>
        /// Row i holds the sigmoid outputs of layer i+1, so the input layer has no row and the last
        /// row is the net output.
        /// </summary>
        public double[][] Ausgabe { get { return m_ausgabe; } }
        public string DateiName { get { return m_dateiName; } set { m_dateiName = value; } }

        public int MaxDurchläufe { set { m_maxDurchläufe = value; } }
        public double Sigma { set { m_sigma = value; } }
        public double DynamischSigma { set { m_dynamischSigma = value; } }
        public double Momentum { set { m_momentum = value; } }
        public double DynamischMomentum { set { m_dynamischMomentum = value; } }
        /// <summary>
        /// No member here sets this to anything but 0, so Backpropagation stops early only when the
        /// mean error reaches 0.
        /// </summary>
        public double FehlerLimit { get { return m_fehlerLimit; } }
        /// <summary>
        /// Mean error of each training cycle, indexed by cycle; Backpropagation reallocates it with
        /// MaxDurchläufe entries.
        /// </summary>
        public double[] Fehlersumme { get { return m_fehlersumme; } }

        public int AnzahlMuster { get { return m_anzahlMuster; } set { m_anzahlMuster = value; } }

        public double FehlerNachXXdurchläufen { get { return m_fehlerNachXXdurchläufen; } set { m_fehlerNachXXdurchläufen = value; } }

        public int TestNachXdurchläufe { get { return m_TestNachXdurchläufe; } set { m_TestNachXdurchläufe = value; } }
        private int m_TestNachXdurchläufe = 0;
        private double m_fehlerNachXXdurchläufen = 0;
        private int m_anzahlMuster = 0;
        double[] m_fehlersumme = new double[1];
        double m_fehlerLimit = 0;
        double m_dynamischMomentum = 0;
        double m_momentum = 0;
        double m_dynamischSigma = 0;
        double m_sigma = 0;
        int m_maxDurchläufe = 0;
        string m_dateiName = "";
        double[][] m_ausgabe = new double[1][];
        double[] m_ziel = new double[1];
        double[] m_eingang = new double[1];
        double[][][] m_gewichtung = new double[1][][];
        int[] m_ebenen = new int[1];
        int m_anzahlAusgangsNeuronen = 0;
        int m_anzahlEingangsNeuronen = 0;
        int m_anzahlEbenen = 0;
        bool m_kurveTopBottom = false;
        bool m_kurvenMaxhold = false;
        double m_peakBreitenMultiplikator = 0;
        double m_dtfBewertungsuntergrenze = 0f;
        /// <summary>
        /// Weights, biases and the training file numbers are parsed and written with the invariant
        /// culture, so their decimal separator is a period.
        /// </summary>
        readonly System.Globalization.CultureInfo m_cultureCalvitro = System.Globalization.CultureInfo.InvariantCulture;

        public MultiEbenenPerceptron()
        {
            m_anzahlEbenen = 0;
            m_anzahlEingangsNeuronen = 0;
            m_anzahlAusgangsNeuronen = 0;
            m_dateiName = String.Empty;
            MaxDurchläufe = 0;
            Sigma = 0;
            m_dynamischSigma = 0;
            m_momentum = 0;
            m_dynamischMomentum = 0;
            m_fehlerLimit = 0;
        }
        /// <summary>
        /// Checks that the size array holds ebenen+1 entries, starting with the input count and
        /// ending with the output count, and returns -1 without changing anything if not, else 1.
        /// Example: (2, 4, 2, {4,3,2}) gives weights 4x3 and 3x2, biases of 3 and 2, and output
        /// rows of 3 and 2. Every array is reallocated, which discards earlier weights, so this
        /// must run before InitGewicht or the weight reading in PerceptronLaden.
        /// </summary>
        public int CreateMultiLayerPerceptron(int ebenen, int eingang, int ausgang, int[] anzahlNeuronenProEbene)
        {

            // When the length check fails the || short-circuits, so the last index is read only
            // when the array has ebenen+1 entries.
            if (!(anzahlNeuronenProEbene.Length - 1 == ebenen && anzahlNeuronenProEbene[0] == eingang) || anzahlNeuronenProEbene[ebenen] != ausgang)
            {
                return -1;
            }
            m_anzahlEbenen = ebenen;
            m_anzahlEingangsNeuronen = eingang;
            m_anzahlAusgangsNeuronen = ausgang;

            m_ebenen = new int[anzahlNeuronenProEbene.Length];
            for (int i = 0; i < anzahlNeuronenProEbene.Length; i++) m_ebenen[i] = anzahlNeuronenProEbene[i];

            m_gewichtung = new double[m_anzahlEbenen][][];
            for (int k = 0; k < m_anzahlEbenen; k++)
            {
                m_gewichtung[k] = new double[m_ebenen[k]][];
                for (int j = 0; j < m_ebenen[k]; j++)
                {
                    m_gewichtung[k][j] = new double[m_ebenen[k + 1]];
                }
            }

            m_bias = new double[m_anzahlEbenen][];
            for (int i = 0; i < m_anzahlEbenen; i++)
            {
                m_bias[i] = new double[m_ebenen[i + 1]];
            }

            m_eingang = new double[m_anzahlEingangsNeuronen];
            m_ziel = new double[m_anzahlAusgangsNeuronen];

            m_ausgabe = new double[m_anzahlEbenen][];
            for (int i = 0; i < m_anzahlEbenen; i++) m_ausgabe[i] = new double[m_ebenen[i + 1]];

            return 1;

        }

        /// <summary>
        /// Draws every weight and then every bias uniformly from [unterWert, oberWert) by scaling
        /// Uniform1's value in [0,1). The generator starts from fixed seeds, so the same layer
        /// sizes and bounds give the same starting net; with bounds -0.5 and 0.5 the first draw,
        /// about 0.76369, makes weight [0][0][0] about 0.26369.
        /// </summary>
        public void InitGewicht(double unterWert, double oberWert)
        {
            MyRandom rand = new MyRandom(0.71036, 0.23906);
            for (int i = 0; i < m_anzahlEbenen; i++)
            {
                for (int j = 0; j < m_ebenen[i]; j++)
                {
                    for (int k = 0; k < m_ebenen[i + 1]; k++)
                    {
                        m_gewichtung[i][j][k] = ((oberWert - unterWert) * rand.Uniform1() + unterWert);
                    }
                }
            }
            // Biases are drawn after all weights from the same sequence, so changing the weight
            // loop shifts every bias value too.
            for (int i = 0; i < m_anzahlEbenen; i++)
            {
                for (int j = 0; j < m_ebenen[i + 1]; j++)
                {
                    m_bias[i][j] = ((oberWert - unterWert) * rand.Uniform1() + unterWert);
                }
            }

        }

        /// <summary>
        /// Reads a training file whose first three lines each hold a label, a space and then the
        /// pattern count, the input count and the output count. If the counts match the net, it
        /// sets AnzahlMuster to the pattern count and returns the remaining lines; an empty file
        /// name returns an empty list and leaves AnzahlMuster unchanged. Backpropagation reads two
        /// lines per pattern, so the file needs at least 2×AnzahlMuster lines after the header.
        /// </summary>
        public System.Collections.Generic.List<string> LernDateiÖffnene(string filename)
        {
            if (filename == string.Empty) return new System.Collections.Generic.List<string>();
            int anInput = 0;
            int anOutput = 0;

            string lesePuffer = string.Empty;
            string[] tokens = null;
            string delimiter = " ";
            char[] charDelimiters = delimiter.ToCharArray();

            //Defaults
            int indexNetzeingabe = 0;

            if (!File.Exists(filename))
            {
                ZendazaControls.MyMessageBox msgBox = new ZendazaControls.MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Datei nicht gefunden", "", "de") + filename);
                msgBox.ShowDialog();
                m_anzahlMuster = -1;
                return new System.Collections.Generic.List<string>();
            }
            var lines = File.ReadAllLines(filename);
            if (lines == null)
            {
                ZendazaControls.MyMessageBox msgBox = new ZendazaControls.MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Datei nicht gefunden", "", "de") + filename);
                msgBox.ShowDialog();
                m_anzahlMuster = -1;
            }

            lesePuffer = lines[0];
            // The limit of 2 keeps everything after the first space as one token, so a label
            // containing a space leaves text that Convert.ToInt32 cannot parse.
            tokens = lesePuffer.Split(charDelimiters, 2);
            indexNetzeingabe = Convert.ToInt32(tokens[1], m_cultureCalvitro);

            lesePuffer = lines[1];
            tokens = lesePuffer.Split(charDelimiters, 2);
            anInput = Convert.ToInt32(tokens[1], m_cultureCalvitro);

            lesePuffer = lines[2];
            tokens = lesePuffer.Split(charDelimiters, 2);
            anOutput = Convert.ToInt32(tokens[1], m_cultureCalvitro);

            // When the header does not match the net, -1 is set here and no patterns are
            // returned.
            if (anInput != m_anzahlEingangsNeuronen || anOutput != m_anzahlAusgangsNeuronen)
            {
                m_anzahlMuster = -1;
                return new System.Collections.Generic.List<string>();
            }

            m_anzahlMuster = indexNetzeingabe;
            var newList = new System.Collections.Generic.List<string>();
            foreach (string s in lines) newList.Add(s);

            // Dropping the three header lines makes pattern m start at index 2m, as
            // EinzelMusterLesen expects.
            newList.RemoveAt(0);
            newList.RemoveAt(0);
            newList.RemoveAt(0);
            return newList; //zurückgeben der Daten der .lmd
        }

        private void EinzelMusterLesen(System.Collections.Generic.List<string> daten, int indexMuster)
        {

            string lesePuffer = string.Empty;
            string[] tokens = null;
            string delimiter = " ";
            char[] charDelimiters = delimiter.ToCharArray();

            lesePuffer = daten[indexMuster * 2];
            tokens = lesePuffer.Split(charDelimiters, m_anzahlEingangsNeuronen + 1);
            for (int neuronIndex = 0; neuronIndex < m_anzahlEingangsNeuronen; neuronIndex++)
            {
                m_eingang[neuronIndex] = Convert.ToDouble(tokens[neuronIndex + 1], m_cultureCalvitro);
            }

            lesePuffer = daten[indexMuster * 2 + 1];
            tokens = lesePuffer.Split(charDelimiters, m_anzahlAusgangsNeuronen + 1);
            for (int neuronIndex = 0; neuronIndex < m_anzahlAusgangsNeuronen; neuronIndex++)
            {
                m_ziel[neuronIndex] = Convert.ToDouble(tokens[neuronIndex + 1], m_cultureCalvitro);
            }
        }

        /// <summary>
        /// Trains online: for every pattern of every cycle it runs the forward pass, computes
        /// sigmoid error terms from the output back to the first hidden layer, and applies the
        /// weight and bias changes at once, each change adding momentum times the previous change.
        /// A net with one weight layer is refused with a message. It stops after MaxDurchläufe
        /// cycles, when the mean error is no longer above FehlerLimit, when worker is cancelled, or
        /// at the cut-off test.
        /// </summary>
        public void Backpropagation(System.ComponentModel.BackgroundWorker worker, double cutOffWert, System.Windows.Controls.Label label, System.Collections.Generic.List<string> lernDaten)
        {
            double[,,] delta_w = null;
            double[,] bias_delta = null;
            double[,] error = null;

            int index_Schlimmstermuster = 0;
            double Fehler = 0;
            double worstError_der_Zyklen = 0;

            double ErrorDurchschnitt = 0;
            int maxzyclen = 0;
            int sumCountZyklen = 0;


            if (m_anzahlEbenen == 1)
            {
                ZendazaControls.MyMessageBox msgBox = new ZendazaControls.MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Zu wenig Ebenen", "", "de"));
                msgBox.ShowDialog();
                return;
            }
            delta_w = new double[m_anzahlEbenen, m_maxneuron, m_maxneuron];
            bias_delta = new double[m_anzahlEbenen, m_maxneuron];
            error = new double[m_anzahlEbenen, m_maxneuron];

            //default Values
            int zyklen = 0;
            Fehler = 0;
            worstError_der_Zyklen = 0;
            // One slot per allowed cycle, so zyklen stays a valid index under the loop condition.
            m_fehlersumme = new double[m_maxDurchläufe];
            // Starting at double.MaxValue lets the first cycle pass the error-limit test.
            ErrorDurchschnitt = double.MaxValue;
            sumCountZyklen = 0;
            maxzyclen = 0;

            string zyklenWortGanzes = Calvitro.GlobalTranslatorService.Translate("Zyklen", "", "de");
            string zyklenWortGanzesCUT = Calvitro.GlobalTranslatorService.Translate("Zyklen CUT OFF", "", "de");

            while ((zyklen < m_maxDurchläufe) && ErrorDurchschnitt > m_fehlerLimit)
            {
                maxzyclen++;
                // With MaxDurchläufe 1000 the counter runs from 1 to 101 and then resets, and
                // together with the next check the label is rewritten on every cycle except when
                // the counter stands at 100.
                if (maxzyclen > m_maxDurchläufe / 10 || maxzyclen == m_maxDurchläufe)
                {
                    label.Content = zyklen + " " + zyklenWortGanzes;
                    maxzyclen = 0;
                }

                if (maxzyclen < m_maxDurchläufe / 10)
                {
                    label.Content = zyklen + " " + zyklenWortGanzes;
                }
                sumCountZyklen++;
                // Checked once per cycle before any pattern; returning leaves the weights as
                // trained so far and Fehlersumme filled up to the last finished cycle.
                if (worker.CancellationPending) return;

                ErrorDurchschnitt = 0;
                worstError_der_Zyklen = 0;
                // Clears the error, bias delta and weight delta entries of weight layer i for
                // indices below the size of layer i, so momentum restarts from zero for those
                // entries at each cycle.
                for (int i = 0; i < m_anzahlEbenen; i++)
                {
                    for (int j = 0; j < m_ebenen[i]; j++)
                    {
                        error[i, j] = 0.0;
                        bias_delta[i, j] = 0.0;
                        for (int k = 0; k < m_ebenen[i]; k++)
                        {
                            delta_w[i, j, k] = 0.0;
                        }

                    }
                }

                // Each pattern's changes are applied before the next pattern is read, so the
                // momentum term carries the previous pattern's change.
                for (int m = 0; m < m_anzahlMuster; m++)
                {
                    EinzelMusterLesen(lernDaten, m); //lernDaten

                    //m_eingang[] mit Daten füllen 
                    Propagation();

                    Fehler = 0.0;
                    // Sums the squared output errors, e.g. outputs 0.8 and 0.3 against targets 1
                    // and 0 give 0.04 + 0.09 = 0.13; the sum goes into the cycle mean, and its
                    // square root only picks the worst pattern.
                    for (int k = 0; k < m_ebenen[m_anzahlEbenen]; k++)
                    {
                        Fehler += (m_ausgabe[m_anzahlEbenen - 1][k] - m_ziel[k]) * (m_ausgabe[m_anzahlEbenen - 1][k] - m_ziel[k]);
                    }
                    ErrorDurchschnitt += Fehler;
                    Fehler = Math.Sqrt(Fehler);
                    if (Fehler > worstError_der_Zyklen)
                    {
                        worstError_der_Zyklen = Fehler;
                        index_Schlimmstermuster = m;

                    }

                    for (int k = 0; k < m_anzahlAusgangsNeuronen; k++)
                    {

                        // Output error term: (target − output) times the sigmoid slope output·(1 −
                        // output); target 1 and output 0.8 give 0.2·0.8·0.2 = 0.032.
                        error[m_anzahlEbenen - 1, k] = (m_ziel[k] - m_ausgabe[m_anzahlEbenen - 1][k]) * m_ausgabe[m_anzahlEbenen - 1][k] * (1 - m_ausgabe[m_anzahlEbenen - 1][k]);

                        for (int j = 0; j < m_ebenen[m_anzahlEbenen - 1]; j++)
                        {
                            // Change = sigma × error × output of the feeding neuron in the last
                            // hidden layer (m_ausgabe[L−2]) + momentum × the change stored there
                            // for the previous pattern.
                            delta_w[m_anzahlEbenen - 1, j, k] = m_sigma * error[m_anzahlEbenen - 1, k] * m_ausgabe[m_anzahlEbenen - 2][j] + m_momentum * delta_w[m_anzahlEbenen - 1, j, k];
                        }

                        bias_delta[m_anzahlEbenen - 1, k] = m_sigma * error[m_anzahlEbenen - 1, k] + m_momentum * bias_delta[m_anzahlEbenen - 1, k];

                    }

                    // Runs only with three or more weight layers: for each hidden layer above the
                    // first it sums the next layer's error terms through the weights, multiplies
                    // by the sigmoid slope and forms changes from the previous hidden layer's
                    // output. error[i−1] and delta_w[i−1] belong to weight layer i−1, whose
                    // targets are the neurons of layer i.
                    for (int i = m_anzahlEbenen - 1; i > 1; i--)
                    {
                        for (int j = 0; j < m_ebenen[i]; j++)
                        {
                            error[i - 1, j] = 0.0;
                            for (int k = 0; k < m_ebenen[i + 1]; k++)
                            {
                                error[i - 1, j] += m_gewichtung[i][j][k] * error[i, k];
                            }
                            error[i - 1, j] *= m_ausgabe[i - 1][j] * (1.0 - (m_ausgabe[i - 1][j]));

                            for (int k = 0; k < m_ebenen[i - 1]; k++)
                            {
                                delta_w[i - 1, k, j] = m_sigma * error[i - 1, j] * m_ausgabe[i - 2][k] + m_momentum * delta_w[i - 1, k, j];
                            }

                            bias_delta[i - 1, j] = m_sigma * error[i - 1, j] + m_momentum * bias_delta[i - 1, j];
                        }
                    }

                    // The first hidden layer is handled apart because its inputs come from
                    // m_eingang, not from a row of m_ausgabe; with two weight layers this is the
                    // only hidden step.
                    for (int j = 0; j < m_ebenen[1]; j++)
                    {
                        error[0, j] = 0.0;
                        for (int k = 0; k < m_ebenen[2]; k++)
                        {
                            error[0, j] += m_gewichtung[1][j][k] * error[1, k];
                        }
                        error[0, j] *= m_ausgabe[0][j] * (1.0 - (m_ausgabe[0][j]));

                        for (int k = 0; k < m_anzahlEingangsNeuronen; k++)
                        {

                            delta_w[0, k, j] = m_sigma * error[0, j] * m_eingang[k] + m_momentum * delta_w[0, k, j];
                        }

                        bias_delta[0, j] = m_sigma * error[0, j] + m_momentum * bias_delta[0, j];
                    }

                    // Weights and biases change only after every error term of the pattern is
                    // computed, so the backward pass uses the same weights as the forward pass.
                    for (int i = 0; i < m_anzahlEbenen; i++)
                    {
                        for (int j = 0; j < m_ebenen[i + 1]; j++)
                        {
                            m_bias[i][j] += bias_delta[i, j];
                            for (int k = 0; k < m_ebenen[i]; k++)
                            {
                                m_gewichtung[i][k][j] += delta_w[i, k, j];
                            }
                        }
                    }


                } //wiederholung nach return zu dateneinlesen
                // Mean over the patterns of the summed squared output error. With AnzahlMuster 0
                // this is 0/0 = NaN and with -1 it is -0; both fail the > FehlerLimit test, so
                // training ends after this cycle.
                ErrorDurchschnitt /= m_anzahlMuster;
                m_fehlersumme[zyklen] = ErrorDurchschnitt;

                // The cut-off test runs once, after TestNachXdurchläufe cycles (50 means zyklen
                // 49); 0 disables it because zyklen is never -1.
                if (zyklen == m_TestNachXdurchläufe - 1)
                {
                    m_fehlerNachXXdurchläufen = ErrorDurchschnitt;
                    if (ErrorDurchschnitt > cutOffWert)
                    {

                        // Fills the rest of the history with the final error, so the remaining
                        // cycles hold that value instead of zeros.
                        for (int i = zyklen; i < m_fehlersumme.Length; i++) m_fehlersumme[i] = ErrorDurchschnitt;

                        label.Content = zyklen + " " + zyklenWortGanzesCUT;
                        return;
                    }
                }

                zyklen++;
                // Sigma and momentum shrink geometrically each cycle: sigma 0.5 with
                // DynamischSigma 0.99 is about 0.183 after 100 cycles, and a DynamischSigma of 0
                // sets it to 0 from the second cycle on. The fields themselves change, so a later
                // call starts from the reduced values unless the setters run again.
                m_sigma *= m_dynamischSigma;
                m_momentum *= m_dynamischMomentum;

            }
        }

        /// <summary>
        /// Forward pass: each neuron outputs the sigmoid 1/(1+e^−s) of its weighted inputs plus
        /// bias, so outputs lie between 0 and 1 and s = 0 gives 0.5. The first layer reads
        /// m_eingang and each later layer the previous row of m_ausgabe. Any exception in the first
        /// layer, such as a call before CreateMultiLayerPerceptron, is swallowed and the later
        /// layers are not computed; those later layers are outside the try.
        /// </summary>
        public void Propagation()
        {
            double summe;

            if (m_ebenen == null)
            {
                ZendazaControls.MyMessageBox msgBox = new ZendazaControls.MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Fehlende Projektdaten", "", "de"));
                msgBox.ShowDialog();
                return;
            }

            try
            {

                for (int j = 0; j < m_ebenen[1]; j++)
                {
                    summe = 0;
                    for (int i = 0; i < m_anzahlEingangsNeuronen; i++) summe += m_eingang[i] * m_gewichtung[0][i][j];
                    summe += m_bias[0][j];
                    m_ausgabe[0][j] = 1.0 / (1.0 + Math.Exp(-summe));
                }
            }
            catch
            {
                return;
            }

            for (int i = 1; i < m_anzahlEbenen; i++)
            {
                for (int j = 0; j < m_ebenen[i + 1]; j++)
                {
                    summe = 0;
                    for (int k = 0; k < m_ebenen[i]; k++) summe += m_ausgabe[i - 1][k] * m_gewichtung[i][k][j];
                    summe += m_bias[i][j];
                    m_ausgabe[i][j] = 1.0 / (1.0 + Math.Exp(-summe));
                }
            }
        }

        /// <summary>
        /// Writes the net as text: a line of layer sizes, then one line per weight layer holding,
        /// for each target neuron, its bias followed by its weights from every source neuron, e.g.
        /// 3·(4+1) = 15 numbers for a 4-to-3 layer. An empty line, the label count, the labels, a
        /// translated marker line and four DTF settings follow. Weights use the invariant culture,
        /// the DTF numbers the current culture, and the booleans come out as True or False.
        /// </summary>
        public void PerceptronSpeichern(string dateiName, NeuroKonfiguration configuration)
        {

            StreamWriter sw = File.CreateText(dateiName);

            for (int i = 0; i < m_ebenen.Length; i++) sw.Write("{0} ", m_ebenen[i]);
            sw.WriteLine();

            for (int i = 0; i < m_anzahlEbenen; i++)
            {
                for (int j = 0; j < m_ebenen[i + 1]; j++)
                {
                    sw.Write("{0} ", m_bias[i][j].ToString(m_cultureCalvitro));
                    for (int k = 0; k < m_ebenen[i]; k++) sw.Write("{0} ", m_gewichtung[i][k][j].ToString(m_cultureCalvitro));

                }
                sw.WriteLine();
            }
            sw.WriteLine();

            sw.WriteLine(configuration.BezeichnungAusgangsNeuronen.Count.ToString());
            for (int i = 0; i < configuration.BezeichnungAusgangsNeuronen.Count; i++)
            {
                sw.WriteLine(configuration.BezeichnungAusgangsNeuronen[i]);
            }

            //Parameter des DTF Zerlegers
            sw.WriteLine(Calvitro.GlobalTranslatorService.Translate("DTF_Parameter", "", "de"));
            sw.WriteLine(configuration.DTF_Zerleger_Untergrenze);
            sw.WriteLine(configuration.PeakMultiplikator);
            sw.WriteLine(configuration.TopBottom);
            sw.WriteLine(configuration.MaxHold);

            sw.Close();


        }
        /// <summary>
        /// Rebuilds the net from a file written by PerceptronSpeichern: the size line sets the
        /// topology through CreateMultiLayerPerceptron, then bias and weights are read back from
        /// tokens j·(n+1) and j·(n+1)+k+1, where n is the source layer's size. RemoveEmptyEntries
        /// drops the trailing space every written line ends with. A missing file shows a message
        /// and leaves the net as it was.
        /// </summary>
        public void PerceptronLaden(string dateiName)
        {
            string lesePuffer = string.Empty;
            string[] tokens = null;
            string delimiter = " ";
            char[] charDelimiters = delimiter.ToCharArray();

            System.IO.StreamReader sr = null;
            int[] ebenen = null;

            if (File.Exists(dateiName))
            {
                sr = File.OpenText(dateiName);
            }
            else
            {
                ZendazaControls.MyMessageBox msgBox = new ZendazaControls.MyMessageBox(Calvitro.GlobalTranslatorService.Translate("neuronal Daten", "", "de") + " " + dateiName + " " + Calvitro.GlobalTranslatorService.Translate("konnten nicht geladen werden", "", "de"));
                msgBox.ShowDialog();
                return;
            }

            lesePuffer = sr.ReadLine();
            tokens = lesePuffer.Split(charDelimiters, StringSplitOptions.RemoveEmptyEntries);

            ebenen = new int[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
            {
                ebenen[i] = Convert.ToInt32(tokens[i], m_cultureCalvitro);
            }

            CreateMultiLayerPerceptron(ebenen.Length - 1, ebenen[0], ebenen[ebenen.Length - 1], ebenen);

            for (int i = 0; i < m_anzahlEbenen; i++)
            {
                lesePuffer = sr.ReadLine();
                tokens = lesePuffer.Split(charDelimiters, StringSplitOptions.RemoveEmptyEntries);
                for (int j = 0; j < ebenen[i + 1]; j++)
                {
                    m_bias[i][j] = Convert.ToDouble(tokens[j * (ebenen[i] + 1)], m_cultureCalvitro);
                    for (int k = 0; k < ebenen[i]; k++)
                    {
                        m_gewichtung[i][k][j] = Convert.ToDouble(tokens[j * (ebenen[i] + 1) + k + 1], m_cultureCalvitro);
                    }
                }
            }

            //rückwärtskompatibilität mit alten Netzen: wenn in der neuralen Datei kein DTF Wert steht, so wird abgebrochen
            bool weiterlesen = true;
            int anzahlDurchlaufExit = 0;
            // Reads up to 51 lines looking for the marker, compared with its translation at load
            // time, so it matches only if the translation is the same as when saved. The marker is
            // found on read 3+N for N labels, and the settings are read only when that count is
            // below 50, which allows up to 46 labels.
            while (weiterlesen)
            {
                lesePuffer = sr.ReadLine();
                if (lesePuffer == Calvitro.GlobalTranslatorService.Translate("DTF_Parameter", "", "de")) weiterlesen = false;
                ++anzahlDurchlaufExit;
                if (anzahlDurchlaufExit > 50) weiterlesen = false;
            }
            // Without the marker the four DTF fields keep the values they held before this call.
            if (anzahlDurchlaufExit < 50)
            {

                lesePuffer = sr.ReadLine();
                // Parsed with the current culture, as PerceptronSpeichern wrote them.
                m_dtfBewertungsuntergrenze = Double.Parse(lesePuffer);
                lesePuffer = sr.ReadLine();
                m_peakBreitenMultiplikator = Double.Parse(lesePuffer);
                lesePuffer = sr.ReadLine();
                if (lesePuffer == "True")
                {
                    m_kurveTopBottom = true;
                }
                else
                {
                    m_kurveTopBottom = false;
                }

                lesePuffer = sr.ReadLine();
                if (lesePuffer == "True")
                {
                    m_kurvenMaxhold = true;
                }
                else
                {
                    m_kurvenMaxhold = false;
                }
            }

            sr.Close();

        }

        /// <summary>
        ///  gib die konfiguration des neuralen Netzes zurück
        /// </summary>
        /// <param name="dateiName"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        public NeuroKonfiguration PerceptronLaden(string dateiName, NeuroKonfiguration configuration)
        {
            // Reads topology, weights and biases as the other overload does, then reads the output
            // labels into a new NeuroKonfiguration and returns it; the DTF settings are not read.
            // A missing file returns null without a message.
            string lesePuffer = string.Empty;
            string[] tokens = null;
            string delimiter = " ";
            char[] charDelimiters = delimiter.ToCharArray();

            System.IO.StreamReader sr = null;
            int[] ebenen = null;

            if (File.Exists(dateiName))
            {
                sr = File.OpenText(dateiName);
            }
            else
            {
                return null;
            }

            lesePuffer = sr.ReadLine();
            tokens = lesePuffer.Split(charDelimiters, StringSplitOptions.RemoveEmptyEntries);

            ebenen = new int[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
            {
                ebenen[i] = Convert.ToInt32(tokens[i], m_cultureCalvitro);
            }

            CreateMultiLayerPerceptron(ebenen.Length - 1, ebenen[0], ebenen[ebenen.Length - 1], ebenen);

            for (int i = 0; i < m_anzahlEbenen; i++)
            {
                lesePuffer = sr.ReadLine();
                tokens = lesePuffer.Split(charDelimiters, StringSplitOptions.RemoveEmptyEntries);
                for (int j = 0; j < ebenen[i + 1]; j++)
                {
                    m_bias[i][j] = Convert.ToDouble(tokens[j * (ebenen[i] + 1)], m_cultureCalvitro);
                    for (int k = 0; k < ebenen[i]; k++)
                    {
                        m_gewichtung[i][k][j] = Convert.ToDouble(tokens[j * (ebenen[i] + 1) + k + 1], m_cultureCalvitro);
                    }
                }
            }

            // The parameter is overwritten, not filled, so the caller's object is unchanged and
            // only the return value carries the labels.
            configuration = new NeuroKonfiguration();
            // The first read consumes the empty line written after the weights.
            lesePuffer = sr.ReadLine();
            lesePuffer = sr.ReadLine();
            int numberNeuronsOutput = int.Parse(lesePuffer);
            for (int i = 0; i < numberNeuronsOutput; i++)
            {
                lesePuffer = sr.ReadLine();
                configuration.BezeichnungAusgangsNeuronen.Add(lesePuffer);
            }
            sr.Close();
            return configuration;

        }
  
    }
}
