using System;
using Calvitro.Common;
using System.Collections.Generic;

namespace Calvitro.Parser3
{
  /// <summary>
  /// Einstellungen des Parsers
  /// </summary>
  [Serializable]
  public class ParserSettings
  {

    /// <summary>
    /// Uebersetzer
    /// </summary>
    ITranslator m_translator;

    /// <summary>
    /// Uebersetzer
    /// </summary>
    public ITranslator Translator
    {
      // With no translator set, TranslateTo returns the text unchanged.
      get
      {
        return m_translator;
      }
      set
      {
        m_translator = value;
      }
    }

    /// <summary>
    /// Marker fuer eine Bemerkung
    /// </summary>
    String m_remarkMarker = "'";

    /// <summary>
    /// Marker fuer eine Bemerkung. Alle Text nach diesem Marker wird nicht ausgewertet. (z.B: "'")
    /// </summary>
    public string RemarkMarker
    {
      get
      {
        return m_remarkMarker;
      }
      set
      {
        m_remarkMarker = value;
      }
    }


    /// <summary>
    /// Fuehrt eine Uebersetzung des angegebenen Formeltextes durch
    /// </summary>
    /// <param name="formelText">Formeltext</param>
    /// <param name="context">Kontext fuer den Text. D.h. der Kontext wo und warum der Text verwendet wird.</param>
    /// <returns>Uebersetzung</returns>
    public string TranslateTo(string formelText, string context = "")
    {
      if (m_translator != null)
      {
        // Translation always targets "de", whatever the format provider is.
        return m_translator.TranslateTo(formelText, context, "de");
      }
      return formelText;
    }

    /// <summary>
    /// Parameter fuer Trennung
    /// </summary>
    char m_parameterSeperator = ';';

    /// <summary>
    /// Parameter fuer Trennung
    /// </summary>
    public char ParameterSeperator
    {
      get
      {
        return m_parameterSeperator;
      }
      set
      {
        m_parameterSeperator = value;
      }
    }

    /// <summary>
    /// Trenner für den Zugriff auf Werte von Objekteigenschaften
    /// </summary>
    char m_memberSeparator = '.';

    /// <summary>
    /// Trenner für den Zugriff auf Werte von Objekteigenschaften
    /// </summary>
    public char MemberSeperator
    {
      get
      {
        return m_memberSeparator;
      }
      set
      {
        m_memberSeparator = value;
      }
    }

    /// <summary>
    /// Klammer-Auf
    /// </summary>
    char m_blockopenChar = '{';

    /// <summary>
    /// Klammer-Auf fuer Bloecke
    /// </summary>
    public char BlockOpenChar
    {
      get
      {
        return m_blockopenChar;
      }
      set
      {
        m_blockopenChar = value;
      }
    }

    /// <summary>
    /// Klammer-Zu
    /// </summary>
    char m_blockCloseChar = '}';

    /// <summary>
    /// Klammer-Zu fuer Bloecke
    /// </summary>
    public char BlockCloseChar
    {
      get
      {
        return m_blockCloseChar;
      }
      set
      {
        m_blockCloseChar = value;
      }
    }


    /// <summary>
    /// Formatprovider zur Ausgabe von Dezimalzahlen
    /// </summary>
    System.IFormatProvider m_formatProvider = System.Globalization.CultureInfo.CurrentCulture;

    /// <summary>
    /// Formatprovider zur Ausgabe von Dezimalzahlen
    /// </summary>
    public System.IFormatProvider FormatProvider
    {
      get
      {
        return m_formatProvider;
      }
      set
      {
        m_formatProvider = value;
      }
    }

    /// <summary>
    /// Zeichen fuer den Praefix einer Zeichenkette
    /// </summary>
    char m_stringChar = '"';

    /// <summary>
    /// Zeichen fuer den Praefix einer Zeichenkette
    /// </summary>
    public char StringChar
    {
      get { return m_stringChar; }
      set { m_stringChar = value; }
    }

    /// <summary>
    /// Kennzeichung, dass es sich um Hexadezimalzahl handelt
    /// </summary>
    string m_hexMarker = "0x";

