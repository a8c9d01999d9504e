/*
 * Represents parsed expressions as a tree of literals, names, unary and binary operators. Each
 * node can report its result type and compute its value as a ScriptDataType. Type checks recurse
 * through the operands: arithmetic, comparison and logic need NumericType on both sides, and only
 * == and != also accept two StringType operands. Comparison and logic results are NumericType 1 or
 * 0, made by logical; number unwraps a NumericType and throws AssignTypeMismatchException for
 * anything else.
 */
using System;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Scripting
{
	/// <summary>
	/// A parsed expression; see <see cref="ExpressionParser"/>.
	/// </summary>
	public abstract class Expression
	{
		/// <summary>
		/// The type of the value the expression gives.
		/// </summary>
		/// <exception cref="AssignTypeMismatchException">an operator meets a value of the wrong type.</exception>
		public abstract Type GetTypedEvaluationType();

		public abstract ScriptDataType DoTypedEvaluation();

		/// <summary>
		/// Unwraps the double held in a NumericType; a StringType or any other type throws
		/// AssignTypeMismatchException.
		/// </summary>
		private static double number(ScriptDataType value)
		{
			NumericType num = value as NumericType;
			if (num == null)
			{
				throw new AssignTypeMismatchException();
			}
			return ((IQualifiedDouble)num.Obj).Value;
		}

		private static NumericType logical(bool value)
		{
			return new NumericType(value ? 1.0 : 0.0);
		}

		internal class Literal : Expression
		{
			private readonly ScriptDataType value;

			public Literal(ScriptDataType value)
			{
				this.value = value;
			}

			public override Type GetTypedEvaluationType()
			{
				return value.GetType();
			}

			public override ScriptDataType DoTypedEvaluation()
			{
				return value;
			}
		}

		/// <summary>
		/// A variable or constant; its value is read when evaluated.
		/// </summary>
		internal class Name : Expression
		{
			private readonly IdentifiableScriptObject obj;

			public Name(IdentifiableScriptObject obj)
			{
				this.obj = obj;
			}

			/// <summary>
			/// The type is taken from the current value, so it reflects whatever the variable holds
			/// at the moment of the call.
			/// </summary>
			public override Type GetTypedEvaluationType()
			{
				return DoTypedEvaluation().GetType();
			}

			public override ScriptDataType DoTypedEvaluation()
			{
				// Any object that is not a Variable is cast as a Constant; the parser binds names
				// only to these two kinds.
				Variable var = obj as Variable;
				return var != null ? var.TypedValue : ((Constant)obj).TypedValue;
			}
		}

		internal class Unary : Expression
		{
			private readonly string op;
			private readonly Expression operand;

			public Unary(string op, Expression operand)
			{
				this.op = op;
				this.operand = operand;
			}

			public override Type GetTypedEvaluationType()
			{
				if (operand.GetTypedEvaluationType() != typeof(NumericType))
				{
					throw new AssignTypeMismatchException();
				}
				return typeof(NumericType);
			}

			/// <summary>
			/// Any op other than "-" is treated as logical not: 0 gives 1, and every other value,
			/// including NaN, gives 0.
			/// </summary>
			public override ScriptDataType DoTypedEvaluation()
			{
				double value = number(operand.DoTypedEvaluation());
				return op == "-" ? new NumericType(-value) : logical(value == 0);
			}
		}

		internal class Binary : Expression
		{
			private readonly string op;
			private readonly Expression left;
			private readonly Expression right;

			public Binary(string op, Expression left, Expression right)
			{
				this.op = op;
				this.left = left;
				this.right = right;
			}

			public override Type GetTypedEvaluationType()
			{
				Type l = left.GetTypedEvaluationType();
				Type r = right.GetTypedEvaluationType();
				// Strings pass only for == and != with both sides StringType; a string mixed with
				// a number, or strings under any other operator, throw.
				bool strings = (op == "==" || op == "!=") && l == typeof(StringType) && r == typeof(StringType);
				if (!strings && (l != typeof(NumericType) || r != typeof(NumericType)))
				{
					throw new AssignTypeMismatchException();
				}
				return typeof(NumericType);
			}

			public override ScriptDataType DoTypedEvaluation()
			{
				ScriptDataType lv = left.DoTypedEvaluation();
				ScriptDataType rv = right.DoTypedEvaluation();
				// Strings are compared ordinally with string ==, and the result is inverted for
				// !=, so "a" != "b" gives 1.
				if ((op == "==" || op == "!=") && lv is StringType && rv is StringType)
				{
					return logical(((string)lv.Obj == (string)rv.Obj) == (op == "=="));
				}
				// Both operands are evaluated before any operator is applied, so || and && do not
				// short-circuit; a type error on the right throws even when the left already
				// decides.
				double l = number(lv);
				double r = number(rv);
				switch (op)
				{
					case "||": return logical(l != 0 || r != 0);
					case "&&": return logical(l != 0 && r != 0);
					case "==": return logical(l == r);
					case "!=": return logical(l != r);
					case "<": return logical(l < r);
					case "<=": return logical(l <= r);
					case ">": return logical(l > r);
					case ">=": return logical(l >= r);
					case "+": return new NumericType(l + r);
					case "-": return new NumericType(l - r);
					case "*": return new NumericType(l * r);
					// Any op not listed falls through to division; dividing by zero gives infinity
					// or NaN rather than an exception, for example 1/0 gives positive infinity.
					default: return new NumericType(l / r);
				}
			}
		}
	}
}
