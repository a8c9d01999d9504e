using System;
using System.Data;
using System.ComponentModel;
using System.Xml.Serialization;

using Agilent.B1500.DataModels;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Transport;
using Agilent.B1500.Scripting.ServiceInterface;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// Representation of the subblock to control block execution by evaluating conditional expression.
	/// </summary>
	public class IfSubblock : SubblockComponent, IIfSubblock
	{
		/// <summary>
		/// Creates the object representing the subblock to control block execution by evaluating conditional expression.
		/// </summary>
		public IfSubblock() : base()
		{
			// The default expression "1" gives a new If a valid numeric condition.
			this.expression = "1";
		}

		#region Copying
		/// <summary>
		/// Constructor used for <see cref="ICloneable.Clone"/> method.
		/// </summary>
		protected IfSubblock(IfSubblock source) : base(source)
		{
			// The expression is a string and is shared with the source as it is. The evaluated
			// condition is not copied.
			this.expression = source.Expression;
		}

		/// <summary>
		/// Creates a clone of this subblock.
		/// </summary>
		/// <returns>A clone of this subblock.</returns>
		public override object Clone()
		{
			return new IfSubblock(this);
		}
		#endregion //Copying

		#region Siblants
		/// <summary>
		/// Sets or gets the previous sibling component.
		/// </summary>
		public override ProgramComponent PrevSibling
		{
			get {return base.PrevSibling;}
			set 
			{
				// An If subblock must be the first child of its conditional block. Only null is
				// accepted, and any other component throws InvalidOperationException.
				if(value == null)
				{
					base.PrevSibling = value;
				}
				else
				{
					throw new InvalidOperationException("Cannot set this property except null value");
				}
			}
		}
		#endregion //Siblants

		#region Source presentation
		/// <summary>
		/// Provides a set of source representation information that represents this component.
		/// </summary>
		/// <returns>The set of source representation information that represents this component.</returns>
		public override LineInfo[] GetLineInfo()
		{
			LineInfo[] info = new LineInfo[1];

			info[0] = new LineInfo(string.Format(ProgramComponentStatements.IfStatement, this.expression), GetIndentToDisplay(), IsBreakPointVisible(), IsCommentOut());

			return info;
		}
		#endregion //Source presentation
		
		#region Provider handler
		/// <summary>
		/// Builds the component provider candidate set available in this component.
		/// </summary>
		/// <param name="builtins">Component provider candidates available by default.</param>
		/// <returns>The set of component provider candidates available in this component.</returns>
		/// <remarks>
		/// This method behave as a template method.
		/// In this implementation, its basic behavior is to merge <paramref name="builtins"/> with component providers available in this component.
		/// Override this method if you want to change its basic behavior.
		/// </remarks>
		public override ProgramComponentProviderSet BuildProviderCandidates(ProgramComponentProviderSet builtins)
		{
			// ElseIf can always be added. Else is offered only when no ElseIf or Else follows
			// directly, so two branch subblocks never compete for the same position.
			builtins.Add(new ElseIfSubblockProvider());
			if(!(this.NextSibling is ElseIfSubblock || this.NextSibling is ElseSubblock))
			{
				builtins.Add(new ElseSubblockProvider());
			}
			return base.BuildProviderCandidates (builtins);
		}
		#endregion //Provider handler

		#region Execution
		/// <summary>
		/// Sets a type of SubblockComponent.
		/// </summary>
		/// <remarks>
		/// When implementing this method, override from ProgramComponent class.
		/// </remarks>
		public override SubblockType SubblockType
		{
			get{return SubblockType.MandatoryExclusive;}
		}

		/// <summary>
		/// Execute the action for this component.
		/// </summary>
		/// <param name="pool">A scope if script objects visible from this block.</param>
		/// <remarks>Override this method if you need some action when the program is executed.</remarks>
		protected override void run(IdentifiableScriptObjectPool  pool)
		{
			ExpressionParser parser = new ExpressionParser();
			Expression exp = parser.Parse(this.expression, pool);
			// A string result cannot be used as a condition, so it throws a type mismatch.
			NumericType evalres =  exp.DoTypedEvaluation() as NumericType;
			if(evalres == null)
			{
				//STRING TYPED EQUATION CANNOT BE EXECUTED.
				throw new AssignTypeMismatchException();
			}
			else if(evalres.Valid && !double.IsNaN(((IQualifiedDouble)evalres.Obj).Value))
			{
				this.condition = evalres.LogicalValue;
			}
			else
			{
				throw new InvalidValueIsUsedInFlowControlStatementException();
			}
		}

		/// <summary>
		/// Get next <see cref="ProgramComponent"/> to run.
		/// </summary>
		/// <returns>Next <see cref="ProgramComponent"/> to run</returns>
		/// <remarks>Assume this method is called after <see cref="Run"/> method has finished.</remarks>
		/// <remarks>Override this method if you need to change a runing sequence.</remarks>
		protected override ProgramComponent getNextComponentToRun()
		{
			// A commented-out If enters its body regardless of the condition.
			if(this.IsCommentOut() || this.condition)
			{
				if(this.FirstChild != null)
				{
					if(this.FirstChild.IsExecutable())
					{
						return this.FirstChild;
					}
					else
					{
						return this.FirstChild.GetNextComponentToRun();
					}
				}
			}
			// This is reached when the body is skipped or empty.
			return GetNextComponentToRunAfterBlockExecution();
		}

		/// <summary>
		/// Looks for the first component from outside of this block.
		/// </summary>
		/// <returns>Next component to run after the block execution.</returns>
		/// <remarks>This method is called from parent component's <see cref="GetNextComponentToRun"/> method.</remarks>
		public override ProgramComponent GetNextComponentToRunAfterBlockExecution()
		{
			// A taken branch skips every ElseIf and Else sibling and resumes at the EndIf. A
			// missing EndIf throws InvalidOperationException.
			if(this.condition)
			{
				ProgramComponent comp = this.NextSibling;
				while(comp != null)
				{
					if(comp is EndIfSubblock)
					{
						return comp;
					}
					else
					{
						comp = comp.NextSibling;
					}
				}
				throw new InvalidOperationException("EndIfSubblock must be included");
			}
			else
			{
				// When the branch is not taken, the next sibling, such as an ElseIf, Else or
				// EndIf, decides what runs.
				if(this.NextSibling != null)
				{
					if(this.NextSibling.IsExecutable())
					{
						return this.NextSibling;
					}
					else
					{
						return this.NextSibling.GetNextComponentToRun();
					}
				}
				else
				{
					throw new InvalidOperationException("NextSibling must be specified");
				}
			}
		}
		#endregion //Execution

		#region properties
		/// <summary>
		/// Gets or sets the conditional expression.
		/// </summary>
		public string Expression
		{
			get{return this.expression;}
			set{this.expression = value;}
		}
		#endregion //properties

		#region ITransportable
		/// <summary>
		/// Gets the type specifier of this program component.
		/// </summary>
		public override string ComponentType
		{
			get{return TransportKeywords.Type;}
		}

		/// <summary>
		/// Imports all the parameter of this component from <paramref name="data"/>.
		/// </summary>
		/// <param name="data">The component having all the parameter to be applyed.</param>
		public override void Import(ProgramInstruction data)
		{
			this.CommentOut = data.CommentOut;

			// Only the Expression property is read, and any other property is ignored.
			foreach(Parameter prop in data.Properties)
			{
				if(prop.Name == IfSubblock.TransportKeywords.Expression)
				{
					prop.GetValue(ref this.expression);
				}
			}
		}

		/// <summary>
		/// Creates a ProgramInstruction representing this component.
		/// </summary>
		/// <returns>Created ProgramInstruction.</returns>
		/// <remarks><para>The created instruction is based on the definition on the GPIB command set.</para></remarks>
		public override ProgramInstruction Export()
		{
			ProgramInstruction instruction = new ProgramInstruction(ComponentType);
			instruction.CommentOut = this.CommentOut;

			instruction.AddProperty(IfSubblock.TransportKeywords.Expression, 0, this.expression);

			return instruction;
		}
		#endregion //ITransportable

		#region Private interface
		internal class TransportKeywords
		{
			private const string type = "IfSubblock";
			private const string expression = "Expression";
			
			public static string Type{get{return type;}}
			public static string Expression{get{return expression;}}
		}
		#endregion //Private interface

		#region private properties
		private string expression;
		private bool condition;
		#endregion //private properties
	}
}
