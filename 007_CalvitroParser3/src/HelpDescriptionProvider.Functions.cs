/*
 * Builds the German help texts for the parser's built-in functions, with one static factory per
 * function. Each factory takes the name under which the function is called and the parser
 * settings. It returns a new HelpDescriptor whose only alias is that same name, with a summary, a
 * remark (null where there is none) and a list of Syntax and Beispiel paragraphs. Samples are
 * formatted at call time from the name, the settings' parameter separator and the decimal
 * separator of the settings' format provider, so the text follows the current settings. Every call
 * builds a fresh descriptor; nothing is cached between calls.
 */
using System;

namespace Calvitro.Parser3
{
    public static partial class HelpDescriptionProvider
    {
        #region Static Functions

        /// <summary>
        /// Neither sample contains a separator or a decimal point, so the text depends only on
        /// functionName and settings is never read. With the name "abs" the first sample reads
        /// "abs(-5)" and shows that a negative input comes back positive.
        /// </summary>
        public static IHelpDescriptor FuncDescrAbs(string functionName, ParserSettings settings)
        {
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt den Absoluten Betrag einer Zahl zurück", null)
                {
                    // This is a collection initializer, not an assignment: the compiler calls Add
                    // on the collection that HelpDescriptor already exposes through Paragraphs.
                    // That property must therefore return a non-null collection when the object is
                    // created. Each Paragraph gets a kind label ("Syntax" or "Beispiel"), the
                    // formatted expression and the explanation or result text.
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName), "Von zahl wird der abslute Betrag zurückgegeben."),
                        new Paragraph("Beispiel", string.Format("{0}(-5)", functionName), "Ergebnis: 5"),
                        new Paragraph("Beispiel", string.Format("{0}(5)", functionName), "Ergebnis: 5")
                    }
                };
        }

        /// <summary>
        /// {1} is filled with settings.ParameterSeperator, so the two-argument samples follow the
        /// configured separator. With the name "max" and a separator of ";", the first sample
        /// becomes "max(5; 10)" with result 10. The space after the placeholder is literal text and
        /// appears in every sample.
        /// </summary>
        public static IHelpDescriptor FuncDescrMax(string functionName, ParserSettings settings)
        {
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt den größeren Wert der beiden Zahlen zurück", null)
                {
                    // The negative pair shows that the larger value is the one nearer zero: of -5
                    // and -10, the result is -5.
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl1{1} zahl2)", functionName, settings.ParameterSeperator), "Der größere Wert wird zurückgegeben."),
                        new Paragraph("Beispiel", string.Format("{0}(5{1} 10)", functionName, settings.ParameterSeperator), "Ergebnis: 10"),
                        new Paragraph("Beispiel", string.Format("{0}(-5{1} -10)", functionName, settings.ParameterSeperator), "Ergebnis: -5")
                    }
                };
        }

        /// <summary>
        /// Uses the same argument pairs and formatting as FuncDescrMax, so only the summary and the
        /// results differ. With 5 and 10 it gives 5, and with -5 and -10 it gives -10.
        /// </summary>
        public static IHelpDescriptor FuncDescrMin(string functionName, ParserSettings settings)
        {
            return 
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt den kleineren Wert der beiden Zahlen zurück", null)
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl1{1} zahl2)", functionName, settings.ParameterSeperator), "Der kleinere Wert wird zurückgegeben."),
                        new Paragraph("Beispiel", string.Format("{0}(5{1} 10)", functionName, settings.ParameterSeperator), "Ergebnis: 5"),
                        new Paragraph("Beispiel", string.Format("{0}(-5{1} -10)", functionName, settings.ParameterSeperator), "Ergebnis: -10")
                    }
                };
        }

        /// <summary>
        /// Arc functions from here on put the decimal separator into both the sample inputs and the
        /// result texts. The separator comes from the NumberFormatInfo that settings.FormatProvider
        /// supplies, so the samples are shown in the culture the parser is configured for.
        /// </summary>
        public static IHelpDescriptor FuncDescrAcos(string functionName, ParserSettings settings)
        {
            // The as cast yields null when GetFormat returns something other than
            // NumberFormatInfo, and the first read of NumberDecimalSeparator would then throw a
            // NullReferenceException. Every factory from here to the end of the file dereferences
            // format, so each one needs a provider that supplies NumberFormatInfo.
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt den Arcuscosinus der Zahl zurück", "Der Parameter wird im Bogenmass angegeben.")
                {
                    // The decimal separator enters through {0} in the result text and through {2}
                    // in the sample input. Under a culture whose separator is ",", the acos(0)
                    // result reads "Ergebnis: 1,57079632679", and the last sample's argument reads
                    // "0,54".
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Der Arcuscosinus wird berechnet."),
                        new Paragraph("Beispiel", string.Format("{0}(0)", functionName, settings.ParameterSeperator), string.Format("Ergebnis: 1{0}57079632679", format.NumberDecimalSeparator)),
                        new Paragraph("Beispiel", string.Format("{0}(1)", functionName, settings.ParameterSeperator), "Ergebnis: 0"),
                        new Paragraph("Beispiel", string.Format("{0}(0{2}54)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), "Ergebnis: 1,000359217"),
                    }
                };
        }

        /// <summary>
        /// Same layout as FuncDescrAcos with the roles of 0 and 1 swapped. An input of 0 gives 0,
        /// and an input of 1 gives the quarter-turn value, printed with the culture's decimal
        /// separator.
        /// </summary>
        public static IHelpDescriptor FuncDescrAsin(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt den Arcussinus der Zahl zurück", "Der Parameter wird im Bogenmass angegeben.")
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Der Arcussinus wird berechnet."),
                        new Paragraph("Beispiel", string.Format("{0}(0)", functionName, settings.ParameterSeperator), "Ergebnis: 0"),
                        new Paragraph("Beispiel", string.Format("{0}(1)", functionName, settings.ParameterSeperator), string.Format("Ergebnis: 1{0}57079632679", format.NumberDecimalSeparator)),
                        new Paragraph("Beispiel", string.Format("{0}(0{2}54)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), "Ergebnis: 0,5704371"),
                    }
                };
        }

        /// <summary>
        /// Both non-zero results go through string.Format so that they carry the culture's decimal
        /// separator. The inputs 0, 1 and 10 are whole numbers, so the sample expressions need only
        /// the function name.
        /// </summary>
        public static IHelpDescriptor FuncDescrAtan(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt den Arcustangens der Zahl zurück", "Der Parameter wird im Bogenmass angegeben.")
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Der Arcustangens wird berechnet."),
                        new Paragraph("Beispiel", string.Format("{0}(0)", functionName, settings.ParameterSeperator), "Ergebnis: 0"),
                        new Paragraph("Beispiel", string.Format("{0}(1)", functionName, settings.ParameterSeperator), string.Format("Ergebnis: 0{0}785398", format.NumberDecimalSeparator)),
                        new Paragraph("Beispiel", string.Format("{0}(10)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 1{0}471127", format.NumberDecimalSeparator)),
                    }
                };
        }

        /// <summary>
        /// Takes y first and x second, as the remark states. The four samples walk the unit axes.
        /// (0, 1) gives 0. (1, 0) and (-1, 0) give plus and minus the quarter-turn value. (0, -1)
        /// gives the half-turn value. The separator between y and x comes from {1}, and each result
        /// uses the culture's decimal separator.
        /// </summary>
        public static IHelpDescriptor FuncDescrAtan2(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt den Arcustangens anhand von Koordinaten zurück", "Der erste Parameter stellt die Y-Koordinate, der zweite sie X-Koordinate dar.")
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(y{1} x)", functionName, settings.ParameterSeperator), "Der Arcustangens wird berechnet."),
                        new Paragraph("Beispiel", string.Format("{0}(0{1} 1)", functionName, settings.ParameterSeperator), "Ergebnis: 0"),
                        new Paragraph("Beispiel", string.Format("{0}(1{1} 0)", functionName, settings.ParameterSeperator), string.Format("Ergebnis: 1{0}570796", format.NumberDecimalSeparator)),
                        new Paragraph("Beispiel", string.Format("{0}(0{1} -1)", functionName, settings.ParameterSeperator), string.Format("Ergebnis: 3{0}141592", format.NumberDecimalSeparator)),
                        new Paragraph("Beispiel", string.Format("{0}(-1{1} 0)", functionName, settings.ParameterSeperator), string.Format("Ergebnis: -1{0}570796", format.NumberDecimalSeparator)),
                    }
                };
        }

        /// <summary>
        /// In these samples {1} is filled with the decimal separator, not the parameter separator,
        /// because the only format arguments are functionName and NumberDecimalSeparator. With the
        /// name "sign" and a "," separator, the first sample reads "sign(-0,5)" and gives -1. The
        /// zero sample has no placeholders and gives 0.
        /// </summary>
        public static IHelpDescriptor FuncDescrSign(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt das Vorzeichen der Zahl zurück", "Für negative Zahlen -1, für positive 1, sonst 0")
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Das Vorzeichen wird ermittelt."),
                        new Paragraph("Beispiel", string.Format("{0}(-0{1}5)", functionName, format.NumberDecimalSeparator), "Ergebnis: -1"),
                        new Paragraph("Beispiel", string.Format("{0}(0{1}5)", functionName, format.NumberDecimalSeparator), "Ergebnis: 1"),
                        new Paragraph("Beispiel", string.Format("{0}(0)", functionName), "Ergebnis: 0"),
                    }
                };
        }

        /// <summary>
        /// The third sample feeds 1{sep}570796, an approximation of the quarter turn, so sin gives
        /// 1 there. FuncDescrCos and FuncDescrTan reuse the same input, so the three help pages can
        /// be compared directly.
        /// </summary>
        public static IHelpDescriptor FuncDescrSin(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt den Sinus der Zahl zurück", "Das Ergebnis wird im Bogenmass zurückgegeben.")
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Der Sinus wird berechnet."),
                        new Paragraph("Beispiel", string.Format("{0}(0)", functionName, settings.ParameterSeperator), "Ergebnis: 0"),
                        new Paragraph("Beispiel", string.Format("{0}(1)", functionName, settings.ParameterSeperator), string.Format("Ergebnis: 0{0}84147098", format.NumberDecimalSeparator)),
                        new Paragraph("Beispiel", string.Format("{0}(1{2}570796)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), "Ergebnis: 1"),
                    }
                };
        }

        /// <summary>
        /// At the quarter-turn approximation cosine reaches 0. At the input 1 the result is
        /// formatted with the culture's separator, for example "0,5403023".
        /// </summary>
        public static IHelpDescriptor FuncDescrCos(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt den Cosinus der Zahl zurück", "Das Ergebnis wird im Bogenmass zurückgegeben.")
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Der Cosinus wird berechnet."),
                        new Paragraph("Beispiel", string.Format("{0}(0)", functionName, settings.ParameterSeperator), "Ergebnis: 1"),
                        new Paragraph("Beispiel", string.Format("{0}(1)", functionName, settings.ParameterSeperator), string.Format("Ergebnis: 0{0}5403023", format.NumberDecimalSeparator)),
                        new Paragraph("Beispiel", string.Format("{0}(1{2}570796)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), "Ergebnis: 0"),
                    }
                };
        }

        /// <summary>
        /// Tangent grows without bound near the quarter turn, so the sample for 1{sep}570796 has a
        /// result with seven digits before the decimal separator. Both non-trivial results are
        /// built through string.Format so that the separator matches the culture.
        /// </summary>
        public static IHelpDescriptor FuncDescrTan(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt den Tangens der Zahl zurück", "Das Ergebnis wird im Bogenmass zurückgegeben.")
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Der Tangens wird berechnet."),
                        new Paragraph("Beispiel", string.Format("{0}(0)", functionName, settings.ParameterSeperator), "Ergebnis: 0"),
                        new Paragraph("Beispiel", string.Format("{0}(1)", functionName, settings.ParameterSeperator), string.Format("Ergebnis: 1{0}55740772", format.NumberDecimalSeparator)),
                        new Paragraph("Beispiel", string.Format("{0}(1{2}570796)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 3060023{0}3061", format.NumberDecimalSeparator)),
                    }
                };
        }

        /// <summary>
        /// The samples at 1 and -1 give results that differ only in sign, which shows that the
        /// hyperbolic sine is an odd function.
        /// </summary>
        public static IHelpDescriptor FuncDescrSinH(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt den Hyperbelsinus des angegebenen Winkels zurück.", "Der Parameter wird im Bogenmass angegeben.")
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Der Hyperbelsinus wird berechnet."),
                        new Paragraph("Beispiel", string.Format("{0}(1)", functionName, settings.ParameterSeperator), string.Format("Ergebnis: 1{0}175201194", format.NumberDecimalSeparator)),
                        new Paragraph("Beispiel", string.Format("{0}(-1)", functionName, settings.ParameterSeperator), string.Format("Ergebnis: -1{0}175201194", format.NumberDecimalSeparator)),
                    }
                };
        }

        /// <summary>
        /// The samples at 1 and -1 give the same result, which shows that the hyperbolic cosine is
        /// an even function.
        /// </summary>
        public static IHelpDescriptor FuncDescrCosH(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt den Hyperbelcosinus des angegebenen Winkels zurück.", "Der Parameter wird im Bogenmass angegeben.")
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Der Hyperbelcosinus wird berechnet."),
                        new Paragraph("Beispiel", string.Format("{0}(1)", functionName, settings.ParameterSeperator), string.Format("Ergebnis: 1{0}543080634", format.NumberDecimalSeparator)),
                        new Paragraph("Beispiel", string.Format("{0}(-1)", functionName, settings.ParameterSeperator), string.Format("Ergebnis: 1{0}543080634", format.NumberDecimalSeparator)),
                    }
                };
        }

        /// <summary>
        /// The input -2 gives a result just above -1, and 0 gives 0. The zero result passes through
        /// string.Format without arguments, which returns the text unchanged.
        /// </summary>
        public static IHelpDescriptor FuncDescrTanH(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt den Hyperbeltangens des angegebenen Winkels zurück.", "Der Parameter wird im Bogenmass angegeben.")
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Der Hyperbeltangens wird berechnet."),
                        new Paragraph("Beispiel", string.Format("{0}(-2)", functionName, settings.ParameterSeperator), string.Format("Ergebnis: -0{0}96403", format.NumberDecimalSeparator)),
                        new Paragraph("Beispiel", string.Format("{0}(0)", functionName, settings.ParameterSeperator), string.Format("Ergebnis: 0")),
                    }
                };
        }

        /// <summary>
        /// Ceiling, Floor, Truncate and Round share the inputs 0.00, 1.00 and 1.10, so their pages
        /// can be read side by side. Here 0.50 rounds up to 1 and 1.10 rises to 2, while whole
        /// inputs stay unchanged. Each input is written as "0{2}00" and so on, so with a ","
        /// culture it appears as "0,00".
        /// </summary>
        public static IHelpDescriptor FuncDescrCeiling(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt die kleinste Ganzzahl zurück, die größer oder gleich der angegebenen Zahl ist.", null)
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Es wird die kleinste Ganzzahl zurückgegeben, die größer oder gleich der angegebenen Zahl ist."),
                        new Paragraph("Beispiel", string.Format("{0}(0{2}00)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 0")),
                        new Paragraph("Beispiel", string.Format("{0}(0{2}50)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 1")),
                        new Paragraph("Beispiel", string.Format("{0}(1{2}00)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 1")),
                        new Paragraph("Beispiel", string.Format("{0}(1{2}10)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 2")),
                    }
                };
        }
        /// <summary>
        /// Same inputs as FuncDescrCeiling, but every result moves down to the next whole number or
        /// stays put. For example, 0.50 gives 0 and 1.10 gives 1.
        /// </summary>
        public static IHelpDescriptor FuncDescrFloor(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt die größte Ganzzahl zurück, die kleiner oder gleich der angegebenen Zahl ist.", null)
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Es wird die größte Ganzzahl zurückgegeben, die kleiner oder gleich der angegebenen Zahl ist."),
                        new Paragraph("Beispiel", string.Format("{0}(0{2}00)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 0")),
                        new Paragraph("Beispiel", string.Format("{0}(0{2}50)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 0")),
                        new Paragraph("Beispiel", string.Format("{0}(1{2}00)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 1")),
                        new Paragraph("Beispiel", string.Format("{0}(1{2}10)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 1")),
                    }
                };
        }

        /// <summary>
        /// Adds a negative input to the Ceiling and Floor inputs. -1.10 gives -1, so truncation
        /// drops the fractional digits toward zero instead of moving down to -2 as floor would. The
        /// remark states that the decimal places are simply removed.
        /// </summary>
        public static IHelpDescriptor FuncDescrTruncate(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Berechnet den den ganzzahligen Teil einer angegebenen Zahl.", "Die Nachkommastellen werden einfach entfernt.")
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Es wird der Ganzzahlige Teil von Zahl zurückgegeben."),
                        new Paragraph("Beispiel", string.Format("{0}(0{2}00)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 0")),
                        new Paragraph("Beispiel", string.Format("{0}(0{2}55)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 0")),
                        new Paragraph("Beispiel", string.Format("{0}(1{2}00)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 1")),
                        new Paragraph("Beispiel", string.Format("{0}(1{2}10)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 1")),
                        new Paragraph("Beispiel", string.Format("{0}(-1{2}10)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: -1")),
                    }
                };
        }

        /// <summary>
        /// The first five samples round to a whole number (0.55 gives 1). The last three pass a
        /// second argument, the number of decimal places, after the {1} separator. With a ","
        /// decimal separator and ";" as the parameter separator, they read "round(3,44; 1)",
        /// "round(3,45; 1)" and "round(3,46; 1)", and the texts give 3.4, 3.4 and 3.5 around the
        /// midpoint.
        /// </summary>
        public static IHelpDescriptor FuncDescrRound(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Rundet einen Wert auf die nächste Ganzzahl oder auf die angegebene Anzahl von Dezimalstellen.", null)
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Es wird der Ganzzahlige Teil von Zahl zurückgegeben."),
                        new Paragraph("Beispiel", string.Format("{0}(0{2}00)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 0")),
                        new Paragraph("Beispiel", string.Format("{0}(0{2}55)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 1")),
                        new Paragraph("Beispiel", string.Format("{0}(1{2}00)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 1")),
                        new Paragraph("Beispiel", string.Format("{0}(1{2}10)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 1")),
                        new Paragraph("Beispiel", string.Format("{0}(-1{2}10)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: -1")),

                        new Paragraph("Beispiel", string.Format("{0}(3{2}44{1} 1)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 3{0}4", format.NumberDecimalSeparator)),
                        new Paragraph("Beispiel", string.Format("{0}(3{2}45{1} 1)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 3{0}4", format.NumberDecimalSeparator)),
                        new Paragraph("Beispiel", string.Format("{0}(3{2}46{1} 1)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 3{0}5", format.NumberDecimalSeparator)),
                    }
                };
        }

        /// <summary>
        /// The results are e to the power 0, 1 and 2: 1, then 2.7182818 and 7.3890561, each shown
        /// with the culture's decimal separator.
        /// </summary>
        public static IHelpDescriptor FuncDescrExp(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt die angegebene Potenz von e zurück.", null)
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Es wird die Potenz von Zahl zurückgegeben."),
                        new Paragraph("Beispiel", string.Format("{0}(0)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 1")),
                        new Paragraph("Beispiel", string.Format("{0}(1)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 2{0}7182818", format.NumberDecimalSeparator)),
                        new Paragraph("Beispiel", string.Format("{0}(2)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 7{0}3890561", format.NumberDecimalSeparator)),
                    }
                };
        }

        /// <summary>
        /// Two Syntax paragraphs describe the one-argument natural logarithm and the two-argument
        /// form with an explicit base. The second explanation contains "\n", so it spans two lines
        /// wherever it is shown. The samples cover both forms. The input 2.7182818 (about e) gives
        /// 1, and 100 in base 10 gives 2.
        /// </summary>
        public static IHelpDescriptor FuncDescrLog(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt den Logarithmus der angegebenen Zahl zurück.", "Die Zahl sollte größer 0 sein.")
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Gibt den natürlichen Logarithmus (zur Basis e) der angegebenen Zahl zurück."),
                        new Paragraph("Syntax", string.Format("{0}(zahl{1} basis)", functionName, settings.ParameterSeperator), 
                            "Gibt den Logarithmus einer angegebenen Zahl bezüglich einer angegebenen Basis zurück.\nDie Basis sollte ebenfalls größer 0 sein."),
                        new Paragraph("Beispiel", string.Format("{0}(1)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 0")),
                        new Paragraph("Beispiel", string.Format("{0}(2{2}7182818)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 1")),
                        new Paragraph("Beispiel", string.Format("{0}(1{1} 10)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 0")),
                        new Paragraph("Beispiel", string.Format("{0}(10{1} 10)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 1")),
                        new Paragraph("Beispiel", string.Format("{0}(100{1} 10)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 2")),
                    }
                };
        }

        /// <summary>
        /// Gives the same results as the two-argument Log samples with base 10: 1 gives 0, 10 gives
        /// 1 and 100 gives 2. Here no separator is needed, because every input is a single whole
        /// number.
        /// </summary>
        public static IHelpDescriptor FuncDescrLog10(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt den Logarithmus zur Basis 10 der angegebenen Zahl zurück.", "Die Zahl sollte größer 0 sein.")
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Gibt den Logarithmus zur Basis 10 der angegebenen Zahl zurück."),
                        new Paragraph("Beispiel", string.Format("{0}(1)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 0")),
                        new Paragraph("Beispiel", string.Format("{0}(10)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 1")),
                        new Paragraph("Beispiel", string.Format("{0}(100)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 2")),
                    }
                };
        }

        /// <summary>
        /// The base comes first and the exponent second, separated by {1}. The sample 2 and 3 gives
        /// 8, the same pair and result as the Potenzieren operator's sample in the operator
        /// registry.
        /// </summary>
        public static IHelpDescriptor FuncDescrPow(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Potenziert eine angegebene Zahl mit dem angegebenen Exponenten.", null)
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl{1} exponent)", functionName, settings.ParameterSeperator), "Gibt die Zahl hoch Exponent zurück."),
                        new Paragraph("Beispiel", string.Format("{0}(2{1} 2)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 4")),
                        new Paragraph("Beispiel", string.Format("{0}(2{1} 3)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 8")),
                        new Paragraph("Beispiel", string.Format("{0}(10{1} 2)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 100")),
                    }
                };
        }

        /// <summary>
        /// The two samples show an exact and an inexact root. 4 gives 2, and 2 gives 1.4142135 with
        /// the culture's decimal separator.
        /// </summary>
        public static IHelpDescriptor FuncDescrSqrt(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Berechnet die quadratische Wurzel der angegebenen Zahl.", "Die Zahl sollte größer 0 sein.")
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(zahl)", functionName, settings.ParameterSeperator), "Gibt quatratische Wurzel der angegebenen Zahl zurück."),
                        new Paragraph("Beispiel", string.Format("{0}(4)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 2")),
                        new Paragraph("Beispiel", string.Format("{0}(2)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 1{0}4142135", format.NumberDecimalSeparator)),
                    }
                };
        }

        /// <summary>
        /// Takes three arguments separated by {1}, and the condition is an ordinary comparison
        /// expression. With the name "iif" and ";" as the separator, the first sample reads "iif(1
        /// &gt; 0; 5; 6)" and gives 5, while "1 &gt; 2" selects 6. The remark is joined with + from
        /// two literals into a single string.
        /// </summary>
        public static IHelpDescriptor FuncDescrIif(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt abhängig vom Wert eines booleschen Ausdrucks einen von zwei Werten zurück. ",
                                "Ist die Bedingung true, wird der erste Ausdruck ausgewertet; ist sie false, " +
                                "wird der zweite Ausdruck ausgewertet. Nur einer der beiden Ausdrücke wird jeweils ausgewertet. Beide Ausdrücke müssen den selben Rückgabetyp haben.")
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(bedingung{1} ausdruck1{1} ausdruck2)", functionName, settings.ParameterSeperator), 
                                        "Ist die Bedingung wahr, wird der erste Ausdruck zurückgegeben, ansonsten der zweite"),
                        new Paragraph("Beispiel", string.Format("{0}(1 > 0{1} 5{1} 6)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 5")),
                        new Paragraph("Beispiel", string.Format("{0}(1 > 2{1} 5{1} 6)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Ergebnis: 6")),
                    }
                };
        }

        /// <summary>
        /// The argument is a type name, not a numeric expression. The only sample uses Int32, and
        /// its result text describes the outcome in words instead of a number.
        /// </summary>
        public static IHelpDescriptor FuncDescrTypeof(string functionName, ParserSettings settings)
        {
            var format = settings.FormatProvider.GetFormat(typeof(System.Globalization.NumberFormatInfo)) as System.Globalization.NumberFormatInfo;
            return
                new HelpDescriptor(functionName, new string[] { functionName }, "Gibt einen Typ zurück.", null)
                {
                    Paragraphs =
                    {
                        new Paragraph("Syntax", string.Format("{0}(typbezeichner)", functionName, settings.ParameterSeperator), "Gibt den angegebenen zurück."),
                        new Paragraph("Beispiel", string.Format("{0}(Int32)", functionName, settings.ParameterSeperator, format.NumberDecimalSeparator), string.Format("Gibt den Typ von Int32 zurück.")),
                    }
                };
        }

        #endregion
    }
}
