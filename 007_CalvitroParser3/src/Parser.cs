using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Calvitro.Parser3
{
  /// <summary>
  /// Parser fuer Ausdruecke.
  /// </summary>
  public class Parser
  {
    /// <summary>
    /// Creator types are stored rather than instances; GetCreators builds fresh instances for each
    /// call with the current variable list.
    /// </summary>
    List<Type> m_expressionCreators = new List<Type>();
    /// <summary>
    /// Types derived from ExpressionCreatorObjectExtender go here and are created with a base
    /// expression by GetCreatorExtender.
    /// </summary>
    List<Type> m_expressionCreatorsObjectExtender = new List<Type>();
    List<IOperatorBinary> m_opertorsBinary = new List<IOperatorBinary>();
    List<IOperatorUnary> m_opertorsUnary = new List<IOperatorUnary>();
    List<IVariable> m_variables = new List<IVariable>();
    Dictionary<IVariable, string> m_variableDescrDict = new Dictionary<IVariable, string>();
    List<IConstant> m_constants = new List<IConstant>();
    Dictionary<IConstant, string> m_constantDescrDict = new Dictionary<IConstant, string>();
    List<IParserFunction> m_functions = new List<IParserFunction>();
    Dictionary<IParserFunction, GetFunctionDescriptorCallback> m_functionDescrDict = new Dictionary<IParserFunction, GetFunctionDescriptorCallback>();

    ParserSettings m_parserSetting = new ParserSettings();
    ITypeFilter m_typeFilter;

    /// <summary>
    /// Einstellungen fuer den Parser
    /// </summary>
    public ParserSettings Setting
    {
      get { return m_parserSetting; }
      set { m_parserSetting = value; }
    }

    /// <summary>
    /// Filter fuer Datentypen
    /// </summary>
    public ITypeFilter TypeFilter
    {
      get { return m_typeFilter; }
      set { m_typeFilter = value; }
    }


    /// <summary>
    /// Gibt alle Schluesselwoerter
    /// zurueck.
    /// </summary>
    public IEnumerable<string> KeyWords
    {
      // Collects creator keywords without duplicates, then binary and unary operator names that
      // start with a letter, since only those can clash with identifiers. Operator names are not
      // de-duplicated.
      get
      {
        List<string> keyWords = new List<string>();
        // Creators are built with an empty variable list just to read their keywords.
        foreach (ExpressionCreator creator in this.GetCreators(new List<IVariable>()))
        {
          if (creator.Keywords != null)
          {
            foreach (string keyWord in creator.Keywords)
            {
              if (!keyWords.Contains(keyWord))
              {
                keyWords.Add(keyWord);
              }
            }
          }
        }
        foreach (IOperatorBinary op in this.m_opertorsBinary)
        {
          if (op.Name.Length > 0 && Char.IsLetter(op.Name[0]))
          {
            keyWords.Add(op.Name);
          }
        }
        foreach (IOperatorUnary op in this.m_opertorsUnary)
        {
          // Unary operators are named through ToString, not through a Name property.
          string opName = op.ToString();
          if (opName.Length > 0 && Char.IsLetter(opName[0]))
          {
            keyWords.Add(opName);
          }
        }
        return keyWords;
      }
    }

    /// <summary>
    /// Anzahl der zugewiesenen Expression-Erzeuger
    /// </summary>
    public int ExpressionCreatorsCount
    {
      get { return this.m_expressionCreators.Count; }
    }

    /// <summary>
    /// Interierer ueber die zugewiesenen Expression-Erzeuger
    /// </summary>
    public IEnumerable<Type> ExpressionCreators
    {
      get { return this.m_expressionCreators; }
    }

    /// <summary>
    /// Anzahl der binaeren Operatoren
    /// </summary>
    public int OperatorsBinaryCount
    {
      get { return this.m_opertorsBinary.Count; }
    }

    /// <summary>
    /// Alle bekannten Operatoren fuer
    /// binaere Operationen
    /// </summary>
    public IEnumerable<IOperatorBinary> OperatorsBinary
    {
      get { return m_opertorsBinary; }
    }

    /// <summary>
    /// Anzahl der unaeren Operatoren
    /// </summary>
    public int OperatorsUnaryCount
    {
      get { return m_opertorsUnary.Count; }
    }

    /// <summary>
    /// Interierer ueber eie unaeren Operatoren
    /// </summary>
    public IEnumerable<IOperatorUnary> OperatorsUnary
    {
      get { return m_opertorsUnary; }
    }

    /// <summary>
    /// Anzahl der zugewiesenen Variablen
    /// </summary>
    public int VariablesCount
    {
      get { return m_variables.Count; }
    }

    /// <summary>
    /// Interierer ueber die eingetragenen Variablen
    /// </summary>
    public IEnumerable<IVariable> Variables
    {
      get { return this.m_variables; }
    }

    /// <summary>
    /// Anzahl der eingetragenen Konstanten
    /// </summary>
    public int ConstantsCount
    {
      get { return this.m_constants.Count; }
    }

    /// <summary>
    /// Interierer ueber die eingetragenen Konstanten
    /// </summary>
    public IEnumerable<IConstant> Constants
    {
      get { return this.m_constants; }
    }

    /// <summary>
    /// Anzahl der eingetragenen Funktionen
    /// </summary>
    public int FunctionsCount
    {
      get { return this.m_functions.Count; }
    }

    /// <summary>
    /// Interierer ueber die eingetragenen Funktionen
    /// </summary>
    public IEnumerable<IParserFunction> Functions
    {
      get { return this.m_functions; }
    }

    /// <summary>
    /// Ermittelt alle Expression-Erzeuger, die bekannt sind
    /// </summary>
    /// <param name="variables">Liste der bekannten Variabelen</param>
    /// <returns>Liste alle Expression-Erzeuger</returns>
    public ExpressionCreator[] GetCreators(IList<IVariable> variables)
    {
      // A null variable list becomes an empty list so creator constructors never receive null.
      if (variables == null)
      {
        variables = new List<IVariable>(0);
      }
      ExpressionCreator[] creators = new ExpressionCreator[this.m_expressionCreators.Count];
      int index = 0;
      foreach (Type creatorType in m_expressionCreators)
      {
        // Needs a constructor (Parser, IList<IVariable>); if the created object is not an
        // ExpressionCreator, "as" leaves a null entry in the array.
        creators[index] = Activator.CreateInstance(
          creatorType,
          this,
          variables) as ExpressionCreator;
        index++;
      }
      return creators;
    }


    /// <summary>
    /// Creates one instance of every extender type, each with a constructor (IExpression, Parser,
    /// IList&lt;IVariable&gt;).
    /// </summary>
    public ExpressionCreatorObjectExtender[] GetCreatorExtender(IExpression baseExpression, IList<IVariable> variables)
    {
      ExpressionCreatorObjectExtender[] creators = new ExpressionCreatorObjectExtender[this.m_expressionCreatorsObjectExtender.Count];
      int index = 0;
      foreach (Type creatorType in m_expressionCreatorsObjectExtender)
      {
        creators[index] = Activator.CreateInstance(
          creatorType,
          baseExpression,
          this,
          variables) as ExpressionCreatorObjectExtender;
        index++;
      }
      return creators;
    }

    /// <summary>
    /// Fuegt einen zusaetzlichen Expression-Erzeuger ein
    /// der zum Erkennen einer Expression genutzt wird.
    /// </summary>
    /// <param name="creatorType">Neuer Expression Creator</param>
    /// <remarks>
    /// Der Typ muss von ExpressionCreator abgeleitet sein und einen
    /// Konstruktor mit den Parametern Parser und IList&lt;IVariable&gt; besitzen.
    /// </remarks>
    public virtual void AddExpressionCreator(Type creatorType)
    {
      // Extenders pass this check as well, so this test must come before the split below.
      if (!typeof(ExpressionCreator).IsAssignableFrom(creatorType))
      {
        throw new ArgumentException("Der angegebene Typ ist kein ExpressionCreator");
      }
      if (typeof(ExpressionCreatorObjectExtender).IsAssignableFrom(creatorType))
      {
        this.m_expressionCreatorsObjectExtender.Add(creatorType);
      }
      else
      {
        this.m_expressionCreators.Add(creatorType);
      }
    }

    /// <summary>
    /// Fuegt einen binaeren Operator ein.
    /// </summary>
    public virtual void AddOperator(IOperatorBinary op)
    {
      this.m_opertorsBinary.Add(op);
    }

    /// <summary>
    /// Fuegt einen binaeren Operator ein.
    /// </summary>
    /// <param name="op">Operator, der eingetragen werden soll.</param>
    /// <param name="descriptor">Beschreibung des Operators</param>
    public void AddOperator(IOperatorBinary op, IOperatorDescriptor descriptor)
    {
      this.AddOperator(op);
      if (descriptor != null)
      {
        // Descriptors are registered by operator type, so two instances of the same operator type
        // share one description.
        HelpDescriptionProvider.RegisterOperator(op.GetType(), descriptor);
      }
    }

    /// <summary>
    /// Fuegt einen unaeren Operator ein.
    /// </summary>
    public virtual void AddOperator(IOperatorUnary op)
    {
      this.m_opertorsUnary.Add(op);
    }

    /// <summary>
    /// Fuegt einen unaeren Operator ein.
    /// </summary>
    /// <param name="op">Operator, der eingetragen werden soll.</param>
    /// <param name="descriptor">Beschreibung des Operators</param>
    public void AddOperator(IOperatorUnary op, IOperatorDescriptor descriptor)
    {
      this.AddOperator(op);
      if (descriptor != null)
      {
        HelpDescriptionProvider.RegisterOperator(op.GetType(), descriptor);
      }
    }

    /// <summary>
    /// Fuegt eine Funktion ein.
    /// </summary>
    /// <param name="function">Funktionsobjekt</param>
    /// <param name="descriptorCallback">Erzeugen eines Descriptors fuer eine Funkton</param>
    public virtual void AddFunction(IParserFunction function, GetFunctionDescriptorCallback descriptorCallback)
    {
      // The function list accepts duplicates, while the descriptor map keeps only the latest
      // callback per function.
      this.m_functions.Add(function);
      if (m_functionDescrDict.ContainsKey(function))
      {
        m_functionDescrDict[function] = descriptorCallback;
      }
      else
      {
        m_functionDescrDict.Add(function, descriptorCallback);
      }
    }

    /// <summary>
    /// Delegat zum Ermitteln der Beschreibung der Funktion
    /// </summary>
    /// <param name="functionName">Funktionsname</param>
    /// <param name="settings">Einstellungen fuer den Parser</param>
    /// <returns>Beschreibung der Funktion</returns>
    public delegate IHelpDescriptor GetFunctionDescriptorCallback(string functionName, ParserSettings settings);

    /// <summary>
    /// Ermittelt die Funktionsbeschreibung
    /// </summary>
    /// <param name="function">Funktion</param>
    /// <param name="setting">einstellungen fuer den Parser</param>
    /// <returns>Beschreibung der Funktion</returns>
    public IHelpDescriptor GetFunctionDescriptor(IParserFunction function, ParserSettings setting)
    {
      GetFunctionDescriptorCallback getDescriptorCallback;
      if (m_functionDescrDict.TryGetValue(function, out getDescriptorCallback))
      {
        // The callback receives the function name translated by the given settings, but always
        // this parser's own settings as its second argument.
        return getDescriptorCallback(
          setting.TranslateTo(function.Name, ""),
          this.m_parserSetting);
      }
      else
      {
        // Unknown functions get a placeholder descriptor instead of an exception.
        return new HelpDescriptor(
          "leer",
          new string[0],
          "unbekannt",
          null);
      }
    }

    /// <summary>
    /// Fuegt eine neue Variable hinzu.
    /// </summary>
    /// <param name="name">Name
    /// </param>
    /// <param name="value">Wert</param>
    /// <param name="typeOfConstant">Type der Variablen</param>
    /// <param name="description">Beschreibung</param>
    public virtual IVariable AddVariable(string name, object value, Type typeOfConstant, string description)
    {
      // Builds Variable<typeOfConstant> through reflection; the value must fit a constructor
      // (string, object) of that generic type.
      IVariable variable = Activator.CreateInstance(
        typeof(Variable<>).MakeGenericType(new Type[] { typeOfConstant }), 
        name,
        value) as IVariable;
      this.AddVariable(variable, description);
      return variable;
    }

    /// <summary>
    /// Fuegt eine neue Variable hinzu.
    /// </summary>
    /// <param name="name">Name</param>
    /// <param name="value">Wert</param>
    /// <param name="description">Beschreibung</param>
    public virtual IVariable AddVariable<T>(string name, T value, string description)
    {
      Variable<T> variable = new Variable<T>(name);
      variable.Value = value;
      this.AddVariable(variable, description);
      return variable;
    }

    /// <summary>
    /// Fuegt eine vollstaendig instanzierte Variable ein.
    /// </summary>
    /// <param name="variable">Variable</param>
    /// <param name="description">Beschreibung</param>
    public virtual void AddVariable(IVariable variable, string description)
    {
      // Rejects names with invalid characters and names already used by a keyword, an operator, a
      // variable or a constant.
      if (!this.IsNameValid(variable.Name, true))
      {
        throw new Exception("Der Name der Variablen ist nicht gültig, "
          + "eventuell existiert schon ein Eintrag mit diesem Namen");
      }
      this.m_variables.Add(variable);
      // Null or empty descriptions are not stored; GetVariableDescription then returns an empty
      // string.
      if (!String.IsNullOrEmpty(description))
      {
        if (m_variableDescrDict.ContainsKey(variable))
        {
          m_variableDescrDict[variable] = description;
        }
        else
        {
          m_variableDescrDict.Add(variable, description);
        }
      }
    }

    public string GetVariableDescription(IVariable variable)
    {
      string description;
      if (m_variableDescrDict.TryGetValue(variable, out description))
      {
        return description;
      }
      else
      {
        return String.Empty;
      }
    }

    /// <summary>
    /// Entfernt eine Variable aus der Variablendatenbank
    /// </summary>
    /// <param name="variable">Variable</param>
    /// <returns>Gibt an, ob die Variable enthalten war</returns>
    public virtual bool RemoveVariable(IVariable variable)
    {
      // Any stored description is kept after removal.
      return this.m_variables.Remove(variable);
    }

    /// <summary>
    /// Entfernt alle Variablen.
    /// </summary>
    public void ClearVariables()
    {
      // Clears only the list; descriptions stay in the map.
      this.m_variables.Clear();
    }

    /// <summary>
    /// Fuegt eine neue Konstante hinzu.
    /// </summary>
    /// <param name="name">Name
    /// </param>
    /// <param name="value">Wert</param>
    /// <param name="typeOfConstant">Type der Konstanten</param>
    /// <param name="description">Beschreibung</param>
    public virtual IConstant AddConstant(string name, object value, Type typeOfConstant, string description)
    {
      // Same reflection pattern as AddVariable, using Constant<typeOfConstant>.
      IConstant constant = Activator.CreateInstance(
        typeof(Constant<>).MakeGenericType(new Type[] { typeOfConstant }),
        name,
        value) as IConstant;
      this.AddConstant(constant, description);
      return constant;
    }

    /// <summary>
    /// Fuegt eine neue Konstante hinzu.
    /// </summary>
    /// <param name="name">Name</param>
    /// <param name="value">Wert</param>
    /// <param name="constantMode">Art der Konstanten. (wie die Konstante berechnet werden soll)</param>
    /// <param name="description">Beschreibung</param>
    public virtual IConstant AddConstant<T>(string name, T value, ConstantMode constantMode, string description)
    {
      Constant<T> constant = new Constant<T>(name, value, constantMode);
      this.AddConstant(constant, description);
      return constant;
    }

    /// <summary>
    /// Fuegt eine vollstaendig instanzierte Konstante ein.
    /// </summary>
    /// <param name="constant">Konstante</param>
    /// <param name="description">Beschreibung</param>
    public virtual void AddConstant(IConstant constant, string description)
    {
      if (!this.IsNameValid(constant.Name, true))
      {
        throw new Exception("Der Name der Konstanten ist nicht gültig, "
          + "eventuell existiert schon ein Eintrag mit diesem Namen");
      }
      this.m_constants.Add(constant);
      if (!String.IsNullOrEmpty(description))
      {
        if (m_constantDescrDict.ContainsKey(constant))
        {
          m_constantDescrDict[constant] = description;
        }
        else
        {
          m_constantDescrDict.Add(constant, description);
        }
      }
    }

    public string GetConstantDescription(IConstant constant)
    {
      string description;
      if (m_constantDescrDict.TryGetValue(constant, out description))
      {
        return description;
      }
      else
      {
        return String.Empty;
      }
    }




    /// <summary>
    /// Entfernt eine Konstante aus der Konstantendatenbank
    /// </summary>
    /// <param name="constant">Konstante</param>
    /// <returns>Gibt an, ob die Konstante enthalten war</returns>
    public virtual bool RemoveConstant(IConstant constant)
    {
      // Removes only the list entry; any description remains in the map.
      return this.m_constants.Remove(constant);
    }

    /// <summary>
    /// Entfernt alle Konstanten.
    /// </summary>
    public void ClearConstants()
    {
      this.m_constants.Clear();
    }

    /// <summary>
    /// Prueft, ob eine Konstante vorhanden ist.
    /// </summary>
    /// <param name="name">Name der gesuchten Konstanten</param>
    /// <returns>Einstellung, ob die Konstante eingetragen ist.</returns>
    public bool ContainsConstant(string name)
    {
      foreach (IConstant constant in this.m_constants)
      {
        // Comparison follows the current settings, so under a case-insensitive setting "PI"
        // matches "pi".
        if (String.Equals(name, constant.Name, this.m_parserSetting.StringComparison))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Ermittelt den Wert der Konstanten, wenn diese vorhanden ist.
    /// </summary>
    /// <param name="name">Name der Konstanten</param>
    /// <param name="expressionExecuter">Ausfuehrungsumgebung fuer die Berechnung</param>
    /// <returns>Wert der Konstante</returns>
    public object GetConstantValue(string name, IExpressionExecuter expressionExecuter)
    {
      foreach (IConstant constant in this.m_constants)
      {
        if (String.Equals(name, constant.Name, this.m_parserSetting.StringComparison))
        {
          return constant.Execute(expressionExecuter);
        }
      }
      // Null means either no such constant or a constant whose value is null.
      return null;
    }

    /// <summary>
    /// Entfernt eine Konstante.
    /// </summary>
    /// <param name="name">Name</param>
    /// <returns>Gibt an, ob die Konstante enthalten war</returns>
    public virtual bool RemoveConstant(string name)
    {
      // Removes only the first match.
      for (int i = 0; i < this.m_constants.Count; i++)
      {
        if (String.Equals(this.m_constants[i].Name, name, this.m_parserSetting.StringComparison))
        {
          this.m_constants.RemoveAt(i);
          return true;
        }
      }
      return false;
    }


    /// <summary>
    /// Prueft, ob der angegebene Name gueltig ist
    /// </summary>
    /// <param name="name">Name der Prueft wird</param>
    /// <param name="newEntity">Gibt an, ob es sich hierbei um einen neuen Eintrag handelt</param>
    /// <returns>Ergebnis</returns>
    public bool IsNameValid(string name, bool newEntity)
    {
      // With newEntity false only the syntax is checked; with true the name must also be unused.
      if (!IsNameValid(name))
      {
        return false;
      }
      if (newEntity)
      {
        if (this.NameAlreadyExists(name))
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Prueft, ob der angegebene Name gueltig ist
    /// </summary>
    /// <param name="name">Name der Prueft wird</param>
    /// <remarks>Der Name muss mindestens ein Zeichen enthalten.
    /// Das erste Zeichen muss ein Buchstabe oder ein Unterstrich sein
    /// Die Folgenden Zeichen muessen Buchstaben, Ziffen oder Unterstriche sein</remarks>
    /// <returns>Ergebnis</returns>
    public static bool IsNameValid(string name)
    {
      // Names must match [letter or _][letter, digit or _]*; the letter and digit tests accept
      // Unicode letters and digits.
      if (String.IsNullOrEmpty(name))
      {
        return false;
      }
      bool firstChar = true;
      foreach (char ch in name)
      {
        if (!IsValidNameChar(ch, firstChar))
        {
          return false;
        }
        firstChar = false;
      }
      return true;
    }

    /// <summary>
    /// Ermittelt einen gueltigen Namen
    /// </summary>
    /// <param name="name">Vorgabe des Namens</param>
    /// <remarks>Der Name muss mindestens ein Zeichen enthalten.
    /// Das erste Zeichen muss ein Buchstabe oder ein Unterstrich sein
    /// Die Folgenden Zeichen muessen Buchstaben, Ziffen oder Unterstriche sein.
    /// Ungueltige Zeichen werden durch Unterstrich ersetzt</remarks>
    /// <returns>Gueltiger Name</returns>
    public static string CreateValidName(string name)
    {
      // Keeps the length and replaces each invalid character with '_'. Example: "1a-b" becomes
      // "_a_b".
      if (String.IsNullOrEmpty(name))
      {
        throw new ArgumentException("Der Name muss mindestens ein Zeichen enthalten");
      }
      StringBuilder sb = new StringBuilder();
      bool firstChar = true;
      foreach (char ch in name)
      {
        if (IsValidNameChar(ch, firstChar))
        {
          sb.Append(ch);
        }
        else
        {
          sb.Append('_');
        }
        firstChar = false;
      }
      return sb.ToString();
    }

    /// <summary>
    /// Prueft, ob das Zeichen, fuer einen gueltigen Namen in Frage kommt.
    /// </summary>
    /// <param name="c">Zu pruefendes Zeichen</param>
    /// <param name="firstChar">Gibt an, ob es sich um das erste Zeichen des Namens handelt</param>
    /// <returns>Ergebnis</returns>
    private static bool IsValidNameChar(char c, bool firstChar)
    {
      if (firstChar)
      {
        return (Char.IsLetter(c) || c == '_');
      }
      else
      {
        return (Char.IsLetterOrDigit(c) || c == '_');
      }
    }

    /// <summary>
    /// Prueft, ob die Bezeichnung als Name schon vergeben ist.
    /// </summary>
    /// <param name="name">Zu pruefender Name</param>
    /// <returns>Ergebnis: true: ja es existiert schon
    /// false: nein, die Bezeichnung ist noch nicht vergeben</returns>
    public bool NameAlreadyExists(string name)
    {
      // Checks keywords, variables and constants, but not function names.
      foreach (string keyWord in this.KeyWords)
      {
        if (String.Equals(keyWord, name, this.m_parserSetting.StringComparison))
        {
          return true;
        }
      }
      foreach (IVariable variable in this.m_variables)
      {
        if (String.Equals(variable.Name, name, this.m_parserSetting.StringComparison))
        {
          return true;
        }
      }
      foreach (IConstant constant in this.m_constants)
      {
        if (String.Equals(constant.Name, name, this.m_parserSetting.StringComparison))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Ermittelt einen Namen, der noch nicht vorkommt.
    /// </summary>
    /// <param name="name">Name</param>
    /// <returns>Name, der noch nicht vorkommt.</returns>
    public string GetNextFreeName(string name)
    {
      // Only the syntax of the base name is checked, so an already used name is allowed as the
      // starting point.
      if (!this.IsNameValid(name, false))
      {
        throw new Exception("Ungültiger Name: " + name);
      }
      string curName = name;
      int index = 0;
      // Returns the name itself when it is free; otherwise appends "_1", "_2" and so on. Example:
      // "x" taken gives "x_1".
      while (!this.IsNameValid(curName, true))
      {
        index++;
        curName = String.Format("{0}_{1}", name, index);
      }
      return curName;
    }

    /// <summary>
    /// Ermittelt einen Namen, der noch nicht vorkommt.
    /// </summary>
    /// <param name="name">Name</param>
    /// <param name="startIndex">Erste zu pruefende Nummer</param>
    /// <returns>Name, der noch nicht vorkommt.</returns>
    public string GetNextFreeNumericName(string name, int startIndex)
    {
      if (!this.IsNameValid(name, false))
      {
        throw new Exception("Ungültiger Name: " + name);
      }
      string curName;
      // Always appends a number, even when the plain name is free. Example: "A" gives "A1", or
      // "A2" if "A1" is taken. The loop stops only once a name is free.
      do
      {
        curName = String.Format("{0}{1}", name, startIndex);
        startIndex++;
      }
      while (!this.IsNameValid(curName, true));
      return curName;
    }

    /// <summary>
    /// Ermittelt einen Namen, der noch nicht vorkommt.
    /// </summary>
    /// <param name="name">Name</param>
    /// <returns>Name, der noch nicht vorkommt.</returns>
    public string GetNextFreeNumericName(string name)
    {
      return this.GetNextFreeNumericName(name, 1);
    }

    /// <summary>
    /// Loest eine Formel auf.
    /// </summary>
    /// <param name="formel">Wert der Formel</param>
    /// <param name="expressionExecuter">Ausfuehrungsumgebung fuer die Berechnung</param>
    /// <returns>Wert der Formel</returns>
    public object Solve(string formel, IExpressionExecuter expressionExecuter)
    {
      return Solver.Solve(formel, this, expressionExecuter);
    }

    /// <summary>
    /// Erzeuge eine Kopie des Parsers
    /// </summary>
    /// <returns>Kopie des Parsers</returns>
    public virtual Parser Clone()
    {
      // Shallow copy: the lists are new, but operators, functions, variables and constants are
      // shared instances, so a change to a shared variable's value shows in both parsers.
      Parser clone = new Parser();
      clone.m_constants.AddRange(this.m_constants);
      foreach (KeyValuePair<IConstant, String> description in this.m_constantDescrDict)
      {
        clone.m_constantDescrDict.Add(description.Key, description.Value);
      }
      clone.m_expressionCreators.AddRange(this.m_expressionCreators);
      clone.m_expressionCreatorsObjectExtender.AddRange(this.m_expressionCreatorsObjectExtender);
      clone.m_functions.AddRange(this.m_functions);
      foreach (KeyValuePair<IParserFunction, GetFunctionDescriptorCallback> descriptionCallback in this.m_functionDescrDict)
      {
        clone.m_functionDescrDict.Add(descriptionCallback.Key, descriptionCallback.Value);
      }
      clone.m_opertorsBinary.AddRange(this.m_opertorsBinary);
      clone.m_opertorsUnary.AddRange(this.m_opertorsUnary);
      // The settings are cloned, yet the cloned settings still share their suffix map, escape map
      // and whitespace list with the original.
      clone.m_parserSetting = this.m_parserSetting.Clone();
      clone.m_typeFilter = this.m_typeFilter;
      clone.m_variables.AddRange(this.m_variables);
      foreach (KeyValuePair<IVariable, String> description in this.m_variableDescrDict)
      {
        clone.m_variableDescrDict.Add(description.Key, description.Value);
      }
      return clone;
    }
  }
}
