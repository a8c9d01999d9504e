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
	/// Set the statements for the for subblock.
	/// </summary>
	public class ForSubblock : SubblockComponent, IForSubblock
	{
		/// <summary>
		/// Creates the for subblock.
		/// </summary>
		public ForSubblock() : base()
		{
			// The variable name stays empty until ComponentInserted picks one from the scope. The
			// default range 0 to 1 with step 1 gives two passes.
			variable = string.Empty;
			from = "0";
			to = "1";
			step = "1";
		}

		#region Copying
		/// <summary>
		/// Constructor used for <see cref="ICloneable.Clone"/> method.
		/// </summary>
		protected ForSubblock(ForSubblock source) : base(source)
		{
			// All four settings are strings and are copied as they are. The exit and initialized
			// flags are not copied, so a clone starts without execution state.
			variable = source.variable;
			from = source.from;
			to = source.to;
			step = source.step;
		}

		/// <summary>
		/// Creates a clone of this subblock.
		/// </summary>
		/// <returns>A clone of this subblock.</returns>
		public override object Clone()
		{
			return new ForSubblock(this);
		}
		#endregion //Copying

		#region Parent ComponentHandler
		/// <summary>
		/// Component initialization routine that must be called after component insertion.
		/// </summary>
		public override void ComponentInserted()
		{
			// The base insertion logic runs first, so the variable candidate pool resolves against
			// the new position in the tree.
			base.ComponentInserted ();
			if(variable == string.Empty)
			{
				//initial variable name should be assigned.
				IIdentifiableScriptObjectPool variables = this.VariableCandidatePool;
				// Only an empty name is replaced, so a name set before insertion or imported is
				// kept. The first visible variable is chosen, and "_I" is used when no variable is
				// in scope.
				if(variables.Count > 0)
				{
					variable = variables[0].Label;
				}
				else
				{
					variable = "_I";
				}
			}
		}
		#endregion //Parent ComponentHandler

		#region Siblants
		/// <summary>
		/// Sets or gets the previous sibling component.
		/// </summary>
		public override ProgramComponent PrevSibling
		{
			get {return base.PrevSibling;}
			// A For subblock must be the first child of its block. Only null is accepted, and any
			// other component throws InvalidOperationException.
			set 
			{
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
			string head = ProgramComponentStatements.ForStatement;
			// The For statement format receives the variable, from, to and step, in that order.
			string text = string.Format(head, variable, from, to, step);

			info[0] = new LineInfo(text, GetIndentToDisplay(), IsBreakPointVisible(), IsCommentOut());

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
			// ExitFor is offered inside the loop body on top of the default candidates.
			builtins.Add(new ExitForLineProvider());
			return base.BuildProviderCandidates (builtins);
		}

		/// <summary>
		/// Builds the component provider candidate set available in this block that must be unique perthis block.
		/// </summary>
		/// <param name="candidates">Component provider candidates that must be unique peer this block and available before processing.</param>
		/// <returns>The updated provider candidates set.</returns>
		/// <remarks>
		/// This method is called in <see cref="BuildProviderCandidates"/> emthod of parent block.
		/// In this implementation, its basic behavior is to call <see cref="BuildProviderCandidates"/> method of the parent component.
		/// If BuildBlockUniqueProviderCandidates method is not overridden, ExitForLine will be unique per ForBlock, 
		/// because ExitLine is prepared for the Parent component.
		/// </remarks>
		public override ProgramComponentProviderSet BuildBlockUniqueProviderCandidates(ProgramComponentProviderSet candidates)
		{
			// The parent's unique candidates are gathered first, and ExitFor is then appended.
			// This keeps a single ExitFor provider for each For block.
			BlockComponentBase parent = (BlockComponentBase)this.Parent;
			candidates = parent.BuildBlockUniqueProviderCandidates(candidates);
			candidates.Add(new ExitForLineProvider());
			return candidates;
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
		/// Resets the subblock state to start the subblock execution from the beginning.
		/// </summary>
		/// <remarks>
		/// <para>This method will be called before <see cref="BlockComponentBase.Run"/> method is called in order to clear its state. </para>
		/// <para>When implementing this method, override from ProgramComponent class. </para>
		/// </remarks>
		public override void ResetSubblockExecutionState()
		{
			// This must run before every fresh entry into the block. Otherwise a later entry would
			// resume the old counter, or skip the loop because exit is still set.
			initialized = false;
			exit = false;
		}

		/// <summary>
		/// Execute the action for this component.
		/// </summary>
		/// <param name="pool">A scope if script objects visible from this block.</param>
		/// <remarks>Override this method if you need some action when the program is executed.</remarks>
		protected override void run(IdentifiableScriptObjectPool  pool)
		{
			// The loop variable is looked up by name among the variables visible at run time. It
			// must exist and must be numeric.
			IdentifiableScriptObjectPool vars = pool.QueryObjectsByIDType(typeof(Variable));
			Variable var = (Variable)vars.QueryObject(variable);
			if(var == null)
			{
				throw new UndefinedSymbolException(variable);
			}
			else if(var.GetTypedEvaluationType() != typeof(NumericType))
			{
				//only numeric variable can be assigned.
				throw new AssignTypeMismatchException();
			}
			else
			{
				if(!exit)
				{
					// From, to and step are evaluated again on every pass. A change to a variable
					// used in these expressions inside the loop body affects the next comparison.
					NumericType from = getFlowControlValue(this.from, pool);
					NumericType to = getFlowControlValue(this.to, pool);
					NumericType step = getFlowControlValue(this.step, pool);
					NumericType counter;
					// On the first pass the counter starts at from. On later passes it is the
					// current variable value plus step, so assignments to the loop variable inside
					// the body shift the count.
					if(!initialized)
					{
						counter = from;
						initialized = true;
						var.TypedValue = counter;
					}
					else
					{
						counter = (NumericType)var.TypedValue;
						counter = (NumericType)counter.Add(step);
					}
					// The loop continues while counter equals to, or while counter is still short
					// of to in the step's direction. Example: from 0, to 1, step 1 gives counter
					// values 0 and 1, both of which continue the loop. On the third pass counter
					// is 2, so exit is set and the variable keeps the value 1.
					if(counter.CompareTo(to)==0
						|| ((step.Obj as IQualifiedDouble).Value > 0 && counter.CompareTo(to)<0)
						|| ((step.Obj as IQualifiedDouble).Value < 0 && counter.CompareTo(to)>0)
						)
					{
						var.TypedValue = counter;
					}
					else
					{
						// With a zero step, exit is never set here.
						if((step.Obj as IQualifiedDouble).Value != 0)
						{
							//Terminate this subblock.
							exit = true;
						}
					}
					// On the first pass counter is from, so from's validity is also checked. The
					// variable may already hold the new counter when this exception is thrown.
					if(!counter.Valid || !to.Valid || !step.Valid)
					{
						throw new InvalidValueIsUsedInFlowControlStatementException();
					}
				}
				//else skip this subblock
			}
		}

		private NumericType getFlowControlValue(string target, IdentifiableScriptObjectPool pool)
		{
			// An expression that evaluates to a string type is rejected with a type mismatch.
			NumericType num = this.getTypedEvaluationValue(target, pool) as NumericType;
			if(num == null)
			{
				throw new AssignTypeMismatchException();
				//STRING TYPED VARIABLE IS NOT ALLOWED.
			}
			else
			{
				return num;
			}
		}

		private ScriptDataType getTypedEvaluationValue(string target, IdentifiableScriptObjectPool pool)
		{
			ExpressionParser parser = new ExpressionParser();
			Expression exp = parser.Parse(target, pool);
			return exp.DoTypedEvaluation();
		}

		/// <summary>
		/// Get next <see cref="ProgramComponent"/> to run.
		/// </summary>
		/// <returns>Next <see cref="ProgramComponent"/> to run</returns>
		/// <remarks>Assume this method is called after <see cref="Run"/> method has finished.</remarks>
		/// <remarks>Override this method if you need to change a runing sequence.</remarks>
		protected override ProgramComponent getNextComponentToRun()
		{
			// When the subblock is commented out, exit is set before the body is entered. The next
			// time control returns here, it leaves the block instead of looping again.
			if(!exit && this.FirstChild != null)
			{
				if(this.IsCommentOut())
				{
					exit = true;
				}
				// Non-executable children are skipped by asking them for the next component.
				if(this.FirstChild.IsExecutable())
				{
					return this.FirstChild;
				}
				else
				{
					return this.FirstChild.GetNextComponentToRun();
				}
			}
			else
			{
				if(exit)
				{
					// When the loop ends, execution leaves the whole For block, not only this
					// subblock.
					BlockComponentBase parent = (BlockComponentBase)this.Parent;
					return parent.GetNextComponentToRunAfterBlockExecution();
				}
				else
				{
					// With no body and no exit, control moves to the next sibling subblock within
					// the block.
					return GetNextComponentToRunAfterBlockExecution();
				}
			}
		}

		/// <summary>
		/// Looks for the first component from outside of this block.
		/// </summary>
		/// <returns>Next component to run after the block execution.</returns>
		/// <remarks>This method is called from parent component's <see cref="GetNextComponentToRun"/> method.</remarks>
		public override ProgramComponent GetNextComponentToRunAfterBlockExecution()
		{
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
				// A For subblock is never the last child of its block, so a null sibling breaks
				// the block structure.
				throw new InvalidOperationException("NextSibling must be specified");
			}
		}

		#endregion //Execution

		#region properties
		/// <summary>
		/// Set variable name.
		/// </summary>
		public string Variable
		{
			get{return this.variable;}
			set
			{
				// The name is stored only if it passes the system-defined label check. When that
				// check fails, the user-defined check runs next so that its own exception can
				// surface. Otherwise the original exception is rethrown and the old name is kept.
				try
				{
					IdentifiableScriptObject.AssertLabelAsSystemDefinedObject(value);
					variable = value;
				}
				catch(InvalidLabelAsSystemDefinedObjectException)
				{
					IdentifiableScriptObject.AssertLabelAsUserDefinedObject(value);
					throw;
				}
			}
		}
		
		/// <summary>
		/// Set of Start value.
		/// </summary>
		public string From
		{
			get{return this.from;}
			set{this.from = value;}
		}
		
		/// <summary>
		/// Set of stop value.
		/// </summary>
		public string To
		{
			get{return this.to;}
			set{this.to = value;}
		}
		
		/// <summary>
		/// Set of step value.
		/// </summary>
		public string Step
		{
			get{return this.step;}
			set{this.step = value;}
		}

		/// <summary>
		/// Get the pool of script objects that can be assigned to Variable
		/// </summary>
		[XmlIgnore]
		public IIdentifiableScriptObjectPool VariableCandidatePool
		{
			get
			{
				// Without a scope callback, an empty pool is returned, so ComponentInserted falls
				// back to "_I".
				if(this.getDefinedScriptObjectPoolCallBack != null)
				{
					IIdentifiableScriptObjectPool scope = this.getDefinedScriptObjectPoolCallBack(this);
					return scope.QueryObjectsByIDType(typeof(Variable));
				}
				else
				{
					return new IdentifiableScriptObjectPool();
				}
			}
		}


		#region private fields
		private string variable;
		private string from;
		private string to;
		private string step;
		private bool exit;
		private bool initialized;
		#endregion //private fields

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

			// Unknown property names are ignored. Missing properties leave the current values in
			// place.
			foreach(Parameter prop in data.Properties)
			{
				if(prop.Name == ForSubblock.TransportKeywords.Variable)
				{
					prop.GetValue(ref this.variable);
				}
				else if(prop.Name == ForSubblock.TransportKeywords.From)
				{
					prop.GetValue(ref this.from);
				}
				else if(prop.Name == ForSubblock.TransportKeywords.To)
				{
					prop.GetValue(ref this.to);
				}
				else if(prop.Name == ForSubblock.TransportKeywords.Step)
				{
					prop.GetValue(ref this.step);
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

			// The property names must match the keywords that Import compares against.
			instruction.AddProperty(ForSubblock.TransportKeywords.Variable, 0, this.variable);
			instruction.AddProperty(ForSubblock.TransportKeywords.From, 0, this.from);
			instruction.AddProperty(ForSubblock.TransportKeywords.To, 0, this.to);
			instruction.AddProperty(ForSubblock.TransportKeywords.Step, 0, this.step);

			return instruction;
		}
		#endregion //ITransportable
		#region Private class
		internal class TransportKeywords
		{
			private const string type = "ForSubblock";
			private const string variable = "Variable";
			private const string from = "From";
			private const string to = "To";
			private const string step = "Step";

			public static string Type{get{return type;}}
			public static string Variable{get{return variable;}}
			public static string From{get{return from;}}
			public static string To{get{return to;}}
			public static string Step{get{return step;}}
		}
		#endregion
	}
}
