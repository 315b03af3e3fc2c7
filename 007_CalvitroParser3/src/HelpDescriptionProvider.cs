/*
 * Keeps the German help for parser operators in a static dictionary keyed by the Type that
 * implements each operator. The static constructor fills it once with OperatorDescriptor
 * instances, each holding a name, a description and Beispiel paragraphs. One instance is often
 * shared by the Objects, Double, Float and Int variants of the same operator. RegisterOperator
 * adds or replaces entries afterwards, and GetOperatorDescriptor looks them up, falling back to a
 * fresh placeholder for unknown types. Operator samples keep a {0} placeholder where the operator
 * text belongs, whereas the function help formats its samples when they are built.
 */
using System;
using System.Collections.Generic;

namespace Calvitro.Parser3
{
    public static partial class HelpDescriptionProvider
    {
        #region Class OperatorDescriptor

        /// <summary>
        /// A mutable holder behind IOperatorDescriptor. Through the interface, Paragraphs is only
        /// an IEnumerable; inside HelpDescriptionProvider, the public List property is used to add
        /// samples after construction. Being a private nested class, it reaches outside callers
        /// only as IOperatorDescriptor.
        /// </summary>
        private class OperatorDescriptor : IOperatorDescriptor
        {
            #region Constructors

            /// <summary>
            /// Keeps the field initializers: name "unbekannt", description "keine" and an empty
            /// paragraph list. GetOperatorDescriptor returns this form for types that were never
            /// registered.
            /// </summary>
            public OperatorDescriptor()
            {

            }

            /// <summary>
            /// Passes null samples on, so the descriptor starts with an empty list and gets its
            /// examples added afterwards, as the static constructor does.
            /// </summary>
            public OperatorDescriptor(string name, string description)
                : this(name, description, null)
            {

            }

            /// <summary>
            /// Stores name and description exactly as given, including null, and replaces the field
            /// defaults. With null samples the list stays empty. Otherwise AddRange copies the
            /// references into the descriptor's own list, so later changes to the caller's
            /// collection do not reach it, while the IParagraph objects themselves are shared.
            /// </summary>
            public OperatorDescriptor(string name, string description, IEnumerable<IParagraph> samples)
            {
                m_name = name;
                m_descr = description;

                if (samples != null)
                {
                    m_paragraphs.AddRange(samples);
                }
            }

            #endregion

            #region Properties

            public string Name
            {
                get
                {
                    return m_name;
                }
            }

            public string Description
            {
                get
                {
                    return m_descr;
                }
            }

            /// <summary>
            /// Returns the same List instance as the public Paragraphs property, so anything added
            /// through the List shows up when the descriptor is enumerated through the interface.
            /// </summary>
            IEnumerable<IParagraph> IOperatorDescriptor.Paragraphs
            {
                get
                {
                    return m_paragraphs;
                }
            }

            /// <summary>
            /// Exposes the list itself, not a copy. Adding here changes the help for every
            /// dictionary key that shares this descriptor.
            /// </summary>
            public List<IParagraph> Paragraphs
            {
                get
                {
                    return m_paragraphs;
                }
            }

            #endregion

            #region Fields

            /// <summary>
            /// Used only by the parameterless constructor; the three-argument constructor, which
            /// the two-argument one calls, overwrites both strings.
            /// </summary>
            private string m_name = "unbekannt";
            private string m_descr = "keine";
            /// <summary>
            /// Created per instance and never reassigned, so both Paragraphs properties always
            /// return the same non-null list.
            /// </summary>
            private List<IParagraph> m_paragraphs = new List<IParagraph>();

            #endregion
        }

        #endregion

        #region Fields

        /// <summary>
        /// Assigned in the static constructor. The same descriptor object can be the value for
        /// several keys, so editing one entry's paragraphs changes the help of every type that
        /// shares it.
        /// </summary>
        private static Dictionary<Type, IOperatorDescriptor> m_operatorDescrDict;                           // the dict for identifing operators and their help class

        #endregion

        #region Methods

        /// <summary>
        /// Adds or replaces an entry: an existing key is overwritten instead of raising the
        /// duplicate-key error that Dictionary.Add gives, so this can also replace the built-in
        /// texts. A null operatorType makes the dictionary throw ArgumentNullException. A null
        /// descriptor is stored as is and is later returned as null by GetOperatorDescriptor.
        /// </summary>
        public static void RegisterOperator(Type operatorType, IOperatorDescriptor descriptor)
        {
            // Replacing changes only which object this key maps to. Other keys that shared the old
            // descriptor, such as the other numeric variants, keep the old text.
            if (m_operatorDescrDict.ContainsKey(operatorType))
            {
                m_operatorDescrDict[operatorType] = descriptor;
            }
            else
            {
                m_operatorDescrDict.Add(operatorType, descriptor);
            }
        }

