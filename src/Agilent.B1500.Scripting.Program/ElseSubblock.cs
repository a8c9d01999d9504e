// $Header:$
using System;
using Agilent.B1500.Scripting;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// <para> Corresponds to the [Else] sentence in a "Conditional Branch" block.
	/// The position is such that it must be between "If"-"EndIf".
	/// The else subblock will be executed only when none of the preceding conditions held.
	/// In a "Conditional Branch" block that it has a second condition for [Elseif] with else,
	/// [Endif] must come last.
	/// </para>
	/// Example code in SPL:<br/>
	///	 <br/>
	///		If 1 == 1<br/>
	///			UserFunction10 ()<br/>
	///		Else<br/>
	///			UserFunction11 ()<br/>
	///		EndIf<br/>
	/// </summary>
	public class ElseSubblock :
		SubblockComponent,
		IElseSubblock
	{
		/// <summary> Initializes the private data of this instance.
		/// </summary>
		public ElseSubblock()
		{
		}

		/// <summary> Copy constructor
		/// </summary>
		/// <param name="source"> ProgramComponent object to be copied</param>
		protected ElseSubblock(ElseSubblock source) : base(source)
		{
		}

		/// <summary>
		/// <para>Copies this instance as a new independent instance.
		/// There is no shared object by calling this method.</para>
		/// </summary>
		/// <returns>The copy of this instance.</returns>
		public override object Clone()
		{
			return new ElseSubblock(this);
		}

		/// <summary>
		/// Obtains the texts to be displayed on each lines of SMU - Developer.
		/// </summary>
		public override LineInfo[] GetLineInfo()
		{
			// One display line that carries the breakpoint and comment-out flags.
			LineInfo [] lineInfoArray = new LineInfo[1];
			lineInfoArray[0] = new LineInfo(
				ProgramComponentStatements.ElseStatement,
				GetIndentToDisplay(),
				IsBreakPointVisible(),
				IsCommentOut());
			return lineInfoArray;
		}

		/// <summary>
		/// Gets the subblock type OptionalExclusive.
		/// </summary>
		/// <remarks>
		/// The else subblock will be evaluated if the preceding conditional branch conditions like "if" and "elseif" are false.
		/// </remarks>
		public override SubblockType SubblockType
		{
			// OptionalExclusive makes IsMandatory false and IsExclusive true.
			get { return SubblockType.OptionalExclusive; }
		}

		/// <summary>
		/// Performs the intended functionality of this instance.
		/// </summary>
		/// <param name="pool">Contains references to scripting objects used in the execution.</param>
		protected override void run(IdentifiableScriptObjectPool pool)
		{
			// Else itself has no action; its body is reached through getNextComponentToRun.
			return;
		}

		/// <summary>
		/// Decides which program component should be included.
		/// </summary>
		/// <returns>The reference to the program component.</returns>
		protected override ProgramComponent getNextComponentToRun()
		{
			// Step into the body. A non-executable first child, such as a comment line, is asked
			// for the next runnable component. An empty else goes straight past the block.
			if (FirstChild != null)
			{
				if (FirstChild.IsExecutable())
				{
					return FirstChild;
				}
				return FirstChild.GetNextComponentToRun();
			}
			return GetNextComponentToRunAfterBlockExecution();
		}

		/// <summary>
		/// Returns the next sibling program component as the subsequent component after block execution.
		/// </summary>
		/// <returns>The reference to the program component.</returns>
		public override ProgramComponent GetNextComponentToRunAfterBlockExecution()
		{
			// Continue at the next sibling, skipping non-executable ones the same way as for the
			// first child.
			if (NextSibling != null)
			{
				if (NextSibling.IsExecutable())
				{
					return NextSibling;
				}
				return NextSibling.GetNextComponentToRun();
			}
			// An else subblock must be followed by a sibling; as the last item in its list it
			// throws.
			throw new InvalidOperationException("NextSibling must be specified");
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
			// Only the comment-out flag is carried, because an else subblock has no other data.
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
			private const string type = "ElseSubblock";
			public static string Type
			{
				get { return type; }
			}
		}
	}
}
