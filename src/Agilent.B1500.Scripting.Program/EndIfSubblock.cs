// $Header:$
using System;
using Agilent.B1500.Transport;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// Corresponds to the [Endif] sentence of "Conditional Branch".
	/// </summary>
	/// <remarks>
	/// Example code in SPL:<br/>
	/// <br/>
	///		If 1 == 1<br/>
	///			UserFunction10 ()<br/>
	///		Elseif<br/>
	///			UserFunction11 ()<br/>
	///		Else<br/>
	///			UserFunction12 ()<br/>
	///		EndIf<br/>
	/// </remarks>
	public class EndIfSubblock :
		SubblockComponent,
		IEndIfSubblock
	{
		/// <summary> Initializes the private data of this instance.
		/// </summary>
		public EndIfSubblock()
		{
		}

		/// <summary> Copy constructor
		/// </summary>
		/// <param name="source"> ProgramComponent object to be copied</param>
		protected EndIfSubblock(EndIfSubblock source) : base(source)
		{
		}

		/// <summary>
		/// <para>Copies this instance as a new independent instance.
		/// There is no shared object by calling this method.</para>
		/// </summary>
		/// <returns>The copy of this instance.</returns>
		public override object Clone()
		{
			// EndIfSubblock has no fields of its own, so the base copy constructor carries all of
			// its state.
			return new EndIfSubblock(this);
		}

		/// <summary>
		/// Checks and sets the sibling link from this instance to the subsequent ProgramComponent.
		/// Overrides the setter to disallow to set other than null.
		/// </summary>
		public override ProgramComponent NextSibling
		{
			get { return base.NextSibling; }
			// An EndIf closes its conditional block, so nothing may follow it. Only null is
			// accepted here, and any other component throws InvalidOperationException.
			set
			{
				if (value == null)
				{
					base.NextSibling = value;
				}
				else
				{
					throw new InvalidOperationException(
						"Cannot set this property except null value");
				}
			}
		}

		/// <summary>
		/// Obtains the texts to be displayed on each lines of SMU - Developer.
		/// </summary>
		public override LineInfo[] GetLineInfo()
		{
			// An EndIf always occupies exactly one display line, and its statement text takes no
			// arguments.
			LineInfo [] lineInfoArray = new LineInfo[1];
			lineInfoArray[0] = new LineInfo(
				ProgramComponentStatements.EndIfStatement,
				GetIndentToDisplay(),
				IsBreakPointVisible(),
				IsCommentOut());
			return lineInfoArray;
		}

		/// <summary>
		/// Delegates to the parent component always.
		/// </summary>
		/// <returns>The updated list.</returns>
		public override ProgramComponentProviderSet BuildProviderCandidates(ProgramComponentProviderSet builtins)
		{
			// EndIf adds no candidates of its own. It offers whatever the enclosing block offers,
			// so inserting at an EndIf line behaves like inserting into the conditional block.
			return Parent.BuildProviderCandidates(builtins);
		}

		/// <summary>
		/// Insert the component in order to develop the program by a user.
		/// </summary>
		/// <param name="comp">The component which the user want to insert.</param>
		/// <remarks>
		/// If the instance get a request to insert from developer,
		/// because this is not insertable, it needs to ask it's parent instead of itself.
		/// </remarks>
		public override void Insert(ProgramComponent comp)
		{
			// Blocks and lines are handed to the enclosing If block. Any other component, such as
			// another subblock, cannot live inside that block, so it goes one level further up to
			// the grandparent.
			if (comp is BlockComponent || comp is LineComponent)
			{
				Parent.Insert(comp);
			}
			else
			{
				Parent.Parent.Insert(comp);
			}
		}

		/// <summary>
		/// Gets the subblock type.
		/// </summary>
		public override SubblockType SubblockType
		{
			// Mandatory like the If subblock, so every conditional block keeps its closing EndIf.
			get { return SubblockType.MandatoryExclusive; }
		}

		/// <summary>
		/// Performs the intended functionality of this instance.
		/// </summary>
		/// <param name="pool">Contains references to scripting objects used in the execution.</param>
		protected override void run(IdentifiableScriptObjectPool pool)
		{
			// Reaching EndIf only marks the end of a taken branch, so there is nothing to execute.
			return;
		}

		/// <summary>
		/// Decides which program component should be included.
		/// </summary>
		/// <returns>The reference to the program component.</returns>
		protected override ProgramComponent getNextComponentToRun()
		{
			// After EndIf, execution continues wherever the whole conditional block continues.
			return GetNextComponentToRunAfterBlockExecution();
		}

		/// <summary>
		/// Returns the next program component saved at the else/elseif block as the subsequent component after block execution.
		/// </summary>
		/// <returns>The reference to the program component.</returns>
		public override ProgramComponent GetNextComponentToRunAfterBlockExecution()
		{
			// Parent must be a BlockComponentBase. Any other parent throws InvalidCastException
			// here.
			BlockComponentBase blockComp = (BlockComponentBase)Parent;
			return blockComp.GetNextComponentToRunAfterBlockExecution();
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
			// Only the comment-out flag travels, because EndIf has no other settings.
			this.CommentOut = data.CommentOut;
		}
		/// <summary>
		/// Creates the transport object from the field values.
		/// </summary>
		/// <returns>A transport object which can travel through Remoting boundary.</returns>
		public override ProgramInstruction Export()
		{
			ProgramInstruction retVal = new ProgramInstruction(ComponentType);
			retVal.CommentOut = CommentOut;
			return retVal;
		}

		/// <summary>
		/// Transport keyword nested class
		/// </summary>
		internal class TransportKeywords
		{
			/// <summary>
			/// This type identifier is written by Export and compared when components are imported.
			/// </summary>
			private const string type = "EndIfSubblock";
			public static string Type
			{
				get { return type; }
			}
		}
	}
}
