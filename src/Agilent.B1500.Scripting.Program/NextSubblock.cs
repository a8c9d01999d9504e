/*
 * Represents the NEXT line that closes a FOR block. It sits right after a ForSubblock sibling,
 * shows that sibling's loop variable, and may have no following sibling. It does no work of its
 * own and sends execution back to that previous sibling. Insertions and provider lists are passed
 * up the tree, and import/export carries only the comment-out flag.
 */
using System;
using Agilent.B1500.Transport;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// Summary description for NextSubblock.
	/// </summary>
	public class NextSubblock : SubblockComponent, INextSubblock
	{
		public NextSubblock()
		{
			
		}

		protected NextSubblock(NextSubblock source)
			:base(source)
		{
		}

		public override object Clone()
		{
			return new NextSubblock(this);
		}

		/// <summary>
		/// The only value accepted is null; any non-null assignment throws, so nothing can be
		/// chained after this subblock.
		/// </summary>
		public override ProgramComponent NextSibling
		{
			get
			{
				return base.NextSibling;
			}
			set
			{
				if(value == null)
					base.NextSibling = value;
				else
					throw new InvalidOperationException("Cannot set this property except null value");
			}
		}

		public override LineInfo[] GetLineInfo()
		{
			LineInfo[] lineInfo;
			// This cast assumes the previous sibling is a ForSubblock and throws
			// InvalidCastException otherwise. For a loop variable i, the line reads "NEXT i".
			ForSubblock forSub = (ForSubblock)this.PrevSibling;

			lineInfo = new LineInfo[1];
			string info = string.Format(
				ProgramComponentStatements.NextStatement,
				forSub.Variable);
			lineInfo[0] = new LineInfo(info,
				GetIndentToDisplay(),
				IsBreakPointVisible(),
				IsCommentOut());
			return lineInfo;
		}

		public override ProgramComponentProviderSet BuildProviderCandidates(ProgramComponentProviderSet builtins)
		{
			return Parent.BuildProviderCandidates(builtins);
		}

		/// <summary>
		/// Block and line components are handed to the parent, the enclosing FOR block. Anything
		/// else, such as another subblock, goes one level higher to the grandparent.
		/// </summary>
		public override void Insert(ProgramComponent comp)
		{
			if(comp is BlockComponent ||
				comp is LineComponent)
			{
				Parent.Insert(comp);
			}
			else
			{
				Parent.Parent.Insert(comp);
			}
		}

		public override Agilent.B1500.Scripting.Program.SubblockType SubblockType
		{
			get
			{
				return Agilent.B1500.Scripting.Program.SubblockType.MandatoryExclusive;
			}
		}

		/// <summary>
		/// Reaching this subblock does nothing; loop control is left to the preceding sibling.
		/// </summary>
		protected override void run(IdentifiableScriptObjectPool pool)
		{
		}

		protected override ProgramComponent getNextComponentToRun()
		{
			return GetNextComponentToRunAfterBlockExecution();
		}

		public override ProgramComponent GetNextComponentToRunAfterBlockExecution()
		{
			// Returning to the previous sibling, the FOR subblock, lets it decide whether another
			// iteration runs.
			return this.PrevSibling;
		}

		public override string ComponentType
		{
			get
			{
				return TransportKeywords.Type;
			}
		}

		public override void Import(ProgramInstruction data)
		{
			this.CommentOut = data.CommentOut;
		}

		public override ProgramInstruction Export()
		{
			ProgramInstruction ret = new ProgramInstruction(this.ComponentType);

			ret.CommentOut = this.CommentOut;

			return ret;
		}

		internal class TransportKeywords
		{
			private const string type = "NextSubblock";

			public static string Type
			{
				get
				{
					return type;
				}
			}
		}
	}
}
