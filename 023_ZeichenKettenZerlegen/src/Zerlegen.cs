/*
 * Static string helpers: splitting text into tokens at fixed separator characters, decoding a
 * Base64 string into floats, turning a messy number string into a double, and checking a string
 * for ASCII digits. The methods share no state except the invariant culture used for parsing.
 */
using System;
using System.Collections.Generic;
using System.Text;



namespace ZeichenKettenZerlegen
{
    public static class Zerlegen
    {
        public static List<String> ZeichenketteInListeZerlegen(string zeichenkette)
        {
            StringBuilder zerlegtesWort = new StringBuilder();

            Byte newline = 10;
            Byte cr = 13;
            Byte slash = 47;
            Byte Hochkomma = 34;
            Byte Komma = 44;

            List<string> returnwert = new List<string>();

            // Separators end the current token, and empty tokens between adjacent separators are
            // dropped. For example, "a,,b" gives ["a","b"].
            foreach (Char zeichen in zeichenkette)
            {
                int b = zeichen;
                if (b == newline || b == cr || b == slash || b == Hochkomma || b == Komma)
                {
                    if (zerlegtesWort.Length != 0)
                    {
                        returnwert.Add(zerlegtesWort.ToString());
                    }

                    zerlegtesWort.Clear();
                }
                else
                {
                    zerlegtesWort.Append(zeichen);
                }
            }
            // The remaining buffer is always added, even when empty, so "a,b," or an empty input
            // ends with an empty string.
            returnwert.Add(zerlegtesWort.ToString());

            return returnwert;
        }


        /// <summary>
        /// wandelt eine String, der uns übergeben wird zuerst
        /// in ein Byte[] und dann daraus im ein float[]
        /// </summary>
        public static float[] MessStringToFloats(string messstring)
        {
            Byte[] b = Convert.FromBase64String(messstring);
            // Each float takes four bytes, and leftover bytes are ignored: 10 decoded bytes give 2
            // floats.
            int z = b.Length / 4;

            float[] f = new float[z];

            for (int i = 0; i < z; i++)
            {
                // BitConverter reads each group of four bytes in the machine's byte order.
                f[i] = System.BitConverter.ToSingle(b, i * 4);
            }

            return f;
        }

        static System.Globalization.CultureInfo m_culture = System.Globalization.CultureInfo.InvariantCulture;



        /// <summary>
        /// nimmt einen string und wandelt ihn in ein double um
        /// </summary>
        public static double NurZahlenMitKommaUndVorzeichen(this string wertAlsString)
        {

            StringBuilder wert = new StringBuilder();

            for (int i = 0; i < wertAlsString.Length; i++)
            {
                int wandel = System.Convert.ToInt32(wertAlsString[i]);
                // Only ASCII digits 0–9 and codes 46, 44 and 45 are kept; all other characters are
                // discarded.
                if (wandel >= 48 && wandel <= 57)
                {
                    wert.Append(wertAlsString[i]);
                }
                if (wandel == 46 || wandel == 44 || wandel == 45)
                {
                    wert.Append(wertAlsString[i]);
                }
            }

            if (wert.Length == 0)
            {
                wert.Append("0");
            }

            // Code 44 is the comma, so "-12,5 kg" becomes "-12.5" and parses to -12.5. Several
            // separators, such as "1.234,5", make Parse throw.
            wert = wert.Replace(',', '.');

            return double.Parse(wert.ToString(), m_culture);
        }




        /// <summary>
        /// gibt true, wenn es eine Zahl im string gibt
        /// gibt false, wenn es keine Zahl im String gibt
        /// </summary>
        public static bool ZahlImStringVorhanden(string zeichenfolge)
        {
            for (int i = 0; i < zeichenfolge.Length; i++)
            {
                int wandel = Convert.ToInt32(zeichenfolge[i]);
                // Returns at the first ASCII digit found; an empty string gives false.
                if (wandel >= 48 && wandel <= 57)
                {

                    return true;
                }

            }
            return false;
        }
    }
}
