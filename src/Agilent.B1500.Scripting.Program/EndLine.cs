// $Header:$
using System;
using Agilent.B1500.Scripting;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// <para>Represents END statement line.</para>
	/// </summary>
	public class EndLine :
		LineComponent,
		IEndLine
	{
		/// <summary> Initializes the private data of this instance.
		/// </summary>
		public EndLine()
		{
		}

		/// <summary> Copy constructor
		/// </summary>
		/// <param name="source"> ProgramComponent object to be copied</param>
		protected EndLine(EndLine source) : base(source)
		{
		}

		/// <summary>
		/// <para>Copies this instance as a new independent instance.
		/// There is no shared object by calling this method.</para>
		/// </summary>
		/// <returns>The copy of this instance.</returns>
		public override object Clone()
		{
			return new EndLine(this);
		}

		/// <summary>
		/// Obtains the texts to be displayed on each lines of SMU - Developer.
		/// </summary>
		public override LineInfo[] GetLineInfo()
		{
			LineInfo [] lineInfoArray = new LineInfo[1];
			lineInfoArray[0] = new LineInfo(
				ProgramComponentStatements.EndStatement,
				GetIndentToDisplay(),
				IsBreakPointVisible(),
				IsCommentOut());
			return lineInfoArray;
		}

		/// <summary>
		/// Gets the flag whether the instance can be displayed on the SMU - Service.
		/// </summary>
		/// <returns>When true, the instance is visible on the SMU - Service.
		/// Otherwise, false.</returns>
		public override bool IsVisible()
		{
			return true;
		}

		/// <summary>
		/// Performs the intended functionality of this instance.
		/// </summary>
		/// <param name="pool">Contains references to scripting objects used in the execution.</param>
		protected override void run(IdentifiableScriptObjectPool pool)
		{
			// Find the innermost enclosing Try, OnError or Finally subblock, then walk back
			// through its previous siblings to the Try subblock and mark it ForcedToEnd. Outer try
			// structures are left alone, and outside any try structure run does nothing.
			for (ProgramComponent comp = Parent;
				null != comp;
				comp = comp.Parent)
			{
				if ((comp is TrySubblock) ||
					(comp is OnErrorSubblock) ||
					(comp is FinallySubblock))
				{
					// The walk starts at the found subblock itself, so an END directly inside a
					// Try subblock marks that subblock.
					while (null != comp)
					{
						if (comp is TrySubblock)
						{
							TrySubblock trySubblock = (TrySubblock)comp;
							trySubblock.BlockStatus = BlockStatus.ForcedToEnd;
							return;
						}
						comp = comp.PrevSibling;
					}
					// An OnError or Finally subblock with no Try subblock before it in its list is
					// a broken structure.
					throw new InvalidOperationException(
						"TrySubblock must be in the list");
				}
			}
		}

		/// <summary>
		/// Decides which program component should be included.
		/// </summary>
		/// <returns>The reference to the program component.</returns>
		protected override ProgramComponent getNextComponentToRun()
		{
			// Inside a Try or OnError subblock, END jumps ahead to the Finally subblock if one
			// follows, otherwise to EndTry. A Finally ancestor is not matched, so the search keeps
			// climbing past it.
			for (ProgramComponent comp = Parent;
				null != comp;
				comp = comp.Parent)
			{
				if (comp is TrySubblock ||
					comp is OnErrorSubblock)
				{
					for (comp = comp.NextSibling;
						null != comp;
						comp = comp.NextSibling)
					{
						if (comp is FinallySubblock)
						{
							return comp;
						}
						if (comp is EndTrySubblock)
						{
							return comp;
						}
					}
				}
			}
			// There is no next component when no enclosing Try or OnError subblock is found.
			return null;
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
			private const string type = "EndLine";
			public static string Type
			{
				get { return type; }
			}
		}
	}
}