    /// <summary>
    /// Kennzeichung, dass es sich um Hexadezimalzahl handelt
    /// </summary>
    public string HexMarker
    {
      get { return m_hexMarker; }
      set { m_hexMarker = value; }
    }

    /// <summary>
    /// Alle Zeichen, die einen Whitepace definieren
    /// </summary>
    List<Char> m_whiteChars = new List<char>(new char[] { ' ', '\n', '\t', '\r' });

    /// <summary>
    /// Alle Zeichen, die einen Whitepace definieren
    /// </summary>
    public List<Char> WhiteChars
    {
      // The list is returned directly, so callers can add or remove whitespace characters in
      // place.
      get { return m_whiteChars; }
    }

    /// <summary>
    /// Zeichen, die in einer Zeichenkette als Suffix genutzt werden, um den
    /// DataTyp danach zu bestimmen
    /// </summary>
    Dictionary<NumberType, string> m_numberSuffixDict = new Dictionary<NumberType, string>();

    /// <summary>
    /// Zeichen, die in einer Zeichenkette als Suffix genutzt werden, um den
    /// DataTyp danach zu bestimmen
    /// </summary>
    internal Dictionary<NumberType, string> NumberSuffixDictionary
    {
      get { return m_numberSuffixDict; }
    }

    /// <summary>
    /// Zeichen, die in einer Zeichenkette zum quoting genutzt werden
    /// </summary>
    char m_stringEscapeChar = '\\';

    /// <summary>
    /// Zeichen, die in einer Zeichenkette zum quoting genutzt werden
    /// </summary>
    public char StringEscapeChar
    {
      get { return m_stringEscapeChar; }
      set { m_stringEscapeChar = value; }
    }

    /// <summary>
    /// Zusatzzeichen, die nach dem Escapezeichen eine besondere Bedeutung hat
    /// </summary>
    Dictionary<char, string> m_stringEscapeReplaces = new Dictionary<char, string>();

    /// <summary>
    /// Zusatzzeichen, die zum Uebergehen des nächsten Escape-Verhaltens
    /// </summary>
    char m_stringIgnoreEscapeChar = '@';

    /// <summary>
    /// Zusatzzeichen, die zum Uebergehen des nächsten Escape-Verhaltens
    /// </summary>
    public char StringIgnoreEscapeChar
    {
      get { return m_stringIgnoreEscapeChar; }
      set { m_stringIgnoreEscapeChar = value; }
    }

    /// <summary>
    ///  Vergleichsverhalten von Strings
    /// </summary>
    StringComparison m_stringComparison;

    /// <summary>
    ///  Vergleichsverhalten von Strings
    /// </summary>
    public StringComparison StringComparison
    {
      get { return m_stringComparison; }
      set { m_stringComparison = value; }
    }

    /// <summary>
    /// Initialisierung
    /// </summary>
    public ParserSettings()
    {
      // The default suffixes are unique. Longer suffixes such as "ul" and "us" begin with the
      // letter of a shorter one ("u").
      this.m_numberSuffixDict.Add(NumberType.Byte, "ub");
      this.m_numberSuffixDict.Add(NumberType.SByte, "sb");

      this.m_numberSuffixDict.Add(NumberType.Short, "s");
      this.m_numberSuffixDict.Add(NumberType.UShort, "us");

      this.m_numberSuffixDict.Add(NumberType.Int, "i");
      this.m_numberSuffixDict.Add(NumberType.UInt, "u");

      this.m_numberSuffixDict.Add(NumberType.Long, "l");
      this.m_numberSuffixDict.Add(NumberType.ULong, "ul");

      this.m_numberSuffixDict.Add(NumberType.Float, "f");
      this.m_numberSuffixDict.Add(NumberType.Double, "d");
      this.m_numberSuffixDict.Add(NumberType.Decimal, "m");

      // Maps the character after the escape char to its replacement, e.g. backslash-n becomes a
      // newline.
      this.m_stringEscapeReplaces.Add('n', "\n");
      this.m_stringEscapeReplaces.Add('t', "\t");
      this.m_stringEscapeReplaces.Add('r', "\r");
    }

