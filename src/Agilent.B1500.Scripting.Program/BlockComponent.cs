/*
 * Provides an invisible container for a multi-part statement whose children are SubblockComponent
 * instances. Lines and blocks inserted on it become siblings after it, while subblocks go to the
 * front of its child list. Running it resets every subblock and hands control to the first child.
 * When the child sequence ends, GetNextComponentToRunAfterBlockExecution moves on to the next
 * executable sibling or climbs to the enclosing block.
 */
using System;
using Agilent.B1500.Scripting;
using Agilent.B1500.Scripting.ServiceInterface;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program {
	public abstract class BlockComponent : BlockComponentBase, IBlockComponent {
	
		public BlockComponent() : base(){}
		protected BlockComponent( BlockComponent source ) : base( source ) { }

		public override LineInfo[] GetLineInfo() {
			// Has no line of its own; only its subblocks are displayed.
			return null;
		}
		public override int GetIndentToDisplay() {
			// An invisible block has no display position, so asking for its indent is an error.
			throw new InvalidOperationException( "This method is unable to call due to invisible class" );
		}
		//------------------------
		//[CAUTION:xml serialize/deserialize問題の簡易解(?)]
		//BlockComponent同士の挿入が必要な場合、thisとnewCompはいずれも、invisible同士のため、無切落しが起こる。
		//これを防ぐにはnewCompの挿入箇所をinvisible領域に移動しなければならない。
		//さもなければ、xmlシリアライズ/デシリアライズで実行する時に無切落しが起こって
		//一連のEndIfがなくなるかもしれない危険性がある。
		//
		//その他特記事項 : 
		//子であるBlockComponentBaseは自身へのInsertを転送する場合があるが、
		//Insert関数にとってのthisとなる引数は、invisible領域に関しては挿入点の候補ではなく、
		//見えない部分なので、「コンポーネントがInsertを転送する場合帰り値で自身以外を返してはいけない」
		//という仕様を継承せず、通常の(visible領域)ブロックと違って子のprovider得る場合自身以外を返して良い。
		//-------------------------
		public override void Insert( ProgramComponent newComp ) {
			// Any kind of component other than a line, block or subblock is silently ignored.
			if ( newComp is BlockComponent || newComp is LineComponent ) {
				this.InsertSibling(newComp);
			}
			else if ( newComp is SubblockComponent ) {
				this.InsertChild(newComp);
			}
		}
		public override bool IsVisible() {
			return false;
		}

		public override IProgramComponent GetSubstitutionComponent() {
			// The first subblock stands in for the block wherever a visible component is needed.
			return this.FirstChild;
		}

		protected override void run( IdentifiableScriptObjectPool pool ) {
			// The cast requires every child to be a SubblockComponent; any other child raises
			// InvalidCastException here.
			for ( SubblockComponent subblock = (SubblockComponent)this.FirstChild; subblock != null; subblock = (SubblockComponent)subblock.NextSibling ) {
				subblock.ResetSubblockExecutionState();
			}
		}
		protected override ProgramComponent getNextComponentToRun() {
			// Execution always enters the block through its first subblock.
			return this.FirstChild;
		}

		public override ProgramComponent GetNextComponentToRunAfterBlockExecution() {
			// Skips a non-executable next sibling by asking it for its own successor, which
			// repeats until an executable component or the end of the list is reached.
			if ( NextSibling != null ) {
				if ( NextSibling.IsExecutable() ) {
					return this.NextSibling;
				}
				return this.NextSibling.GetNextComponentToRun();
			}
			if ( Parent != null ) {
				BlockComponentBase blockParent = (BlockComponentBase)Parent;
				// At the end of the sibling list, control passes to the enclosing block, which
				// applies the same rule one level up; null ends the program.
				return blockParent.GetNextComponentToRunAfterBlockExecution();
			}
			return null;
		}
	}
}
