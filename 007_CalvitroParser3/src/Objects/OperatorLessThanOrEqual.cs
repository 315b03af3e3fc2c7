using System;
using System.Reflection;

namespace Calvitro.Parser3.Objects
{
	[Serializable]
	public class OperatorLessThanOrEqual : IOperatorBinary
	{
		private const string m_methodName = "op_LessThanOrEqual";

		#region IOperator Member

		/// <summary>
		/// Returns the priority
		/// </summary>
		public ushort Priority
		{
			get
			{
				return 8;
			}
		}

		/// <summary>
		/// Returns if this is an assign operator.
		/// </summary>
		public bool IsAssignOperator
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Executes this operator.
		/// </summary>
		public object Execute
		(
		  IExpression left,
		  IExpression right,
		  IExpressionExecuter expressionExecuter)
		{
			// Left is evaluated before right. Evaluation stops at the first operand that sets
			// Exception, so the right side never runs after a failing left side.
			object leftValue = left.Execute(expressionExecuter);
			if (expressionExecuter.Exception != null) return null;
			object rightValue = right.Execute(expressionExecuter);
			if (expressionExecuter.Exception != null) return null;

			// try to find an operator method for the method
			MethodInfo methodInfo = left.ValueType.GetMethod
				(
				m_methodName,
				BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
				null,
				new Type[] { left.ValueType, right.ValueType },
				null
				);
			// The overload is looked up on the static ValueType of each expression, not on the
			// runtime type of the evaluated values. GetMethod with explicit parameter types only
			// matches an operator declared exactly as (left type, right type); public and
			// non-public operators both qualify. Whatever the overload returns is passed back
			// unchanged, which need not be a Boolean.
			if (methodInfo != null)
			{
				return methodInfo.Invoke(null, new object[] { leftValue, rightValue });
			}

			// try to use the overloaded method of the other type
			methodInfo = right.ValueType.GetMethod
				(
				m_methodName,
				BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
				null,
				new Type[] { left.ValueType, right.ValueType },
				null
				);
			// Second, the right operand's type is searched for the same (left, right) signature.
			// This finds an operator declared on the right type, such as one taking a primitive on
			// the left.
			if (methodInfo != null)
			{
				return methodInfo.Invoke(null, new object[] { leftValue, rightValue });
			}

			int result;
			// Without an overload, the evaluated runtime values are compared numerically. A result
			// of -1 or 0 yields true.
			if(NumericComparer.TryCompareValues (leftValue, rightValue, out result))
			{
				return result <= 0;
			}

			// no overloaded operator method found
			expressionExecuter.Exception = new Exception
			  (String.Format ("Der Operator {0} kann nicht auf die Typen {1} und {2} angewendet werden",
			  Name, left.ValueType.Name, right.ValueType.Name));
			// Errors are reported through the executer's Exception property, not thrown, and null
			// is returned.
			return null;
		}

		/// <summary>
		/// Returns the value type.
		/// </summary>
		public Type GetValueType
		(
		  IExpression left,
		  IExpression right)
		{
			Type leftType = left.ValueType;
			Type rightType = right.ValueType;

			// try to find an operator method for the method
			MethodInfo methodInfo = leftType.GetMethod
				(
				m_methodName,
				BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
				null,
				new Type[] { leftType, rightType },
				null
				);
			if (methodInfo != null)
			{
				// GetValueType repeats the lookup order of Execute, so the declared type matches
				// the overload's return type. When no overload exists, it falls back to Boolean.
				return methodInfo.ReturnType;
			}

			// try to use the overloaded method of the other type
			methodInfo = rightType.GetMethod
				(
				m_methodName,
				BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
				null,
				new Type[] { leftType, rightType },
				null
				);
			if (methodInfo != null)
			{
				return methodInfo.ReturnType;
			}

			return typeof(Boolean);
		}

		public string Name
		{
			get
			{
				return "<=";
			}
		}
		#endregion
	}
}
