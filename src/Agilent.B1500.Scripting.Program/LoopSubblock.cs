using System;
using System.ComponentModel;
using System.Xml.Serialization;

using Agilent.B1500.InterOpModels;
using Agilent.B1500.Transport;
using Agilent.B1500.Scripting.ServiceInterface;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// Representation of subblock to control the block executing the script while the specified condition is met.
	/// </summary>
	public class LoopSubblock : SubblockComponent, ILoopSubblock
	{
		/// <summary>
		/// Creates the object representing subblock to control the block executing the script while the specified condition is met.
		/// </summary>
		public LoopSubblock() : base()
		{}

		#region Copying
		/// <summary>
		/// Constructor used for <see cref="ICloneable.Clone"/> method.
		/// </summary>
		protected LoopSubblock(LoopSubblock source) : base(source)
		{

		}

		/// <summary>
		/// Creates a clone of this subblock.
		/// </summary>
		/// <returns>A clone of this subblock.</returns>
		public override object Clone()
		{
			return new LoopSubblock(this);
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
				// Only null is accepted, because the loop subblock opens its block and may never
				// gain a previous sibling. Any other value throws.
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

			// The loop is shown as exactly one source line, with its indent, breakpoint and
			// comment state taken from this component.
			info[0] = new LineInfo(ProgramComponentStatements.LoopStatement, GetIndentToDisplay(), IsBreakPointVisible(), IsCommentOut());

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
			// ExitLoopLine is added to the defaults before the base merge runs, so it is offered
			// inside the loop.
			builtins.Add(new ExitLoopLineProvider());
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
		/// If BuildBlockUniqueProviderCandidates method is not overridden, ExitLoopLine will be unique per LoopBlock, 
		/// because ExitLine is prepared for the Parent component.
		/// </remarks>
		public override ProgramComponentProviderSet BuildBlockUniqueProviderCandidates(ProgramComponentProviderSet candidates)
		{
			// A null Parent is allowed and skipped. A Parent that is not a BlockComponentBase
			// makes this cast throw.
			BlockComponentBase parent = (BlockComponentBase)this.Parent;
			if(parent != null)
			{
				candidates = parent.BuildBlockUniqueProviderCandidates(candidates);
			}
			// Added after the parent's candidates have been gathered, so each loop contributes its
			// own ExitLoopLine on top of those of enclosing blocks.
			candidates.Add(new ExitLoopLineProvider());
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
			// Clears the exit flag so a new run enters the body again. Without this, a loop exited
			// once would skip straight past its block on every later run.
			exit = false;
		}

		/// <summary>
		/// Execute the action for this component.
		/// </summary>
		/// <param name="pool">A scope if script objects visible from this block.</param>
		/// <remarks>Override this method if you need some action when the program is executed.</remarks>
		protected override void run(IdentifiableScriptObjectPool  pool)
		{
		}

		/// <summary>
		/// Get next <see cref="ProgramComponent"/> to run.
		/// </summary>
		/// <returns>Next <see cref="ProgramComponent"/> to run</returns>
		/// <remarks>Assume this method is called after <see cref="Run"/> method has finished.</remarks>
		/// <remarks>Override this method if you need to change a runing sequence.</remarks>
		protected override ProgramComponent getNextComponentToRun()
		{
			// While exit is false, every request re-enters the body from FirstChild. A first child
			// that is not executable is skipped through its own successor lookup.
			if(!exit && this.FirstChild != null)
			{
				// A commented-out loop sets exit, so the next request after this pass leaves the
				// whole block instead of returning to the body.
				if(this.IsCommentOut())
				{
					exit = true;
				}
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
					// Exit jumps past the enclosing block, not to this subblock's next sibling, so
					// a Parent is required here.
					BlockComponentBase parent = (BlockComponentBase)this.Parent;
					return parent.GetNextComponentToRunAfterBlockExecution();
				}
				else
				{
					// With no body and no exit, control moves to this subblock's next sibling
					// inside the block.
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
			// A next sibling is required, otherwise this throws. A non-executable sibling hands
			// off to its own successor lookup, so the first executable component is returned.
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

		#endregion //Execution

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
			// Only CommentOut is transported. The exit flag is execution state and is neither
			// imported nor exported.
			this.CommentOut = data.CommentOut;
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
			return instruction;
		}
		#endregion //ITransportable

		#region private classes
		internal class TransportKeywords
		{
			private const string type = "LoopSubblock";
	
			public static string Type{get{return type;}}
		}
		#endregion //private classes

		#region private properties
		/// <summary>
		/// Set only when a commented-out loop is entered, and cleared only by
		/// ResetSubblockExecutionState.
		/// </summary>
		private bool exit;
		#endregion //private properties
	}
}
