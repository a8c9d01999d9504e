/*
 * Implements the ON ERROR part of a BLOCK structure, together with the provider that creates it.
 * When run, it finds the nearest preceding TrySubblock sibling. If that block is in the
 * ErrorPropagating state, it marks it ErrorHandled and execution then enters this subblock's
 * children. Otherwise the body is skipped and control moves on to the next sibling. A
 * FinallySubblock or EndTrySubblock must follow somewhere later in the sibling list. The provider
 * creates these subblocks, stamps them with its keyword and recognizes them by type.
 */
using System;
using Agilent.B1500.Transport;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// Summary description for OnErrorSubblock.
	/// </summary>
	public class OnErrorSubblock : SubblockComponent, IOnErrorSubblock
	{
		public OnErrorSubblock()
		{
			
		}

		protected OnErrorSubblock(OnErrorSubblock source)
			:base(source)
		{
		}

		public override object Clone()
		{
			return new OnErrorSubblock(this);
		}

		public override LineInfo[] GetLineInfo()
		{
			LineInfo[] lineInfo;

			lineInfo = new LineInfo[1];
			lineInfo[0] = new LineInfo(
				ProgramComponentStatements.OnErrorStatement,
				GetIndentToDisplay(),
				IsBreakPointVisible(),
				IsCommentOut());

			return lineInfo;
		}

		/// <summary>
		/// A FINALLY provider is offered only when the next sibling is not already a
		/// FinallySubblock. The base candidates are then added.
		/// </summary>
		public override ProgramComponentProviderSet BuildProviderCandidates(ProgramComponentProviderSet builtins)
		{
			if(!(NextSibling is FinallySubblock))
				builtins.Add(new FinallySubblockProvider());

			return base.BuildProviderCandidates(builtins);
		}

		public override Agilent.B1500.Scripting.Program.SubblockType SubblockType
		{
			get
			{
				return Agilent.B1500.Scripting.Program.SubblockType.OptionalExclusive;
			}
		}

		/// <summary>
		/// Changing ErrorPropagating to ErrorHandled is the signal that makes getNextComponentToRun
		/// enter this subblock's body. Any other status is left alone, and the body is skipped.
		/// </summary>
		protected override void run(IdentifiableScriptObjectPool pool)
		{
			TrySubblock trySub = findTrySubblock();

			if(trySub.BlockStatus == BlockStatus.ErrorPropagating)
			{
				trySub.BlockStatus = BlockStatus.ErrorHandled;
			}
		}

		/// <summary>
		/// Reads the status that run may have just changed, so it depends on run having executed
		/// first. If the first child is not executable, that child's own GetNextComponentToRun
		/// picks the next candidate. With no children, or with no handled error, control passes on.
		/// </summary>
		protected override ProgramComponent getNextComponentToRun()
		{
			TrySubblock trySub = findTrySubblock();

			if(trySub.BlockStatus == BlockStatus.ErrorHandled && this.FirstChild != null)
			{
				if(this.FirstChild.IsExecutable())
				{
					return this.FirstChild;
				}
				return this.FirstChild.GetNextComponentToRun();
			}

			return GetNextComponentToRunAfterBlockExecution();
		}

		/// <summary>
		/// The loop only checks that a FinallySubblock or EndTrySubblock appears somewhere after
		/// this subblock. The value returned is always the immediate next sibling, whatever its
		/// type. If neither type is found, it throws.
		/// </summary>
		public override ProgramComponent GetNextComponentToRunAfterBlockExecution()
		{
			for(ProgramComponent c = NextSibling; c != null; c = c.NextSibling)
			{
				if(c is FinallySubblock || c is EndTrySubblock)
				{
					return NextSibling;
				}
			}

			throw new InvalidOperationException("At least EndTrySubblock must be included in this list");
		}

		/// <summary>
		/// Walks backwards through the previous siblings and returns the nearest TrySubblock.
		/// Throws when no TrySubblock comes before this subblock.
		/// </summary>
		private TrySubblock findTrySubblock()
		{
			for(ProgramComponent c = PrevSibling; c != null; c = c.PrevSibling)
			{
				if(c is TrySubblock)
				{
					return (TrySubblock)c;
				}
			}

			throw new InvalidOperationException("Subblock must be in the list");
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
			private const string type = "OnErrorSubblock";

			public static string Type
			{
				get
				{
					return type;
				}
			}
		}
	}

	internal class OnErrorSubblockProvider : BuiltInProgramComponentProvider
	{
		/// <summary>
		/// The bitmap is loaded once per type from the OnErrorSubblock.bmp resource stored
		/// alongside this type. Every Icon call wraps the same shared image in a new
		/// RasterImageBearer.
		/// </summary>
		private static readonly System.Drawing.Image icon;
		
		static OnErrorSubblockProvider()
		{
			icon = new System.Drawing.Bitmap(typeof(OnErrorSubblockProvider), "OnErrorSubblock.bmp");
		}

		public OnErrorSubblockProvider()
			: this(Agilent.B1500.Scripting.Program.ProviderOrder.OnErrorSubblockProviderOrder)
		{
		}
		public OnErrorSubblockProvider(int initOrder)
			: base(initOrder)
		{
		}

		public override string Name
		{
			get
			{
				return Agilent.B1500.Scripting.Program.ProviderNames.OnErrorSubblockProviderName;
			}
		}

		public override RasterImageBearer Icon
		{
			get
			{
				return new RasterImageBearer(icon);
			}
		}

		/// <summary>
		/// The component is stamped with this provider's keyword; provider sets look providers up
		/// by that keyword.
		/// </summary>
		public override IProgramComponent CreateProgramComponent()
		{
			ProgramComponent c = new OnErrorSubblock();
			c.ProviderKeyword = this.Keyword;
			return c;
		}

		public override bool IsProgramComponentProvider(IProgramComponent component)
		{
			return component is OnErrorSubblock;
		}
	}
}
