/*
 * Defines statement components for a program tree: the ends of loop and try blocks, error and exit
 * lines, the finally section and the for block, plus providers that create some of them. Each
 * component shows one display line, can clone itself, and exports or imports a ProgramInstruction
 * holding only its type keyword and comment-out flag. At run time each component's run does its
 * work and getNextComponentToRun picks the next component by walking Parent, PrevSibling,
 * NextSibling and FirstChild links. Providers supply a name, an embedded icon and an ordering
 * value, create their component tagged with the provider keyword, and recognise their own
 * component by type.
 */
using System;
using System.Drawing;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.Scripting.ServiceInterface;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// Closing marker of a loop block; it does no work when run and hands control back to its
	/// previous sibling.
	/// </summary>
	public class EndLoopSubblock : SubblockComponent, IEndLoopSubblock
	{
		public EndLoopSubblock() : base()
		{
		}
		protected EndLoopSubblock(EndLoopSubblock source) : base(source)
		{
		}

		#region Implementation of ICloneable

		public override object Clone()
		{
			return new EndLoopSubblock(this);
		}
		#endregion

		#region NextSibling Property
		public override ProgramComponent NextSibling 
		{
			get
			{
				return base.NextSibling;
			}
			set
			{
				// Only null is accepted, so the end marker stays last in its sibling list;
				// assigning any other component throws InvalidOperationException.
				if(value != null)
				{
					throw new InvalidOperationException("Cannot set this property except null value");
				}
				base.NextSibling = value;
			}
		}
		#endregion
		#region GetLineInfo() Method
		/// <summary>
		/// One display line with the end-loop statement text; indent, breakpoint and comment-out
		/// state come from the base class.
		/// </summary>
		public override LineInfo[] GetLineInfo()
		{
			LineInfo[] lines = new LineInfo[1];
			lines[0] = new LineInfo(ProgramComponentStatements.EndLoopStatement, GetIndentToDisplay(), IsBreakPointVisible(), IsCommentOut());
			return lines;
		}
		#endregion
		#region BuildProviderCandidates() Method
		/// <summary>
		/// Candidates come from the parent block, so the components offered at the end marker are
		/// the same as those offered for the block itself.
		/// </summary>
		public override ProgramComponentProviderSet BuildProviderCandidates(ProgramComponentProviderSet builtins)
		{
			return Parent.BuildProviderCandidates(builtins);
		}
		#endregion

		#region Insert Method
		/// <summary>
		/// Nothing may follow the end marker, so blocks and lines go to the parent block's Insert,
		/// and any other kind, such as a subblock, goes one level higher to the grandparent.
		/// </summary>
		public override void Insert(ProgramComponent comp)
		{
			if(comp is BlockComponent || comp is LineComponent)
			{
				Parent.Insert(comp);
			}
			else
			{
				Parent.Parent.Insert(comp);
			}
		}
		#endregion

		#region Implementation of SubblockType
		public override SubblockType SubblockType
		{
			get
			{
				return SubblockType.MandatoryExclusive;
			}
		}
		#endregion

		protected override void run(IdentifiableScriptObjectPool pool)
		{
		}

		protected override ProgramComponent getNextComponentToRun()
		{
			return GetNextComponentToRunAfterBlockExecution();
		}

		/// <summary>
		/// Returning the previous sibling sends control back into the loop's body section, which
		/// then decides whether the loop repeats or ends.
		/// </summary>
		public override ProgramComponent GetNextComponentToRunAfterBlockExecution()
		{
			return PrevSibling;
		}

		#region Transport methods

		public override string ComponentType
		{
			get
			{
				return TransportKeywords.Type;
			}
		}

		/// <summary>
		/// The transport record carries only the comment-out flag, so that flag is all an import
		/// restores.
		/// </summary>
		public override void Import(ProgramInstruction data)
		{
			CommentOut = data.CommentOut;
		}

		public override ProgramInstruction Export()
		{
			ProgramInstruction comp = new ProgramInstruction(ComponentType);
			comp.CommentOut = CommentOut;
			return comp;
		}

		/// <summary>
		/// Supplies the type keyword written into exported instructions through ComponentType.
		/// </summary>
		internal class TransportKeywords
		{
			private static string type = "EndLoopSubblock";

			static public string Type
			{
				get { return type; }
			}
		}
		#endregion
	}

	/// <summary>
	/// Closing marker of a try block; how the try ends depends on the status of the TrySubblock
	/// found among its earlier siblings.
	/// </summary>
	public class EndTrySubblock: SubblockComponent, IEndTrySubblock
	{
		public EndTrySubblock() : base()
		{
		}
		protected EndTrySubblock(EndTrySubblock source) : base(source)
		{
		}

		#region Implementation of ICloneable

		public override object Clone()
		{
			return new EndTrySubblock(this);
		}
		#endregion

		#region NextSibling Property
		public override ProgramComponent NextSibling 
		{
			get
			{
				return base.NextSibling;
			}
			set
			{
				if(value != null)
				{
					throw new InvalidOperationException("Cannot set this property except null value");
				}
				base.NextSibling = value;
			}
		}
		#endregion
		#region GetLineInfo() Method
		public override LineInfo[] GetLineInfo()
		{
			LineInfo[] lines = new LineInfo[1];
			lines[0] = new LineInfo(ProgramComponentStatements.EndTryStatement, GetIndentToDisplay(), IsBreakPointVisible(), IsCommentOut());
			return lines;
		}
		#endregion
		#region BuildProviderCandidates() Method
		public override ProgramComponentProviderSet BuildProviderCandidates(ProgramComponentProviderSet builtins)
		{
			return Parent.BuildProviderCandidates(builtins);
		}
		#endregion

		#region Insert Method
		public override void Insert(ProgramComponent comp)
		{
			if(comp is BlockComponent || comp is LineComponent)
			{
				Parent.Insert(comp);
			}
			else
			{
				Parent.Parent.Insert(comp);
			}
		}
		#endregion

		#region Implementation of SubblockType
		public override SubblockType SubblockType
		{
			get
			{
				return SubblockType.MandatoryExclusive;
			}
		}
		#endregion

		/// <summary>
		/// ErrorPropagating rethrows the exception held by the try subblock. ForcedToEnd is passed
		/// outward: the walk starts at the parent block, so it reaches the subblock that holds this
		/// try block. If that nearest Try, OnError or Finally subblock is a TrySubblock it is
		/// marked ForcedToEnd as well; if it is an OnError or Finally subblock,
		/// InvalidOperationException is thrown. When no such ancestor exists, nothing happens.
		/// </summary>
		protected override void run(IdentifiableScriptObjectPool pool)
		{
			TrySubblock trySub = findTrySubblock();
			if(trySub.BlockStatus == BlockStatus.ErrorPropagating)
			{
				propagateException(trySub.PropagatingException);
			}
			else if(trySub.BlockStatus == BlockStatus.ForcedToEnd)
			{
				for(ProgramComponent loop = Parent; loop != null; loop = loop.Parent)
				{
					if(loop is TrySubblock || loop is OnErrorSubblock || loop is FinallySubblock)
					{
						if(loop is TrySubblock)
						{
							TrySubblock sub = (TrySubblock)loop;
							sub.BlockStatus = BlockStatus.ForcedToEnd;
						}
						else
						{
							throw new InvalidOperationException("TrySubblock must be in the list");
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same status as run, so the status must not change between run and this call.
		/// </summary>
		protected override ProgramComponent getNextComponentToRun()
		{
			TrySubblock trySub = findTrySubblock();
			if(trySub.BlockStatus == BlockStatus.ErrorPropagating)
			{
				return getPropagatedExceptionHandler();
			}
			if(trySub.BlockStatus == BlockStatus.ForcedToEnd)
			{
				// Climbs to the nearest enclosing Try or OnError subblock, then scans its later
				// siblings for a Finally or EndTry subblock. The outer try's finally section, if
				// any, therefore runs before control leaves it.
				for(ProgramComponent loop = Parent; loop != null; loop = loop.Parent)
				{
					if(loop is TrySubblock || loop is OnErrorSubblock)
					{
						for(loop = loop.NextSibling; loop != null; loop = loop.NextSibling)
						{
							if(loop is FinallySubblock || loop is EndTrySubblock)
							{
								return loop;
							}
						}
					}
				}
				// Reached when no enclosing Try or OnError subblock exists.
				return null;
			}
			return GetNextComponentToRunAfterBlockExecution();
		}

		public override ProgramComponent GetNextComponentToRunAfterBlockExecution()
		{
			// Parent must be a BlockComponentBase, or the cast throws InvalidCastException; the
			// try block then decides what runs after it.
			BlockComponentBase blk = (BlockComponentBase)Parent;
			return blk.GetNextComponentToRunAfterBlockExecution();
		}

		/// <summary>
		/// Searches backwards from this marker, so the nearest earlier TrySubblock in the same list
		/// is found; if there is none, InvalidOperationException is thrown.
		/// </summary>
		private TrySubblock findTrySubblock()
		{
			for(ProgramComponent loop = PrevSibling; loop != null; loop = loop.PrevSibling)
			{
				if(loop is TrySubblock)
				{
					return(TrySubblock)loop;
				}
			}
			throw new InvalidOperationException("TrySubblock must be in the list");
		}

		#region Transport methods

		public override string ComponentType
		{
			get
			{
				return TransportKeywords.Type;
			}
		}

		public override void Import(ProgramInstruction data)
		{
			CommentOut = data.CommentOut;
		}

		public override ProgramInstruction Export()
		{
			ProgramInstruction comp = new ProgramInstruction(ComponentType);
			comp.CommentOut = CommentOut;
			return comp;
		}

		internal class TransportKeywords
		{
			private static string type = "EndTrySubblock";

			static public string Type
			{
				get { return type; }
			}
		}
		#endregion
	}

	/// <summary>
	/// Statement that raises an error on purpose: running it always throws ForcedErrorException.
	/// </summary>
	public class ErrorLine : LineComponent, IErrorLine
	{
		public ErrorLine() : base()
		{}

		protected ErrorLine(ErrorLine source) : base(source)
		{}

		#region Implementation of ICloneable

		public override object Clone()
		{
			return new ErrorLine(this);
		}
		#endregion

		#region GetLineInfo Method

		public override LineInfo[] GetLineInfo()
		{
			LineInfo[] lines = new LineInfo[1];
			lines[0] = new LineInfo(ProgramComponentStatements.ErrorStatement, GetIndentToDisplay(), IsBreakPointVisible(), IsCommentOut());
			return lines;
		}
		#endregion

		/// <summary>
		/// Always true, unlike subblock markers whose visibility the base classes decide.
		/// </summary>
		public override bool IsVisible()
		{
			return true;
		}

		protected override void run(IdentifiableScriptObjectPool pool)
		{
			throw new ForcedErrorException();
		}

		#region Transport methods

		public override string ComponentType
		{
			get
			{
				return TransportKeywords.Type;
			}
		}

		public override void Import(ProgramInstruction data)
		{
			CommentOut = data.CommentOut;
		}

		public override ProgramInstruction Export()
		{
			ProgramInstruction comp = new ProgramInstruction(ComponentType);
			comp.CommentOut = CommentOut;
			return comp;
		}

		internal class TransportKeywords
		{
			private static string type = "ErrorLine";

			static public string Type
			{
				get { return type; }
			}
		}
		#endregion
	}

	/// <summary>
	/// Built-in provider for ErrorLine.
	/// </summary>
	internal class ErrorLineProvider: BuiltInProgramComponentProvider
	{
		/// <summary>
		/// The Bitmap is loaded once from the embedded resource next to this type and shared by
		/// every Icon call.
		/// </summary>
		private static readonly Image icon;

		static ErrorLineProvider()
		{
			icon = new Bitmap(typeof(ErrorLineProvider), "ErrorLine.bmp");
		}

		/// <summary>
		/// The default order comes from ProviderOrder; the other constructor lets a caller set it.
		/// </summary>
		public ErrorLineProvider() : this(ProviderOrder.ErrorLineProviderOrder)
		{
		}
		public ErrorLineProvider(int initOrder) : base(initOrder)
		{
		}

		#region Name property
		public override string Name
		{
			get
			{
				return ProviderNames.ErrorLineProviderName;
			}
		}
		#endregion

		#region Icon Property
		public override RasterImageBearer Icon
		{
			get
			{
				// Each call wraps the same shared image in a new RasterImageBearer.
				return new RasterImageBearer(icon);
			}
		}
		#endregion

		#region CreateProgramComponent Method
		public override IProgramComponent CreateProgramComponent()
		{
			// The provider keyword is stored on the component so it can be matched back to this
			// provider.
			ProgramComponent instance = new ErrorLine();
			instance.ProviderKeyword = Keyword;
			return instance;
		}
		#endregion

		#region IsProgramComponentProvider
		public override bool IsProgramComponentProvider(IProgramComponent component)
		{
			// The test is by type, so instances of subclasses of ErrorLine also match.
			return component is ErrorLine;
		}
		#endregion
	}

	/// <summary>
	/// Statement that leaves the nearest enclosing for block early.
	/// </summary>
	public class ExitForLine : LineComponent, IExitForLine
	{
		public ExitForLine() : base()
		{}

		protected ExitForLine(ExitForLine source) : base(source)
		{}

		#region Implementation of ICloneable

		public override object Clone()
		{
			return new ExitForLine(this);
		}
		#endregion

		#region GetLineInfo Method

		public override LineInfo[] GetLineInfo()
		{
			LineInfo[] lines = new LineInfo[1];
			lines[0] = new LineInfo(ProgramComponentStatements.ExitForStatement, GetIndentToDisplay(), IsBreakPointVisible(), IsCommentOut());
			return lines;
		}
		#endregion

		public override bool IsVisible()
		{
			return true;
		}

		/// <summary>
		/// No work is done; the jump happens only through getNextComponentToRun.
		/// </summary>
		protected override void run(IdentifiableScriptObjectPool pool)
		{
		}

		protected override ProgramComponent getNextComponentToRun()
		{
			// Climbs the parent chain to the innermost ForBlock and continues after that block,
			// skipping the rest of its body. For nested for blocks only the inner one is left; if
			// there is no ForBlock ancestor, InvalidOperationException is thrown.
			for(ProgramComponent comp = Parent; comp != null; comp = comp.Parent)
			{
				if(comp is ForBlock)
				{
					ForBlock blk = (ForBlock)comp;
					return blk.GetNextComponentToRunAfterBlockExecution();
				}
			}
			throw new InvalidOperationException("Exit For must be in For Block. Therefore here cannot be reached without program error");
		}

		#region Transport methods

		public override string ComponentType
		{
			get
			{
				return TransportKeywords.Type;
			}
		}

		public override void Import(ProgramInstruction data)
		{
			CommentOut = data.CommentOut;
		}

		public override ProgramInstruction Export()
		{
			ProgramInstruction comp = new ProgramInstruction(ComponentType);
			comp.CommentOut = CommentOut;
			return comp;
		}

		internal class TransportKeywords
		{
			private static string type = "ExitForLine";

			static public string Type
			{
				get { return type; }
			}
		}
		#endregion
	}

	/// <summary>
	/// Built-in provider for ExitForLine, loading its icon once from the ExitForLine.bmp resource.
	/// </summary>
	internal class ExitForLineProvider: BuiltInProgramComponentProvider
	{
		private static readonly Image icon;

		static ExitForLineProvider()
		{
			icon = new Bitmap(typeof(ExitForLineProvider), "ExitForLine.bmp");
		}

		public ExitForLineProvider() : this(ProviderOrder.ExitForProviderOrder)
		{
		}
		public ExitForLineProvider(int initOrder) : base(initOrder)
		{
		}

		#region Name property
		public override string Name
		{
			get
			{
				return ProviderNames.ExitForLineProviderName;
			}
		}
		#endregion

		#region Icon Property
		public override RasterImageBearer Icon
		{
			get
			{
				return new RasterImageBearer(icon);
			}
		}
		#endregion

		#region CreateProgramComponent Method
		public override IProgramComponent CreateProgramComponent()
		{
			// Tagged with the provider keyword, as with the other providers.
			ProgramComponent instance = new ExitForLine();
			instance.ProviderKeyword = Keyword;
			return instance;
		}
		#endregion

		#region IsProgramComponentProvider
		public override bool IsProgramComponentProvider(IProgramComponent component)
		{
			return component is ExitForLine;
		}
		#endregion
	}

	/// <summary>
	/// Statement that leaves the nearest enclosing loop block early.
	/// </summary>
	public class ExitLoopLine : LineComponent, IExitLoopLine
	{
		public ExitLoopLine() : base()
		{}

		protected ExitLoopLine(ExitLoopLine source) : base(source)
		{}

		#region Implementation of ICloneable

		public override object Clone()
		{
			return new ExitLoopLine(this);
		}
		#endregion

		#region GetLineInfo Method

		public override LineInfo[] GetLineInfo()
		{
			LineInfo[] lines = new LineInfo[1];
			lines[0] = new LineInfo(ProgramComponentStatements.ExitLoopStatement, GetIndentToDisplay(), IsBreakPointVisible(), IsCommentOut());
			return lines;
		}
		#endregion
			
		public override bool IsVisible()
		{
			return true;
		}

		/// <summary>
		/// No work is done; the jump happens only through getNextComponentToRun.
		/// </summary>
		protected override void run(IdentifiableScriptObjectPool pool)
		{
		}

		protected override ProgramComponent getNextComponentToRun()
		{
			// Same walk as Exit For, but it stops at the innermost LoopBlock, so the two
			// statements do not leave each other's blocks. If there is no LoopBlock ancestor,
			// InvalidOperationException is thrown.
			for(ProgramComponent comp = Parent; comp != null; comp = comp.Parent)
			{
				if(comp is LoopBlock)
				{
					LoopBlock blk = (LoopBlock)comp;
					return blk.GetNextComponentToRunAfterBlockExecution();
				}
			}
			throw new InvalidOperationException("Exit Loop must be in Loop Block. Therefore here cannot be reached without program error");
		}

		#region Transport methods

		public override string ComponentType
		{
			get
			{
				return TransportKeywords.Type;
			}
		}

		public override void Import(ProgramInstruction data)
		{
			CommentOut = data.CommentOut;
		}

		public override ProgramInstruction Export()
		{
			ProgramInstruction comp = new ProgramInstruction(ComponentType);
			comp.CommentOut = CommentOut;
			return comp;
		}

		internal class TransportKeywords
		{
			private static string type = "ExitLoopLine";

			static public string Type
			{
				get { return type; }
			}
		}
		#endregion
	}

	/// <summary>
	/// Built-in provider for ExitLoopLine, loading its icon once from the ExitLoopLine.bmp
	/// resource.
	/// </summary>
	internal class ExitLoopLineProvider: BuiltInProgramComponentProvider
	{
		private static readonly Image icon;

		static ExitLoopLineProvider()
		{
			icon = new Bitmap(typeof(ExitLoopLineProvider), "ExitLoopLine.bmp");
		}

		public ExitLoopLineProvider() : this(ProviderOrder.ExitLoopLineProviderOrder)
		{
		}
		public ExitLoopLineProvider(int initOrder) : base(initOrder)
		{
		}

		#region Name property
		public override string Name
		{
			get
			{
				return ProviderNames.ExitLoopLineProviderName;
			}
		}
		#endregion

		#region Icon Property
		public override RasterImageBearer Icon
		{
			get
			{
				return new RasterImageBearer(icon);
			}
		}
		#endregion

		#region CreateProgramComponent Method
		public override IProgramComponent CreateProgramComponent()
		{
			ProgramComponent instance = new ExitLoopLine();
			instance.ProviderKeyword = Keyword;
			return instance;
		}
		#endregion

		#region IsProgramComponentProvider
		public override bool IsProgramComponentProvider(IProgramComponent component)
		{
			return component is ExitLoopLine;
		}
		#endregion
	}

	/// <summary>
	/// Finally section of a try block; the marker does no work itself and runs its child statements
	/// in turn.
	/// </summary>
	public class FinallySubblock : SubblockComponent, IFinallySubblock
	{
		public FinallySubblock() : base()
		{
		}
		protected FinallySubblock(FinallySubblock source) : base(source)
		{
		}

		#region Implementation of ICloneable

		public override object Clone()
		{
			return new FinallySubblock(this);
		}
		#endregion

		#region GetLineInfo() Method
		public override LineInfo[] GetLineInfo()
		{
			LineInfo[] lines = new LineInfo[1];
			lines[0] = new LineInfo(ProgramComponentStatements.FinallyStatement, GetIndentToDisplay(), IsBreakPointVisible(), IsCommentOut());
			return lines;
		}
		#endregion

		#region Implementation of SubblockType
		/// <summary>
		/// OptionalExclusive, while the end markers are MandatoryExclusive.
		/// </summary>
		public override SubblockType SubblockType
		{
			get
			{
				return SubblockType.OptionalExclusive;
			}
		}
		#endregion

		protected override void run(IdentifiableScriptObjectPool pool)
		{
		}

		/// <summary>
		/// With children, control goes to the first child if it can execute; otherwise the first
		/// child is asked for the next component. An empty finally section continues straight after
		/// the section.
		/// </summary>
		protected override ProgramComponent getNextComponentToRun()
		{
			if(FirstChild != null)
			{
				if(FirstChild.IsExecutable())
				{
					return FirstChild;
				}
				else
				{
					return FirstChild.GetNextComponentToRun();
				}
			}
			else
			{
				return GetNextComponentToRunAfterBlockExecution();
			}
		}

		public override ProgramComponent GetNextComponentToRunAfterBlockExecution()
		{
			// Requires an EndTrySubblock somewhere among the later siblings, or
			// InvalidOperationException is thrown. When one exists, the immediate next sibling is
			// returned, not necessarily that EndTrySubblock.
			for(ProgramComponent loop = NextSibling; loop != null; loop = loop.NextSibling)
			{
				if(loop is EndTrySubblock)
				{
					return NextSibling;
				}
			}
			throw new InvalidOperationException("At least EndTrySubblock must be included in this list");
		}

		#region Transport methods

		public override string ComponentType
		{
			get
			{
				return TransportKeywords.Type;
			}
		}

		public override void Import(ProgramInstruction data)
		{
			CommentOut = data.CommentOut;
		}

		public override ProgramInstruction Export()
		{
			ProgramInstruction comp = new ProgramInstruction(ComponentType);
			comp.CommentOut = CommentOut;
			return comp;
		}

		internal class TransportKeywords
		{
			private static string type = "FinallySubblock";

			static public string Type
			{
				get { return type; }
			}
		}
		#endregion
	}

	/// <summary>
	/// Built-in provider for FinallySubblock, loading its icon once from the FinallySubblock.bmp
	/// resource.
	/// </summary>
	internal class FinallySubblockProvider: BuiltInProgramComponentProvider
	{
		private static readonly Image icon;

		static FinallySubblockProvider()
		{
			icon = new Bitmap(typeof(FinallySubblockProvider), "FinallySubblock.bmp");
		}

		public FinallySubblockProvider() : this(ProviderOrder.FinallySubblockProviderOrder)
		{
		}
		public FinallySubblockProvider(int initOrder) : base(initOrder)
		{
		}

		#region Name property
		public override string Name
		{
			get
			{
				return ProviderNames.FinallySubblockProviderName;
			}
		}
		#endregion

		#region Icon Property
		public override RasterImageBearer Icon
		{
			get
			{
				return new RasterImageBearer(icon);
			}
		}
		#endregion

		#region CreateProgramComponent Method
		public override IProgramComponent CreateProgramComponent()
		{
			ProgramComponent instance = new FinallySubblock();
			instance.ProviderKeyword = Keyword;
			return instance;
		}
		#endregion

		#region IsProgramComponentProvider
		public override bool IsProgramComponentProvider(IProgramComponent component)
		{
			return component is FinallySubblock;
		}
		#endregion
	}

	/// <summary>
	/// For block that starts with a ForSubblock; a NextSubblock is handed to that subblock's
	/// Insert, which decides where it goes.
	/// </summary>
	public class ForBlock: BlockComponent, IForBlock
	{
		public ForBlock() : base()
		{
			Insert(new ForSubblock());
			FirstChild.Insert(new NextSubblock());
		}
		/// <summary>
		/// The copy constructor adds no default children; any children of the copy come from the
		/// base constructor.
		/// </summary>
		protected ForBlock(ForBlock source) : base(source)
		{
		}

		#region ICloneable Members

		public override object Clone()
		{
			return new ForBlock(this);
		}

		#endregion

		#region Transport methods

		public override string ComponentType
		{
			get
			{
				return TransportKeywords.Type;
			}
		}

		/// <summary>
		/// Only the comment-out flag travels through transport; import and export do not carry the
		/// block's children.
		/// </summary>
		public override void Import(ProgramInstruction data)
		{
			CommentOut = data.CommentOut;
		}

		public override ProgramInstruction Export()
		{
			ProgramInstruction comp = new ProgramInstruction(ComponentType);
			comp.CommentOut = CommentOut;
			return comp;
		}

		internal class TransportKeywords
		{
			private static string type = "ForBlock";

			static public string Type
			{
				get { return type; }
			}
		}
		#endregion
	}

	/// <summary>
	/// Built-in provider for ForBlock, loading its icon once from the ForBlock.bmp resource.
	/// </summary>
	internal class ForBlockProvider: BuiltInProgramComponentProvider
	{
		private static readonly Image icon;

		static ForBlockProvider()
		{
			icon = new Bitmap(typeof(ForBlockProvider), "ForBlock.bmp");
		}

		public ForBlockProvider() : this(ProviderOrder.ForBlockProviderOrder)
		{
		}
		public ForBlockProvider(int initOrder) : base(initOrder)
		{
		}

		#region Name property
		public override string Name
		{
			get
			{
				return ProviderNames.ForBlockProviderName;
			}
		}
		#endregion

		#region Icon Property
		public override RasterImageBearer Icon
		{
			get
			{
				return new RasterImageBearer(icon);
			}
		}
		#endregion

		#region CreateProgramComponent Method
		public override IProgramComponent CreateProgramComponent()
		{
			// Each new ForBlock already holds its ForSubblock and NextSubblock from its
			// constructor, and is tagged with the provider keyword.
			ProgramComponent instance = new ForBlock();
			instance.ProviderKeyword = Keyword;
			return instance;
		}
		#endregion

		public override bool IsProgramComponentProvider(IProgramComponent component)
		{
			return component is ForBlock;
		}
	}
}
