/*
 * Provides the base class for components that own children, held as a singly headed list starting
 * at firstChild and linked through NextSibling and PrevSibling. Scanning visits a block's children
 * before its next sibling. InsertChild prepends a child, and SelectBlock sets the selection flag
 * on a whole subtree. The provider-candidate hook passes the candidate set up to the root unless a
 * subclass adjusts it.
 */
using Agilent.B1500.DataModels;
using Agilent.B1500.Scripting;
using Agilent.B1500.Scripting.ServiceInterface;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program {
	public abstract class BlockComponentBase : ProgramComponent, IBlockComponentBase{

		/// <summary>
		/// Head of the child list. It is not excluded from XML, so children are serialized through
		/// it and their NextSibling chain.
		/// </summary>
		protected ProgramComponent firstChild;

		public abstract ProgramComponent GetNextComponentToRunAfterBlockExecution();

		public ProgramComponent FirstChild {
			get { return firstChild; }
			set { firstChild = value; }
		}

		public BlockComponentBase() : base(){ 
			this.firstChild = null;
		}
		/// <summary>
		/// Leaves firstChild null, so a copy has no children unless a derived constructor adds
		/// them.
		/// </summary>
		protected BlockComponentBase( BlockComponentBase source ) : base( source ) { }

		public override ProgramComponent GetNextComponentToScan() {
			// Pre-order scan: a block's first child comes before its next sibling.
			if ( FirstChild != null ) {
				return FirstChild;
			}
			return this.GetNextComponentToScanAfterBlockScan();
		}

		public ProgramComponent GetNextComponentToScanAfterBlockScan() {
			// Skips the children and continues as a leaf would, with the next sibling or the
			// ancestors' successor.
			return base.GetNextComponentToScan();
		}


		protected virtual void InsertChild( ProgramComponent comp ) {
			// Prepends: for children B, C, inserting A yields A, B, C, with B.PrevSibling set to
			// A.
			ProgramComponent tmpfc = this.FirstChild;

			this.FirstChild = comp;
			comp.Parent = this;
			comp.NextSibling = tmpfc;
			if ( tmpfc != null ) {
				tmpfc.PrevSibling = comp;
			}
		}


		//------------------------------------
		//べつにselectを親から送る必要はないのだが、ハイライト表示が芽落ち以上にしんどいので、親から送る。
		//------------------------------------
		public void SelectBlock( bool on ) {
			// Recurses into child blocks so the whole subtree is highlighted or cleared together.
			this.Select( on );
			for ( ProgramComponent child = this.FirstChild; child != null; child = child.NextSibling ) {
				child.Select( on );
				if ( child is BlockComponentBase ) {
					BlockComponentBase blcChild = (BlockComponentBase)child;
					blcChild.SelectBlock( on );
				}
			}
		}

		//-------------------------
		//[CAUTION]
		// 同じ階層にある部分的に識別子が取りえる文字の仕様が同じであるProviderの集合を返却するメソッド。
		//同上、overrideされたこのメソッドで同じ階層にある全コンポーネントのBasicProviderを包含するProviderSetインスタンスを呼ぶ。
		//-------------------------
		public virtual ProgramComponentProviderSet BuildBlockUniqueProviderCandidates( ProgramComponentProviderSet candidates ) {
			// The default adds nothing and forwards the set to the parent; only overriding blocks
			// change it, and the root returns it as received.
			if ( Parent != null ) {
				BlockComponentBase blkParent = (BlockComponentBase)Parent;
				return blkParent.BuildBlockUniqueProviderCandidates( candidates );
			}
			return candidates;
		}
	}
}
