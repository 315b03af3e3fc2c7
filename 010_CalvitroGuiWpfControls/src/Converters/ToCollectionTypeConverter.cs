/*
 * Base for converters that turn a collection of T into one line of text and back, with subclasses
 * supplying each item's text, the selectable items, item equality and the collection factory.
 * Writing reduces each item to its text, groups texts containing a number by the part before and
 * after the first digit run, and folds consecutive numbers into ranges, with texts without digits
 * following in sorted order. Reading splits on ';' and '-' and picks matching entries from the
 * possible items instead of creating new ones, so text naming no possible item is dropped
 * silently.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Calvitro.Gui.Wpf.Controls.Converters
{
  /// <summary>
  /// base class for collections that work with a single TypeConverter
  /// for the collection item type.
  /// </summary>
  public abstract class ToCollectionTypeConverter<T>
    : TypeConverter
  {
    /// <summary>
    /// Splits a text at its first digit run, e.g. "Item 12b3" gives prefix "Item ", number 12 and
    /// suffix "b3". Only a text without any digit fails to match, and a digit run beyond int range
    /// makes the later int.Parse throw.
    /// </summary>
    private static readonly Regex m_regNumber = new Regex(@"\s*(\D*)(\d+)(.*)", RegexOptions.Compiled);

    protected abstract string ItemToString(ITypeDescriptorContext context, CultureInfo culture, T item);
    protected abstract IEnumerable<T> GetPossibleItems(ITypeDescriptorContext context, CultureInfo culture);
    protected abstract bool ItemsEquals(T x, T y);
    protected abstract IList<T> CreateNewCollection(ITypeDescriptorContext context);

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(string))
        return true;
      return base.CanConvertTo(context, destinationType);
    }

    // cast from this to string
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
    {
      if (destinationType == typeof(string) && value is IEnumerable<T>)
        return ConvertToString((value as IEnumerable<T>), ItemToString, context, culture);
      return base.ConvertTo(context, culture, value, destinationType);
    }

    /// <summary>
    /// glued together string of all elements from T, separated by "; ";
    /// consecutive numbers with the same prefix and suffix are combined to a range
    /// example:
    /// * 1-4; 7; 9
    /// </summary>
    public static string ConvertToString(IEnumerable<T> collection, Func<ITypeDescriptorContext, CultureInfo, T, string> itemToString, ITypeDescriptorContext context, CultureInfo culture)
    {
      // Numbered texts are deduplicated on prefix, number and suffix, so two items with the same
      // text appear once; texts without digits keep their duplicates.
      List<PräSuffixNumber> präSufNums = new List<PräSuffixNumber>();
      List<string> strings = new List<string>();

      foreach (var item in collection)
      {
        if (item == null)
          continue;
        var str = itemToString(context, culture, item);
        if (str == null)
          continue;
        var match = m_regNumber.Match(str);
        if (!match.Success)
        {
          strings.Add(str);
          continue;
        }
        PräSuffixNumber präSufNum = new PräSuffixNumber(match.Groups[1].Value, int.Parse(match.Groups[2].Value), match.Groups[3].Value);
        if (!präSufNums.Contains(präSufNum))
          präSufNums.Add(präSufNum);
      }

      StringBuilder str2 = new StringBuilder();
      if (präSufNums.Count > 0)
      {
        // Sorting by prefix, then suffix, then number puts each group of equal fixes together in
        // ascending order, which the run detection below relies on.
        präSufNums.Sort();
        // last is the first element of the current run and first holds the number of its latest
        // element, so a run prints as last to first; e.g. 1, 2, 3, 4, 7, 9 gives runs 1-4, 7 and 9
        // and the text "1-4; 7; 9".
        PräSuffixNumber last = null;
        int first = 0;
        foreach (var präSufNum in präSufNums)
        {
          if (last != null)
          {
            // A run ends when the fixes change or the number is not exactly one above the previous
            // one; since duplicates were removed, equal numbers cannot follow each other.
            if (!PräSuffixNumber.SameFixes(last, präSufNum) || first + 1 != präSufNum.Number)
            {
              if (str2.Length > 0)
                str2.Append("; ");
              // Both range ends repeat prefix and suffix, e.g. "A1-A3", which is the form
              // ConvertFromString reads back.
              if (first != last.Number)
                str2.Append($"{last.Präfix}{last.Number}{last.Suffix}-{last.Präfix}{first}{last.Suffix}");
              else
                str2.Append($"{last.Präfix}{last.Number}{last.Suffix}");
              last = präSufNum;
            }
          }
          else
            last = präSufNum;
          first = präSufNum.Number;
        }
        if (last != null)
        {
          if (str2.Length > 0)
            str2.Append("; ");
          if (first != last.Number)
            str2.Append($"{last.Präfix}{last.Number}{last.Suffix}-{last.Präfix}{first}{last.Suffix}");
          else
            str2.Append($"{last.Präfix}{last.Number}{last.Suffix}");
        }
      }
      if (strings.Count > 0)
      {
        strings.Sort();
        foreach (var str in strings)
        {
          if (str2.Length > 0)
            str2.Append("; ");
          str2.Append(str);
        }
      }

      return str2.ToString();
    }

    /// <summary>
    /// Parsed form of one text, used for deduplication (Equals and GetHashCode agree on all three
    /// fields) and for ordering.
    /// </summary>
    private sealed class PräSuffixNumber : IComparable<PräSuffixNumber>
    {
      private readonly int m_number;
      private readonly int m_hashCode;
      private readonly string m_präfix;
      private readonly string m_suffix;

      public int Number => m_number;
      public string Präfix => m_präfix;
      public string Suffix => m_suffix;

      public static bool SameFixes(PräSuffixNumber psN1, PräSuffixNumber psN2)
      {
        return string.Equals(psN1.m_präfix, psN2.m_präfix) && string.Equals(psN1.m_suffix, psN2.m_suffix);
      }

      public PräSuffixNumber(string präfix, int number, string suffix)
      {
        m_präfix = präfix;
        m_number = number;
        m_suffix = suffix;
        m_hashCode = number;
        if (m_präfix != null)
          m_hashCode += m_präfix.GetHashCode();
        if (m_suffix != null)
          m_hashCode += m_suffix.GetHashCode();
      }

      public override bool Equals(object obj)
      {
        if (obj is PräSuffixNumber)
        {
          PräSuffixNumber psN = obj as PräSuffixNumber;
          return m_number == psN.m_number && m_präfix == psN.m_präfix && m_suffix == psN.m_suffix;
        }
        return base.Equals(obj);
      }

      public override int GetHashCode()
      {
        return m_hashCode;
      }

      public override string ToString()
      {
        return string.Format("{0}{1}{2}", m_präfix, m_number, m_suffix);
      }

      /// <summary>
      /// Prefix and suffix compare culture-sensitively here but ordinally in Equals and SameFixes.
      /// Numbers come from a digit run and are never negative, so the subtraction stays within int
      /// range.
      /// </summary>
      public int CompareTo(PräSuffixNumber other)
      {
        int i = string.Compare(m_präfix, other.m_präfix);
        if (i != 0)
          return i;
        i = string.Compare(m_suffix, other.m_suffix);
        if (i != 0)
          return i;
        return m_number - other.m_number;
      }
    }



    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      // Reading is offered only when the subclass factory returns a collection for this context;
      // that collection is discarded.
      if (sourceType == typeof(string))
        return CreateNewCollection(context) != null;
      return base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value is string || value == null)
      {
        var collectionStr = value as string;
        // Blank text, and text equal to what ConvertTo produces for null, map back to null instead
        // of an empty collection.
        if (string.IsNullOrWhiteSpace(collectionStr) || (ConvertTo(context, culture, null, typeof(string)) as string) == collectionStr) // null-Case
          return null; // result has to be null-able

        IList<T> collection = CreateNewCollection(context);
        IEnumerable<T> possibles = GetPossibleItems(context, culture);
        // If the factory returns null the result is null; if only the possible items are null the
        // result is the empty collection.
        if (collection != null && possibles != null)
          foreach (var item in ConvertFromString(collectionStr, possibles, ItemToString, ItemsEquals, context, culture))
            collection.Add(item);
        return collection;
      }
      return base.ConvertFrom(context, culture, value);
    }

    /// <summary>
    /// Builds a new list in the order the parts appear, each part being a range or a single item
    /// text, with every match taken from possibleItems, which is enumerated once per part. A null
    /// text throws, which ConvertFrom avoids by returning early on blank input.
    /// </summary>
    public static IList<T> ConvertFromString(string text, IEnumerable<T> possibleItems, Func<ITypeDescriptorContext /*Can be null*/, CultureInfo /*Can be null*/, T, string> itemToString, Func<T, T, bool> itemsEquals, ITypeDescriptorContext context, CultureInfo culture)
    {
      IList<T> collection = new List<T>();

      if (culture == null)
        culture = CultureInfo.CurrentCulture;

      foreach (var str in text.Split(';'))
      {
        var rangeArray = str.Split('-');
        // Only a part with exactly one '-' is a range; a part with none or several is looked up as
        // a literal item text.
        if (rangeArray.Length == 2)
        {
          var match1 = m_regNumber.Match(rangeArray[0]);
          if (match1.Success)
          {
            PräSuffixNumber präSufNum1 = new PräSuffixNumber(match1.Groups[1].Value, int.Parse(match1.Groups[2].Value), match1.Groups[3].Value);
            var match2 = m_regNumber.Match(rangeArray[1]);
            if (match2.Success)
            {
              PräSuffixNumber präSufNum2 = new PräSuffixNumber(match2.Groups[1].Value, int.Parse(match2.Groups[2].Value), match2.Groups[3].Value);
              // Both ends must share prefix and suffix, so spaces around the dash, as in "A1 -
              // A3", end up in the suffix of the first end and the range matches nothing.
              if (PräSuffixNumber.SameFixes(präSufNum1, präSufNum2))
              {
                foreach (var possibleItem in possibleItems)
                {
                  var itemStr = itemToString(context, culture, possibleItem);
                  if (itemStr == null) // if nothing to save skip
                    continue;

                  var match = m_regNumber.Match(itemStr);
                  if (match.Success)
                  {
                    PräSuffixNumber präSufNum3 = new PräSuffixNumber(match.Groups[1].Value, int.Parse(match.Groups[2].Value), match.Groups[3].Value);
                    // Bounds are inclusive and not reordered, so "5-3" selects nothing; items
                    // whose text has no digit or other fixes are skipped.
                    if (PräSuffixNumber.SameFixes(präSufNum1, präSufNum3) && präSufNum1.Number <= präSufNum3.Number && präSufNum2.Number >= präSufNum3.Number)
                    {
                      // The result list is scanned with itemsEquals, so overlapping ranges or
                      // repeated parts add each item once.
                      bool ID_schon_vorhanden = false;
                      foreach (var collectionID in collection)
                        if (itemsEquals(collectionID, possibleItem))
                        {
                          ID_schon_vorhanden = true;
                          break;
                        }
                      if (!ID_schon_vorhanden)
                        collection.Add(possibleItem);
                    }
                  }
                }
              }
            }
          }
        }
        else
        {
          // Only surrounding whitespace is trimmed; the comparison with each item's text is exact
          // and case-sensitive.
          var toFind = str.Trim();

          foreach (var possibleItem in possibleItems)
          {
            if (itemToString(context, culture, possibleItem) != toFind)
              continue;

            bool ID_schon_vorhanden = false;
            foreach (var collectionID in collection)
              if (itemsEquals(collectionID, possibleItem))
              {
                ID_schon_vorhanden = true;
                break;
              }
            // The first possible item whose text matches ends the search, whether it was added or
            // already present, so a later item with the same text is never chosen.
            if (ID_schon_vorhanden)
              break;

            collection.Add(possibleItem);
            break;
          }
        }
      }

      return collection;
    }
  }
}
