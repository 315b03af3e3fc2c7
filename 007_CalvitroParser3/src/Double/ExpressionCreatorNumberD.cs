/*
 * Collects the characters of a numeric literal and parses them into a double. AddChar asks
 * AcceptChar whether the current character may extend the literal, then records the start
 * position, appends it and updates the exponent and decimal-separator flags, clearing any cached
 * value. IsValid and Expression both go through Cache, which parses once with double.TryParse and
 * the parser's format provider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Calvitro.Parser3.Double
{
	class ExpressionCreatorNumberD : ExpressionCreator
	{
		public override string[] Keywords
		{
			get { return null; }
		}

		/// <summary>
		/// Decides from the buffer so far whether c may come next. Example with '.' as decimal
		/// separator: each character of "1.5e-3" is accepted, but a second '.' or 'e' is not.
		/// </summary>
		private bool AcceptChar(char c)
		{
			if (c == 'E' || c == 'e')
			{
				// An exponent marker needs a digit right before it, so a leading 'e' or "1.e" is
				// refused.
				return !this.m_isExponent && m_sb.Length > 0 && char.IsDigit(m_sb[m_sb.Length - 1]);
			}
			// Inside the exponent only digits are taken, plus one sign directly after the marker,
			// as in "2e+5".
			if (this.m_isExponent)
			{
				if (c == '+' || c == '-')
				{
					if (m_sb.Length > 0)
					{
						if (m_sb[m_sb.Length - 1] == 'E' || m_sb[m_sb.Length - 1] == 'e')
						{
							return true;
						}
					}
				}
				return char.IsDigit(c);
			}
			if (char.IsDigit(c))
			{
				return true;
			}

			var numberSeparator = this.m_parser.Setting.FormatProvider.GetFormat(typeof(NumberFormatInfo)) as NumberFormatInfo;
			if(numberSeparator != null)
			{
				var len = numberSeparator.NumberDecimalSeparator.Length;
				if(len == 1)
				{
					if(c == numberSeparator.NumberDecimalSeparator[0])
					{
						return !this.m_hasSeperator && !this.m_isExponent;
					}
				}
				else if(len <= this.m_sb.Length+1)
				{
					// For a multi-character separator, c joined with the last len-1 buffered
					// characters is compared with the full separator.
					if(c.ToString()+this.m_sb.ToString(m_sb.Length+1-len, len-1) == numberSeparator.NumberDecimalSeparator)
					{
						return !this.m_hasSeperator && !this.m_isExponent;
					}
				}

				// Group separators stay allowed only until a decimal separator is seen, so
				// "1,234.5" passes under a culture with ',' grouping and '.' decimal.
				len = numberSeparator.NumberGroupSeparator.Length;
				if (len == 1)
				{
					if (c == numberSeparator.NumberGroupSeparator[0])
					{
						return !this.m_hasSeperator && !this.m_isExponent;
					}
				}
				else if (len <= this.m_sb.Length + 1)
				{
					if (c.ToString() + this.m_sb.ToString(m_sb.Length + 1 - len, len - 1) == numberSeparator.NumberGroupSeparator)
					{
						return !this.m_hasSeperator && !this.m_isExponent;
					}
				}
			}

			return false;
		}

		#region Memebers
		private System.Text.StringBuilder m_sb;
		/// <summary>
		/// Position of the first accepted character in the input; -1 until one is accepted.
		/// </summary>
		private int m_startPos;
		private bool m_isExponent;
		private bool m_hasSeperator;
		private double? m_cachedValue;
		#endregion

		#region Constructor
		public ExpressionCreatorNumberD(Parser parser, IList<IVariable> variables)
			:base(parser, variables)
		{
			this.m_sb = new StringBuilder();
			this.m_isExponent = false;
			this.m_hasSeperator = false;
			this.m_cachedValue = null;

			this.m_startPos = -1;
		}
		#endregion

		public override bool AddChar(StringEnumerator enumerator)
		{
			var c = enumerator.Current;
			if (!AcceptChar(c))
			{
				return false;
			}
			if (this.m_startPos < 0)
			{
				this.m_startPos = enumerator.Position;
			}
			this.m_cachedValue = null;
			this.m_sb.Append(c);
			if (c == 'E' || c == 'e')
			{
				this.m_isExponent = true;
			}
			// For multi-character separators this checks whether the buffer now ends with the
			// whole separator.
			if (!this.m_hasSeperator)
			{
				var numberSeparator = this.m_parser.Setting.FormatProvider.GetFormat(typeof(NumberFormatInfo)) as NumberFormatInfo;
				if(numberSeparator != null)
				{
					var len = numberSeparator.NumberDecimalSeparator.Length;
					if(len == 1)
					{
						this.m_hasSeperator = c == numberSeparator.NumberDecimalSeparator[0];
					}
					else if(len <= this.m_sb.Length)
					{
						this.m_hasSeperator = this.m_sb.ToString(this.m_sb.Length-len, len) == numberSeparator.NumberDecimalSeparator;
					}
				}
			}
			return true;
		}

		public override bool IsValid(out Calvitro.Parser3.FormulaException exc)
		{
			exc = null;
			try
			{
				// A failed parse returns false with exc left null; only an exception becomes a
				// FormulaException spanning the literal.
				return this.Cache();
			}
			catch (Exception ex)
			{
				exc = new FormulaException(ex.Message, this.m_startPos, this.m_sb.Length);
				return false;
			}
		}

		public override IExpression Expression
		{
			get
			{
				this.Cache();
				return new ExpressionNumber(this.m_cachedValue, false, this.m_isExponent, NumberType.None);
			}
		}

		public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
		{
			byOwnSolver = false;
			return new IIntellisenseItem[0];
		}

		private bool Cache()
		{
			if(this.m_cachedValue != null)
			{
				return true;
			}
			double result;
			// Parses with the parser's format provider, the same one used to accept chars.
			if (double.TryParse(this.m_sb.ToString(), NumberStyles.Float | NumberStyles.AllowThousands, this.m_parser.Setting.FormatProvider, out result))
			{
				this.m_cachedValue = result;
				return true;
			}
			return false;
		}

		public override IHelpDescriptor HelpDescriptor
		{
			get { return null; }
		}
	}
}