    /// <summary>
    /// Gibt das Zeichen fuer den gegebenen Datentyp zurueck.
    /// </summary>
    /// <param name="type">Typ</param>
    /// <returns>Zeichen fuer den Numerischen Datentyp</returns>
    public string GetNumberSuffix(NumberType type)
    {
      // NoNumber and types with no entry return "", meaning no suffix.
      if (type != NumberType.NoNumber && this.m_numberSuffixDict.ContainsKey(type))
      {
        return this.m_numberSuffixDict[type];
      }
      else
      {
        return "";
      }
    }

    /// <summary>
    /// Setzt das Zeichen fuer den gegebenen Datentyp.
    /// </summary>
    /// <param name="type">Typ</param>
    /// <param name="suffix">Zeichen fuer den Numerischen Datentyp</param>
    public void SetNumberSuffix(NumberType type, string suffix)
    {
      // Requests for NoNumber are ignored silently, so NoNumber never gets a suffix.
      if (type == NumberType.NoNumber)
      {
        return;
      }
      if (type == NumberType.Byte
        || type == NumberType.SByte
        || type == NumberType.Short
        || type == NumberType.UShort
        || type == NumberType.Int
        || type == NumberType.UInt
        || type == NumberType.Long
        || type == NumberType.ULong)
      {
        // Integer suffixes must not start with a-f or A-F, since after a hex marker those letters
        // would read as hex digits. Example: "0x1b" would be ambiguous.
        if (suffix.Length > 0)
        {
          if ((suffix[0] >= 'A' && suffix[0] <= 'F') ||
              (suffix[0] >= 'a' && suffix[0] <= 'f'))
          {
            throw new Exception("Ein Suffix für Ganzzahlen darf nicht mit den Buchstaben von A bis F beginnen");
          }
        }
      }
      // An empty suffix is allowed and removes the marking for that type. A null suffix throws a
      // NullReferenceException when Length is read.
      if (suffix.Length > 0 && !Char.IsLetter(suffix[0]))
      {
        throw new Exception("Ein Suffix muss mit einem Buchstaben beginnen");
      }
      // Replaces any existing entry, so the latest call wins.
      if (this.m_numberSuffixDict.ContainsKey(type))
      {
        this.m_numberSuffixDict.Remove(type);
      }
      this.m_numberSuffixDict.Add(type, suffix);
    }

    /// <summary>
    /// Erstellt eine Kopie der Einstellungen
    /// </summary>
    /// <returns>Klon der Einstellungen</returns>
    public ParserSettings Clone()
    {
      // Scalar settings are copied, and the suffix map, the escape map and the whitespace list are
      // copied into new collections, so changing them in one object does not change the other.
      return new ParserSettings
      {
        m_blockCloseChar = this.m_blockCloseChar,
        m_blockopenChar = this.m_blockopenChar,
        m_formatProvider = this.m_formatProvider,
        m_hexMarker = this.m_hexMarker,
        m_memberSeparator = this.m_memberSeparator,
        m_numberSuffixDict = new Dictionary<NumberType, string>(this.m_numberSuffixDict),
        m_parameterSeperator = this.m_parameterSeperator,
        m_remarkMarker = this.m_remarkMarker,
        m_stringChar = this.m_stringChar,
        m_stringComparison = this.m_stringComparison,
        m_stringEscapeChar = this.m_stringEscapeChar,
        m_stringEscapeReplaces = new Dictionary<char, string>(this.m_stringEscapeReplaces),
        m_stringIgnoreEscapeChar = this.m_stringIgnoreEscapeChar,
        m_translator = this.m_translator,
        m_whiteChars = new List<char>(this.m_whiteChars)
      };
    }

    /// <summary>
    /// Ersetzungen fuer Zeichen nach dem Escapezeichen
    /// </summary>
    internal Dictionary<char, string> StringExcapeReplaces
    {
      get { return m_stringEscapeReplaces; }
    }
  }
}