        /// <summary>
        /// Returns the registered descriptor when the exact Type is a key. A type that is not
        /// itself registered, even one derived from a registered type, falls through to the
        /// placeholder.
        /// </summary>
        public static IOperatorDescriptor GetOperatorDescriptor(Type operatorType)
        {
            IOperatorDescriptor descr;
            if (m_operatorDescrDict.TryGetValue(operatorType, out descr))
            {
                return descr;
            }
            // A new placeholder is built on every miss and never stored. Unknown types therefore
            // never enter the dictionary, and each caller gets its own object with "unbekannt",
            // "keine" and no paragraphs.
            return new OperatorDescriptor();
        }

        #endregion

        #region Static Constructor

        /// <summary>
        /// Runs once, before the first use of any static member of the class, including the
        /// function help factories in the other partial file. It registers with Add, which throws
        /// on a duplicate key, so each operator type may appear only once here; a duplicate would
        /// make the type initializer fail and leave the whole class unusable.
        /// </summary>
        static HelpDescriptionProvider()
        {
            // initialize the dict
            m_operatorDescrDict = new Dictionary<Type, IOperatorDescriptor>();

            // One descriptor is registered for three types: the Objects, Double and Float
            // variants. The sample "2 {0} 3" with result 8 keeps the placeholder where the
            // operator symbol belongs.
            OperatorDescriptor helpPow = new OperatorDescriptor("Potenzieren", "Potenziert den ersten Operanten mit dem zweiten Operanten (Exponent)");
            helpPow.Paragraphs.Add(new Paragraph("Beispiel", "2 {0} 3", "Ergebnis: 8"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorPow), helpPow);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Double.OperatorPowD), helpPow);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Float.OperatorPowF), helpPow);

            // Registered for four variants including Int. The same descriptor pattern is used for
            // subtraction, multiplication, division and modulus below.
            OperatorDescriptor helpAdd = new OperatorDescriptor("Addieren", "Berechnet die Summe");
            helpAdd.Paragraphs.Add(new Paragraph("Beispiel", "2 {0} 3", "Ergebnis: 5"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorAddition), helpAdd);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Double.OperatorAdditionD), helpAdd);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Float.OperatorAdditionF), helpAdd);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Int.OperatorAdditionI), helpAdd);

            OperatorDescriptor helpSub = new OperatorDescriptor("Subtrahieren", "Berechnet die Differenz");
            helpSub.Paragraphs.Add(new Paragraph("Beispiel", "5 {0} 3", "Ergebnis: 2"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorSubtraction), helpSub);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Double.OperatorSubtractionD), helpSub);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Float.OperatorSubtractionF), helpSub);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Int.OperatorSubtractionI), helpSub);

            OperatorDescriptor helpMult = new OperatorDescriptor("Multiplizieren", "Multipliziert die beiden Operanten");
            helpMult.Paragraphs.Add(new Paragraph("Beispiel", "2 {0} 3", "Ergebnis: 6"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorMultiply), helpMult);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Double.OperatorMultiplyD), helpMult);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Float.OperatorMultiplyF), helpMult);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Int.OperatorMultiplyI), helpMult);

            OperatorDescriptor helpDiv = new OperatorDescriptor("Dividieren", "Dividiert den ersten Operanten durch den zweiten Operanten");
            helpDiv.Paragraphs.Add(new Paragraph("Beispiel", "6 {0} 2", "Ergebnis: 3"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorDivision), helpDiv);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Double.OperatorDivisionD), helpDiv);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Float.OperatorDivisionF), helpDiv);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Int.OperatorDivisionI), helpDiv);

            // Two samples contrast a remainder of 1 (7 by 2) with an exact division (6 by 2 leaves
            // 0).
            OperatorDescriptor helpMod = new OperatorDescriptor("Modulus", "Berechnet den Rest der Division vom ersten Operanten durch den zweiten Operanten");
            helpMod.Paragraphs.Add(new Paragraph("Beispiel", "7 {0} 2", "Ergebnis: 1"));
            helpMod.Paragraphs.Add(new Paragraph("Beispiel", "6 {0} 2", "Ergebnis: 0"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorModulus), helpMod);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Double.OperatorModulusD), helpMod);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Float.OperatorModulusF), helpMod);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Int.OperatorModulusI), helpMod);

            // The shift operators, and every comparison, logical, type and assignment operator
            // after them, are registered only for the Objects variant. 1 shifted left by 1 gives
            // 2, and by 2 gives 4.
            OperatorDescriptor helpShiftL = new OperatorDescriptor("Linksschieben", "Verschiebt seinen ersten Operanden um die durch seinen zweiten Operanden angegebene Bitanzahl nach links");
            helpShiftL.Paragraphs.Add(new Paragraph("Beispiel", "1 {0} 1", "Ergebnis: 2"));
            helpShiftL.Paragraphs.Add(new Paragraph("Beispiel", "1 {0} 2", "Ergebnis: 4"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorLeftShift), helpShiftL);

            OperatorDescriptor helpShiftR = new OperatorDescriptor("Rechtsschieben", "Verschiebt seinen ersten Operanden um die durch seinen zweiten Operanden angegebene Bitanzahl nach rechts");
            helpShiftR.Paragraphs.Add(new Paragraph("Beispiel", "4 {0} 1", "Ergebnis: 2"));
            helpShiftR.Paragraphs.Add(new Paragraph("Beispiel", "4 {0} 2", "Ergebnis: 1"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorRightShift), helpShiftR);

            // Comparison samples print their result as "True" or "False". Each pair includes one
            // case that holds and one that does not.
            OperatorDescriptor helpLessThan = new OperatorDescriptor("Kleiner", "Vergleicht die Operanten, prüft ob der erste Operant kleiner als der zweite ist");
            helpLessThan.Paragraphs.Add(new Paragraph("Beispiel", "4 {0} 1", "Ergebnis: False"));
            helpLessThan.Paragraphs.Add(new Paragraph("Beispiel", "4 {0} 8", "Ergebnis: True"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorLessThan), helpLessThan);

            OperatorDescriptor helpLessThanOrEqual = new OperatorDescriptor("Kleiner oder gleich", "Vergleicht die Operanten, prüft ob der erste Operant kleiner oder gleich als der zweite ist");
            helpLessThanOrEqual.Paragraphs.Add(new Paragraph("Beispiel", "4 {0} 1", "Ergebnis: False"));
            helpLessThanOrEqual.Paragraphs.Add(new Paragraph("Beispiel", "4 {0} 4", "Ergebnis: True"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorLessThanOrEqual), helpLessThanOrEqual);

            // This and the following comparison descriptors use the same two-sample pattern, with
            // the "or equal" variants testing equal operands (4 and 4) for the True case.
            OperatorDescriptor helpGreaterThan = new OperatorDescriptor("Grösser", "Vergleicht die Operanten, prüft ob der erste Operant grösser als der zweite ist");
            helpGreaterThan.Paragraphs.Add(new Paragraph("Beispiel", "4 {0} 1", "Ergebnis: True"));
            helpGreaterThan.Paragraphs.Add(new Paragraph("Beispiel", "4 {0} 8", "Ergebnis: False"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorGreaterThan), helpGreaterThan);

            OperatorDescriptor helpGreaterThanOrEqual = new OperatorDescriptor("Grösser oder gleich", "Vergleicht die Operanten, prüft ob der erste Operant grösser oder gleich als der zweite ist");
            helpGreaterThanOrEqual.Paragraphs.Add(new Paragraph("Beispiel", "4 {0} 8", "Ergebnis: False"));
            helpGreaterThanOrEqual.Paragraphs.Add(new Paragraph("Beispiel", "4 {0} 4", "Ergebnis: True"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorGreaterThanOrEqual), helpGreaterThanOrEqual);

            OperatorDescriptor helpEqual = new OperatorDescriptor("Gleich", "Vergleicht die Operanten, prüft ob die Operanten gleich sind");
            helpEqual.Paragraphs.Add(new Paragraph("Beispiel", "4 {0} 8", "Ergebnis: False"));
            helpEqual.Paragraphs.Add(new Paragraph("Beispiel", "4 {0} 4", "Ergebnis: True"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorEquality), helpEqual);

            OperatorDescriptor helpUnequal = new OperatorDescriptor("Ungleich", "Vergleicht die Operanten, prüft ob die Operanten ungleich sind");
            helpUnequal.Paragraphs.Add(new Paragraph("Beispiel", "4 {0} 8", "Ergebnis: True"));
            helpUnequal.Paragraphs.Add(new Paragraph("Beispiel", "4 {0} 4", "Ergebnis: False"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorInequality), helpUnequal);

            // The sample spans two statements joined by "\n": it first assigns a string to a, then
            // tests a against String, giving True.
            OperatorDescriptor helpIs = new OperatorDescriptor("Is", "Überprüft, ob ein Objekt mit einem bestimmten Typ kompatibel ist");
            helpIs.Paragraphs.Add(new Paragraph("Beispiel", "a = \"Hallo\"\na {0} String", "Ergebnis: True"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorIs), helpIs);

            // The sample again uses "\n" between statements: a conversion whose result is
            // assigned, followed by reading the X member of the converted value.
            OperatorDescriptor helpAs = new OperatorDescriptor("As", "Der Operator as kann mit einem Umwandlungsvorgang verglichen werden. Wenn allerdings keine Konvertierung möglich ist, gibt as das Ergebnis null zurück, statt eine Ausnahme auszulösen");
            helpAs.Paragraphs.Add(new Paragraph("Beispiel", "vektor = object {0} Vektor\nvektor.X", "object ist eine unspecifische Variable oder Konstante welche einen Vektor darstellt. Sie wird in den Typ Vektor umgewandelt, und der Variablen vektor zugewiesen. Das Ergebnis entpricht dem X-Wert des Vektors."));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorAs), helpAs);

            // Worked in binary: 12 is 1100 and 6 is 0110, so AND keeps only the shared bit 0100,
            // which is 4. The OR and XOR samples below use the same pair: 1110 gives 14, and 1010
            // gives 10.
            OperatorDescriptor helpAnd = new OperatorDescriptor("Bitweises UND", "Für Ganzzahltypen wird das logische bitweise AND seiner Operanden berechnet. Für bool-Operanden berechnet der Operator das logische AND seiner Operanden");
            helpAnd.Paragraphs.Add(new Paragraph("Beispiel", "12 {0} 6", "Ergebnis: 4"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorBitwiseAnd), helpAnd);

            OperatorDescriptor helpOr = new OperatorDescriptor("Bitweises OR", "Für Ganzzahltypen wird das logische bitweise OR seiner Operanden berechnet. Für bool-Operanden berechnet der Operator das logische OR seiner Operanden");
            helpOr.Paragraphs.Add(new Paragraph("Beispiel", "12 {0} 6", "Ergebnis: 14"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorBitwiseOr), helpOr);

            OperatorDescriptor helpXor = new OperatorDescriptor("Exclusives OR", " Für Ganzzahltypen wird das bitweise XOR seiner Operanden berechnet. Für bool-Operanden berechnet der Operator das logische XOR seiner Operanden");
            helpXor.Paragraphs.Add(new Paragraph("Beispiel", "12 {0} 6", "Ergebnis: 10"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorExclusiveOr), helpXor);

            // The left operand (1 < 0) is false, so the result is False regardless of the right
            // side, which is the case where the description says the second operand is skipped.
            OperatorDescriptor helpLand = new OperatorDescriptor("Logisches AND", "Der bedingte Operator führt ein logisches AND seiner bool-Operanden aus, wertet den zweiten Operanden aber nur aus, wenn dies erforderlich ist");
            helpLand.Paragraphs.Add(new Paragraph("Beispiel", "(1 < 0) {0} (2 > 1)", "Ergebnis: False"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorLogicalAnd), helpLand);

            // The left operand (1 > 0) is true, so the result is True and the right side does not
            // matter.
            OperatorDescriptor helpLor = new OperatorDescriptor("Logisches OR", "Der bedingte Operator führt ein logischen ODER seiner bool Operanden aus. Wenn der erste Operand zu true ergibt, wird der zweite Operand nicht ausgewertet");
            helpLor.Paragraphs.Add(new Paragraph("Beispiel", "(1 > 0) {0} (2 < 1)", "Ergebnis: True"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorLogicalOr), helpLor);

            // Compound assignment samples set a first, then apply the operator, joined by "\n".
            // Here 7 with the modulus-assign operator by 2 leaves 1, and the trailing "a" shows
            // the value.
            OperatorDescriptor helpModuloAssign = new OperatorDescriptor("Modulus mit Zuweisung", "Berechnet den Rest der Division vom ersten Operanten durch den zweiten Operanten und weist das Ergebnis dem ersten Operanten zu");
            helpModuloAssign.Paragraphs.Add(new Paragraph("Beispiel", "a = 7\na {0} 2\na", "Ergebnis: 1"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorAssignModulus), helpModuloAssign);

            OperatorDescriptor helpMultAssign = new OperatorDescriptor("Multiplikation mit Zuweisung", "Multipliziert die beiden Operanten und weist das Ergebnis dem ersten Operanten zu");
            helpMultAssign.Paragraphs.Add(new Paragraph("Beispiel", "a = 7\na {0} 2", "Ergebnis: 14"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorAssignMultiply), helpMultAssign);

            OperatorDescriptor helpDivideAssign = new OperatorDescriptor("Division mit Zuweisung", "Dividiert die beiden Operanten und weist das Ergebnis dem ersten Operanten zu");
            helpDivideAssign.Paragraphs.Add(new Paragraph("Beispiel", "a = 6\na {0} 2", "Ergebnis: 3"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorAssignDivide), helpDivideAssign);

            OperatorDescriptor helpAddAssign = new OperatorDescriptor("Addition mit Zuweisung", "Addiert die beiden Operanten und weist das Ergebnis dem ersten Operanten zu");
            helpAddAssign.Paragraphs.Add(new Paragraph("Beispiel", "a = 6\na {0} 2", "Ergebnis: 8"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorAssignAdd), helpAddAssign);

            OperatorDescriptor helpSubAssign = new OperatorDescriptor("Subtraktion mit Zuweisung", "Subtrahiert die beiden Operanten und weist das Ergebnis dem ersten Operanten zu");
            helpSubAssign.Paragraphs.Add(new Paragraph("Beispiel", "a = 6\na {0} 2", "Ergebnis: 4"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorAssignSubtraction), helpSubAssign);

            // Plain assignment has no {0} placeholder in its sample: "a = 6 + 2" writes the
            // operators directly and describes the new value of a instead of a result.
            OperatorDescriptor helpAssign = new OperatorDescriptor("Zuweisung", "Weist einer Variablen einen Wert zu");
            helpAssign.Paragraphs.Add(new Paragraph("Beispiel", "a = 6 + 2", "a hat nun den Wert 8"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorAssign), helpAssign);

            // unary operators
            OperatorDescriptor helpMinus = new OperatorDescriptor("Minus", "verändert das Vorzeichen des Ausdrucks");
            // Unary samples write the operator character directly instead of using a {0}
            // placeholder. "--8" shows that applying minus twice restores 8. Like Plus, this
            // descriptor is registered for all four variants.
            helpMinus.Paragraphs.Add(new Paragraph("Beispiel", "-8", "Ergebnis: -8"));
            helpMinus.Paragraphs.Add(new Paragraph("Beispiel", "-(7 + 1)", "Ergebnis: -8"));
            helpMinus.Paragraphs.Add(new Paragraph("Beispiel", "--8", "Ergebnis: 8"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorMinus), helpMinus);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Double.OperatorMinusD), helpMinus);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Float.OperatorMinusF), helpMinus);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Int.OperatorMinusI), helpMinus);

            // Shared by four variants like Minus. The sample "+8" gives 8, showing that the
            // operator leaves the value unchanged.
            OperatorDescriptor helpPlus = new OperatorDescriptor("Positiv", "Hat keine Auswirkungen, ist nur wegen der Vollständigkeit vorhanden");
            helpPlus.Paragraphs.Add(new Paragraph("Beispiel", "+8", "Ergebnis: 8"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorPlus), helpPlus);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Double.OperatorPlusD), helpPlus);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Float.OperatorPlusF), helpPlus);
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Int.OperatorPlusI), helpPlus);

            // Registered only for the Objects variant. Negating the true comparison 1==1 gives
            // False.
            OperatorDescriptor helpNeg = new OperatorDescriptor("Negieren", "Negiert boolsche Ausdrücke");
            helpNeg.Paragraphs.Add(new Paragraph("Beispiel", "!(1==1)", "Ergebnis: False"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorNegation), helpNeg);

            // Flipping every bit of a two's complement integer gives minus the value minus one, so
            // 2 becomes -3.
            OperatorDescriptor helpCompl = new OperatorDescriptor("Komplementieren", "Komplementiert Ganzzahlige Ausdrücke, dabei werden alle Bits umgekeht.");
            helpCompl.Paragraphs.Add(new Paragraph("Beispiel", "~2", "Ergebnis: -3"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorBitwiseCompl), helpCompl);

            // The sample casts 2 to Byte. The result text carries a suffix after the number, which
            // the parser uses for the resulting value.
            OperatorDescriptor helpExplicit = new OperatorDescriptor("Explizite Umwandlung", "Wandelt Werte explizit in den angegebenen Typ um.");
            helpExplicit.Paragraphs.Add(new Paragraph("Beispiel", "(Byte)2", "Ergebnis: 2ub"));
            m_operatorDescrDict.Add(typeof(Calvitro.Parser3.Objects.OperatorExplicit), helpExplicit);
        }

        #endregion
    }
}
