// $Header:$
using System;
using System.Diagnostics;
using Agilent.B1500.DataModels;
using Agilent.B1500.Scripting;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// <para>Corresponds to the [Elseif] sentence in a "Conditional Branch" block.
	/// </para>
	/// </summary>
	public class ElseIfSubblock :
		SubblockComponent,
		IElseIfSubblock
	{
		/// <summary>
		/// Holds the result of the last run and starts false. getNextComponentToRun and
		/// GetNextComponentToRunAfterBlockExecution read it.
		/// </summary>
		private string expression;
		private bool condition;

		/// <summary> Initializes the private data of this instance.
		/// </summary>
		public ElseIfSubblock()
		{
			expression = "1";
		}

		/// <summary> Copy constructor
		/// </summary>
		/// <param name="source"> ProgramComponent object to be copied</param>
		protected ElseIfSubblock(ElseIfSubblock source) : base(source)
		{
			// The condition is not copied, so a clone starts with false until it runs.
			expression = source.expression;
		}

		/// <summary>
		/// <para>Copies this instance as a new independent instance.
		/// There is no shared object by calling this method.</para>
		/// </summary>
		/// <returns>The copy of this instance.</returns>
		public override object Clone()
		{
			return new ElseIfSubblock(this);
		}

		/// <summary>
		/// Obtains the texts to be displayed on each lines of SMU - Developer.
		/// </summary>
		public override LineInfo[] GetLineInfo()
		{
			LineInfo [] lineInfoArray = new LineInfo[1];
			lineInfoArray[0] = new LineInfo(
				string.Format(ProgramComponentStatements.ElseIfStatement, expression),
				GetIndentToDisplay(),
				IsBreakPointVisible(),
				IsCommentOut());
			return lineInfoArray;
		}

		/// <summary>
		/// Makes a list of possible other ProgramComponent candidates that users can add after this.
		/// Scans the next sibling to avoid multiple else/elseif subblocks.
		/// </summary>
		/// <param name="builtins"></param>
		/// <returns>The updated list</returns>
		public override ProgramComponentProviderSet BuildProviderCandidates(ProgramComponentProviderSet builtins)
		{
			// Another ElseIf is always offered. Else is offered only when the next sibling is
			// neither ElseIf nor Else, which keeps one else after a run of else-ifs.
			builtins.Add(new ElseIfSubblockProvider());
			if (NextSibling is ElseIfSubblock == false
				&& NextSibling is ElseSubblock == false)
			{
				builtins.Add(new ElseSubblockProvider());
			}
			return base.BuildProviderCandidates(builtins);
		}

		/// <summary>
		/// Gets the subblock type.
		/// </summary>
		public override SubblockType SubblockType
		{
			get { return SubblockType.Optional; }
		}

		/// <summary>
		/// Performs the intended functionality of this instance.
		/// </summary>
		/// <param name="pool">Contains references to scripting objects used in the execution.</param>
		protected override void run(IdentifiableScriptObjectPool pool)
		{
			ExpressionParser parser = new ExpressionParser();
			Expression e = parser.Parse(expression, pool);
			// A non-numeric result cannot be a condition, so it is reported as a type mismatch.
			NumericType numericValue = e.DoTypedEvaluation() as NumericType;
			if (numericValue == null)
			{
				throw new AssignTypeMismatchException();
			}
			IQualifiedDouble element = (IQualifiedDouble)numericValue.Obj;
			// An invalid or NaN value throws instead of being treated as false, so a bad value
			// never silently picks a branch.
			if (numericValue.Valid && !Double.IsNaN(element.Value))
			{
				condition = numericValue.LogicalValue;
			}
			else
			{
				throw new InvalidValueIsUsedInFlowControlStatementException();
			}
		}

		/// <summary>
		/// Decides which program component should be included.
		/// </summary>
		/// <returns>The reference to the program component.</returns>
		protected override ProgramComponent getNextComponentToRun()
		{
			// When commented out, the body is entered without looking at the condition.
			if (IsCommentOut() || condition)
			{
				if (FirstChild != null)
				{
					if (FirstChild.IsExecutable())
					{
						return FirstChild;
					}
					return FirstChild.GetNextComponentToRun();
				}
			}
			return GetNextComponentToRunAfterBlockExecution();
		}

		/// <summary>
		/// Returns the EndIfSubblock object as the subsequent component after block execution.
		/// </summary>
		/// <remarks>If else/elseif block condition is met, the EndIfSubblock object will be returned.
		/// Otherwise, the else/elseif block will be skiped and the next component will be returned.</remarks>
		/// <returns>The reference to the program component.</returns>
		public override ProgramComponent GetNextComponentToRunAfterBlockExecution()
		{
			// After a taken branch, control skips the remaining ElseIf and Else parts and goes to
			// EndIf. Otherwise it moves to the next sibling, which is the next ElseIf, Else or the
			// EndIf.
			if (condition)
			{
				for (ProgramComponent current = NextSibling;
					 current != null;
					 current = current.NextSibling)
				{
					if (current is EndIfSubblock)
					{
						return current;
					}
				}
				// An ElseIf must always be followed somewhere by its EndIf.
				throw new InvalidOperationException("EndIfSubblock must be included");
			}
			else
			{
				if (NextSibling != null)
				{
					if (NextSibling.IsExecutable())
					{
						return NextSibling;
					}
					// A non-executable sibling is asked for its successor, for example a
					// commented-out or empty part.
					return NextSibling.GetNextComponentToRun();
				}
				throw new InvalidOperationException("NextSibling must be specified");
			}
		}

		/// <summary>
		/// Gets or sets an expression of the condition for the branch.
		/// </summary>
		public string Expression
		{
			get { return expression; }
			// The text is stored unparsed. Errors in it surface only when run parses it.
			set { expression = value; }
		}

		/// <summary>
		/// Gets the component type.
		/// </summary>
		public override string ComponentType
		{
			get { return TransportKeywords.Type; }
		}

		/// <summary>
		/// Obtains the field values from the data.
		/// </summary>
		/// <param name="data">A transport object which is created by the instance from itself.</param>
		public override void Import(ProgramInstruction data)
		{
			this.CommentOut = data.CommentOut;
			// Unknown properties are ignored. Without an Expression property, the constructor
			// default "1" remains.
			foreach (Parameter param in data.Properties)
			{
				if (param.Name == TransportKeywords.Expression)
				{
					param.GetValue(ref expression);
				}
			}
		}
		/// <summary>
		/// Creates the transport object from the field values.
		/// </summary>
		/// <returns>A transport object which can travel through Remoting boundary.</returns>
		public override ProgramInstruction Export()
		{
			ProgramInstruction retVal = new ProgramInstruction(ComponentType);
			retVal.CommentOut = CommentOut;
			retVal.AddProperty(TransportKeywords.Expression, 0, expression);
			return retVal;
		}

		/// <summary>
		/// Transport keyword nested class
		/// </summary>
		internal class TransportKeywords
		{
			/// <summary>
			/// These keys must match between Export and Import. Changing them stops data exported
			/// earlier from loading.
			/// </summary>
			private const string type = "ElseIfSubblock";
			private const string expression = "Expression";
			public static string Type
			{
				get { return type; }
			}
			public static string Expression
			{
				get { return expression; }
			}
		}
	}
}
