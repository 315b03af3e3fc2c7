/*
 * Collects an alternating sequence of expressions and binary operators and turns it into one
 * expression tree. Callers must start with an expression and then alternate: the two Expect
 * properties check this order, and each Add method throws if it is broken. Reading Expression
 * splits the chain recursively at its lowest-priority operator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calvitro.Parser3
{
  internal class OperatorChain
  {
    private List<IExpression> m_expressionList = new List<IExpression>(1);
    private List<IOperatorBinary> m_operatorList = new List<IOperatorBinary>();

    public bool ExpectExpression
    {
      get { return (this.m_expressionList.Count == this.m_operatorList.Count); }
    }

    public bool ExpectOperator
    {
      get { return (this.m_operatorList.Count < this.m_expressionList.Count); }
    }

    public void AddExpression(IExpression expression)
    {
      if (this.ExpectExpression)
      {
        this.m_expressionList.Add(expression);
      }
      else
      {
        throw new Exception("Operator erwartet");
      }
    }

    public void AddOperator(IOperatorBinary op)
    {
      if (this.ExpectOperator)
      {
        this.m_operatorList.Add(op);
      }
      else
      {
        throw new Exception("Ausdruck erwartet");
      }
    }

    public IExpression Expression
    {
      get
      {
        return GetExpression(this.m_expressionList, this.m_operatorList);
      }
    }

    private static IExpression GetExpression(
          List<IExpression> expressionList,
          List<IOperatorBinary> operatorList)
    {
      if (expressionList.Count == 0)
      {
        // An empty chain gives an empty expression instead of an error.
        return new ExpressionEmpty();
      }
      else if (operatorList.Count == 0)
      {
        return expressionList[0];
      }
      else if (expressionList.Count == operatorList.Count)
      {
        // The chain ends on an operator that has no right operand.
        throw new Exception("Ausdruck erwartet");
      }
      else
      {
        // The `<=` test picks the last operator among those with the lowest priority. For a - b -
        // c with equal priorities, index is 1, so the left part is (a - b) and the right part is
        // c, which groups the chain left to right.
        int priority = Int32.MaxValue;
        int index = -1;
        for (int i = 0; i < operatorList.Count; i++)
        {
          if (operatorList[i].Priority <= priority)
          {
            priority = operatorList[i].Priority;
            index = i;
          }
        }
        List<IExpression> left_ExOp = new List<IExpression>();
        List<IOperatorBinary> left_OpOp = new List<IOperatorBinary>();
        left_ExOp.Add(expressionList[0]);
        for (int i = 0; i < index; i++)
        {
          left_OpOp.Add(operatorList[i]);
          left_ExOp.Add(expressionList[i + 1]);
        }
        IExpression left = GetExpression(left_ExOp, left_OpOp);
        // The lists are reused for the right half. This is only done after the left recursion has
        // returned its tree.
        left_ExOp.Clear();
        left_OpOp.Clear();

        left_ExOp.Add(expressionList[index + 1]);
        for (int i = index + 1; i < operatorList.Count; i++)
        {
          left_OpOp.Add(operatorList[i]);
          left_ExOp.Add(expressionList[i + 1]);
        }
        IExpression right = GetExpression(left_ExOp, left_OpOp);

        return new ExpressionOperatorBinary(
          operatorList[index],
          left,
          right);
      }
    }
  }
}
