using System;

namespace Calvitro.Parser3
{
	/// <summary>
	/// 
	/// </summary>
	[Serializable]
	public class ExpressionRemarkLine : IExpression
	{
		#region fields

		/// <summary>
		/// Holds zero or one entry: the expression that follows the remark on its own line.
		/// </summary>
		private string m_text;
		private IExpression[] m_subExpressions;

		#endregion

		#region IExpression Members

		/// <summary>
		/// 
		/// </summary>
		/// <param name="expressionExecuter"></param>
		/// <returns></returns>
		public object Execute(IExpressionExecuter expressionExecuter)
		{
			// Only the attached expression runs; the remark text never affects the result.
			if (m_subExpressions.Length == 1)
			{
				return m_subExpressions[0].Execute(expressionExecuter);
			}

			return null;
		}

		/// <summary>
		/// 
		/// </summary>
		public Type ValueType
		{
			get 
			{
				return null;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public bool IsConstant
		{
			// Constant only when no expression is attached or the attached expression is constant.
			get { return m_subExpressions.Length == 0 || m_subExpressions[0].IsConstant; }
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="settings"></param>
		/// <returns></returns>
		public string ToString(ParserSettings settings)
		{
			// The attached expression is printed on the next line after the remark.
			return settings.RemarkMarker + m_text + (m_subExpressions.Length == 1 ? "\n" + m_subExpressions[0].ToString(settings) : string.Empty);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="expressionExecuter"></param>
		/// <returns></returns>
		public IExpression Optimize(IExpressionExecuter expressionExecuter)
		{
			if (m_subExpressions.Length == 0)
				return this;

			return new ExpressionRemarkLine(m_text, m_subExpressions[0].Optimize(expressionExecuter));
		}

		/// <summary>
		/// 
		/// </summary>
		public IExpression[] SubExpressions
		{
			get
			{
				return m_subExpressions;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="index"></param>
		/// <param name="expression"></param>
		public void SetSubExpression(int index, IExpression expression)
		{
			// Only index 0 is valid, and only when an expression was attached; other cases fail on
			// the array bounds.
			m_subExpressions[index] = expression;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="service"></param>
		/// <returns></returns>
		public IExpression Clone(IExpressionCloneService service)
		{
			if (service == null)
				throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");
			return service.Clone(this, CreateClone);
		}

		private IExpression CreateClone(IExpressionCloneService service)
		{
			return new ExpressionRemarkLine(m_text
				, m_subExpressions.Length == 1 ? m_subExpressions[0].Clone(service) : null);
		}


		#endregion

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return ToString(new ParserSettings());
		}

		#region ctor

		/// <summary>
		/// 
		/// </summary>
		/// <param name="text"></param>
		/// <param name="expression"></param>
		public ExpressionRemarkLine(string text, IExpression expression)
		{
			m_text = text;
			// A null expression gives an empty array, so SubExpressions never holds a null entry.
			if (expression != null)
			{
				m_subExpressions = new IExpression[]{expression};
			}
			else
			{
				m_subExpressions = new IExpression[0];
			}
		}

		#endregion
	}
}
