/*
 * Defines the nodes of a script program tree, where each node links to its parent and siblings and
 * blocks add a child list. The runner calls Run and then GetNextComponentToRun on each node. Run
 * catches error exceptions, writes their code to @ERROR, and records the error on the enclosing
 * TrySubblock. It also sets the node's error flag so the next step jumps to an OnError, Finally or
 * EndTry subblock. Parent and PrevSibling are excluded from XML, so RebuildLinks must restore them
 * after loading. The callbacks set from outside supply the scopes used for name queries.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Agilent.B1500.Nls;
using Agilent.B1500.DataModels;
using Agilent.B1500.Scripting;
using Agilent.B1500.Scripting.ServiceInterface;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Scripting.Program {
	/// <summary>
	/// These declarations let XmlSerializer write and read the listed subclasses through fields
	/// typed as ProgramComponent, such as NextSibling and FirstChild.
	/// </summary>
	[ XmlInclude( typeof( CommentLine ) ) ]
	[ XmlInclude( typeof( LoopBlock ) ) ]
	[ XmlInclude( typeof( ForBlock ) ) ]
	[ XmlInclude( typeof( ForSubblock ) ) ]
	[ XmlInclude( typeof( NextSubblock ) ) ]
	[ XmlInclude( typeof( ExitForLine ) ) ]
	[ XmlInclude( typeof( AssignLine ) ) ]
	[ XmlInclude( typeof( TryBlock ) ) ]
	[ XmlInclude( typeof( ErrorLine ) ) ]
	[ XmlInclude( typeof( EndLine ) ) ]
	[ XmlInclude( typeof( LocalVariablesDefinitionSubblock ) ) ]
	[ XmlInclude( typeof( OnErrorSubblock ) ) ]
	[ XmlInclude( typeof( EndIfSubblock ) ) ]
	[ XmlInclude( typeof( LoopSubblock ) ) ]
	[ XmlInclude( typeof( EndLoopSubblock ) ) ]
	[ XmlInclude( typeof( ExitLoopLine ) ) ]
	[ XmlInclude( typeof( PluginSocket ) ) ]
	[ XmlInclude( typeof( TrySubblock ) ) ]
	[ XmlInclude( typeof( FinallySubblock ) ) ]
	[ XmlInclude( typeof( EndTrySubblock ) ) ]
	[ XmlInclude( typeof( IfBlock ) ) ]
	[ XmlInclude( typeof( IfSubblock ) ) ]
	[ XmlInclude( typeof( ElseIfSubblock ) ) ]
	[ XmlInclude( typeof( ElseSubblock ) ) ]
	public abstract class ProgramComponent : MarshalByRefObject, IProgramComponent, ICloneable{

		/// <summary>
		/// Parent and PrevSibling are excluded from XML and are rebuilt by RebuildLinks, while
		/// NextSibling is serialized.
		/// </summary>
		private ProgramComponent parent;
		private ProgramComponent nextSibling;
		private ProgramComponent prevSibling;
		/// <summary>
		/// Both callbacks are null until the host sets them; with no callback, name queries fall
		/// back to the built-in pool.
		/// </summary>
		protected GetIdentifiableScriptObjectPoolCallBack getDefinedScriptObjectPoolCallBack;
		protected GetIdentifiableScriptObjectPoolCallBack getInstanciatedScriptObjectPoolCallBack;
		private bool debugMode;
		private BreakPoint bp;
		private bool selected;
		/// <summary>
		/// Set by Run when an error was handed to a TrySubblock, and read by GetNextComponentToRun
		/// to choose the handler path.
		/// </summary>
		private bool error;
		private string providerKeyword;
		private bool commentout;

		public abstract object Clone();

		public abstract LineInfo[] GetLineInfo();
		public abstract int GetIndentToDisplay();
		public abstract void Insert( ProgramComponent newComp );
		public abstract bool IsVisible();

		/// <summary>
		/// Subclass hooks: run does the statement's work inside Run's error handling, and
		/// getNextComponentToRun gives the normal successor.
		/// </summary>
		protected abstract void run( IdentifiableScriptObjectPool pool );
		protected abstract ProgramComponent getNextComponentToRun();
	
		public abstract string ComponentType{ get; }

		//後方互換用。サブクラスで実装を強制するために、abstractメソッドにしてある。
		public abstract void Import( ProgramInstruction data );
		public abstract ProgramInstruction Export();

		//----------------------------------
		//べつにabstractである必要はないんだよね・・・
		//----------------------------------
		public virtual void InitializeComponent(){}
		public virtual void DiscardComponent(){}
		public virtual void ComponentInserted(){}


		public ProgramComponent() {
			debugMode = false;
			bp = new BreakPoint();
			this.parent = this.nextSibling = this.prevSibling = null;
			selected = false;
			error = false;
			providerKeyword = string.Empty;
			commentout = false;
		}
		/// <summary>
		/// Copies only the provider keyword and comment-out flag; links, breakpoint, selection,
		/// error flag and callbacks start fresh.
		/// </summary>
		protected ProgramComponent( ProgramComponent source ) : this() {
			this.providerKeyword = source.providerKeyword;
			this.commentout = source.commentout;
		}

		[ XmlIgnore ]
		public virtual ProgramComponent Parent {
			get { return parent; }
			set { parent = value; }
		}
		public virtual ProgramComponent NextSibling {
			get { return nextSibling; }
			set { nextSibling = value; }
		}
		[ XmlIgnore ]
		public virtual ProgramComponent PrevSibling {
			get { return prevSibling; }
			set { prevSibling = value; }
		}
		public bool IsOlderSibling( ProgramComponent olderComponent ) {
			// Walks backward only, so the result is false for this node itself or for a node in
			// another list.
			for ( ProgramComponent opponent = this.PrevSibling; opponent != null; opponent = opponent.PrevSibling ) {
				if ( opponent == olderComponent ) {
					return true;
				}
			}
			return false;
		}
		public bool IsYoungerSibling( ProgramComponent youngerComponent ) {
			for ( ProgramComponent opponent = this.NextSibling; opponent != null; opponent = opponent.NextSibling ) {
				if ( opponent == youngerComponent ) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Called on the first node of a list: it recurses into its own children with itself as
		/// parent, then sets its parent and repairs the next sibling's back link, continuing along
		/// the chain.
		/// </summary>
		public void RebuildLinks( ProgramComponent parent ) {

			ProgramComponent self = this;

			if ( self is BlockComponentBase ) {
				BlockComponentBase block = (BlockComponentBase)self;
				if ( block.FirstChild != null ) {
					block.FirstChild.RebuildLinks( self );
				}
			}

			self.Parent = parent;
			if ( self.NextSibling != null ) {
				self.NextSibling.PrevSibling = self;
				self.NextSibling.RebuildLinks( parent );
			}
		}

		[ XmlIgnore ]
		public bool DebugMode {
			get { return debugMode; }
			set { debugMode = value; }
		}
		[ XmlIgnore ]
		public bool BreakPointOn {
			get { 
				return this.bp.On;
			}
			// Only executable components take breakpoints; on a commented-out component the
			// setters throw, while the getters still answer.
			set {
				if ( this.IsExecutable() ) {
					this.bp.On = value;
				}
				else {
					throw new InvalidOperationException( "This component cannnot be set as break point" );
				}
			}
		}
		[ XmlIgnore ]
		public bool BreakPointEnabled {
			get { 
				return this.bp.Enabled;
			}
			set {
				if ( IsExecutable() ) {
					this.bp.Enabled = value;
				}
				else {
					throw new InvalidOperationException( "This component cannnot be set as break point" );
				}
			}
		}
		[ XmlIgnore ]
		public bool BreakPointVisible {
			get { 
				return this.bp.Visible;
			}
			set {
				if ( this.IsExecutable() ) {
					this.bp.Visible = value;
				}
				else {
					throw new InvalidOperationException( "This component cannnot be set as break point" );
				}
			}
		}
		/// <summary>
		/// Shares the same field as CommentOut.
		/// </summary>
		[ XmlIgnore ]
		public bool CommentOutOn {
			get { 
				return this.commentout;
			}
			set {
				this.commentout = value;
			}
		}
		public bool IsBreakPoint() {
			// A stop requires debug mode as well as a breakpoint that is on and enabled.
			return debugMode && this.bp.Breaked();
		}
		public bool IsBreakPointVisible() {
			// The display marker ignores Enabled and debug mode, so a disabled breakpoint is still
			// drawn.
			return this.bp.On && this.bp.Visible;
		}
		public bool IsCommentOut() {
			return this.commentout;
		}
		public bool Error() {
			return this.error;
		}

		//[CAUTION]
		//同じ階屋にある部分的に識別子が取りえる文字の仕様が同じであるProviderの集合を返却するメソッド。
		//IF文は同じ階層にあるElseIfブロック、Elseブロックの文字仕様と識別子が取りえる文字の仕様が異なる。
		//これらのProgramComponentをProgramComponentScannerで編集することにより、又は、
		//ProgramComponentList2がLoadされることにより上記ブロックのprovider.KeywordPrefixは書き変わってしまう。

		public virtual ProgramComponentProviderSet BuildProviderCandidates( ProgramComponentProviderSet builtins ) {
			// The last node of a list takes its set from the parent, which repeats the rule, while
			// other nodes start from the built-ins; the parent block's hook then adjusts the
			// result.
			ProgramComponentProviderSet providers = null;
			if ( this.NextSibling == null ) {
				providers = this.Parent.BuildProviderCandidates( builtins );
			}
			else {
				providers = builtins;
			}
			
			//IF文関連特別扱い部分
			if ( this.Parent != null ) {
				BlockComponentBase blcBase = (BlockComponentBase)Parent;
				providers = blcBase.BuildBlockUniqueProviderCandidates( providers );
			}

			return providers;
		}
		//--------------------------------
		//otherProgramComponentをthisの次に挿入する。
		//--------------------------------
		protected virtual void InsertSibling( ProgramComponent comp ) {
			// The old next node's back link is updated before NextSibling is overwritten. Example:
			// for A<->B, inserting C after A gives A<->C<->B with C's parent set to A's.
			if ( this.NextSibling != null ) {
				this.NextSibling.PrevSibling = comp;
			}
			comp.NextSibling = this.NextSibling;
			this.NextSibling = comp;
			comp.PrevSibling = this;
			comp.Parent = this.Parent;
		}

		public virtual void Remove() {
			// Unlinks the node from its neighbours and from the parent's head pointer, but keeps
			// its own links and children.
			if ( this.PrevSibling != null ) {
				this.PrevSibling.NextSibling = this.NextSibling;
			}
			if ( this.NextSibling != null ) {
				this.NextSibling.PrevSibling = this.PrevSibling;
			}
			if ( this.Parent != null ) {
				BlockComponentBase parent = (BlockComponentBase)this.Parent;
				if ( parent.FirstChild == this ) {
					parent.FirstChild = this.NextSibling;
				}
			}
		}

		IProgramComponent IProgramComponent.GetNextComponentToScan() {
			return GetNextComponentToScan();
		}
		public virtual ProgramComponent GetNextComponentToScan() {
			// Pre-order successor: the next sibling, otherwise the parent block continues the scan
			// past itself; the end of the top list yields null.
			if ( NextSibling != null ) {
				return this.NextSibling;
			}
			if ( this.Parent != null ) {
				BlockComponentBase blockCmp = (BlockComponentBase)Parent;
				return blockCmp.GetNextComponentToScanAfterBlockScan();
			}
			return null;
		}

		public delegate IIdentifiableScriptObjectPool GetIdentifiableScriptObjectPoolCallBack( IProgramComponent component );
		
		public void SetGetDefinedScriptObjectPoolCallBack( GetIdentifiableScriptObjectPoolCallBack callback ) {
			this.getDefinedScriptObjectPoolCallBack = callback;
		}
		public void SetGetInstanciatedScriptObjectPoolCallBack( GetIdentifiableScriptObjectPoolCallBack callback ) {
			this.getInstanciatedScriptObjectPoolCallBack = callback;
		}

		public bool IsSelected() {
			return this.selected;
		}
		public void Select( bool on ) {
			this.selected = on;
		}
		public virtual IProgramComponent GetSubstitutionComponent() {
			return this;
		}

		/// <summary>
		/// A commented-out component throws instead of running, and the error flag is cleared
		/// before each run.
		/// </summary>
		public virtual void Run( IdentifiableScriptObjectPool pool ) {
			if ( !this.IsExecutable() ) {
				throw new InvalidOperationException( "This component cannot be executed" );
			}
			//通常、こういう計算内部で発生する型あわせの例外はInvalidOperationExceptionなどにするんだけど・・・
			//ScriptingStudioのエラーダイアログの文字列作る処理で、
			//エラーオブジェクトがsender, argsの形でくるもんと決めつけてるので・・・
			try {
				this.error = false;
				this.run( pool );
			}
			catch ( PluginAbortedException e ) {
				throw e;
			}
			catch ( PluginAbendException e ) {
				// A plugin failure is handled as a script error only when it wraps an
				// NlsException; any other inner exception is rethrown on its own.
				if ( e.InnerException is NlsException ) {
					NlsException ne = (NlsException)(( e.InnerException == null ) ? e : e.InnerException );
					this.setErrorCode( ne.NlsMessage.Id, pool );
					this.propagateException( ne );
					this.error = true;
				}
				else {
					throw e.InnerException;
				}
			}
			catch ( ProgramAbendException e ) {
				throw e;
			}
			catch ( ForcedErrorException e ){
				this.propagateException( e );
				this.error = true;
			}
			catch ( NlsException e ) {
				// If no TrySubblock encloses this node, propagateException throws
				// ProgramAbendException and the error flag stays false.
				this.setErrorCode( e.NlsMessage.Id, pool );
				this.propagateException( e );
				this.error = true;
			}
		}

		//デフォルトではUnsupportedOperationとして無視されます。
		public virtual void Abort() {
			// The default does nothing, because components without abortable work have nothing to
			// stop.
			return;
		}

		public virtual ProgramComponent GetNextComponentToRun() {
			// A non-executable node always takes the normal path, even when its error flag is set.
			if ( this.error == false || !this.IsExecutable() ) {
				return getNextComponentToRun();
			}
			else {
				return getPropagatedExceptionHandler();
			}
		}

		public virtual bool IsExecutable() {
			// In this base class only comment-out makes a component non-executable.
			if ( this.IsCommentOut() ) return false;
			return true;
		}

		protected void propagateException( NlsException e ) {
			// Climbs the ancestors. From an OnErrorSubblock it steps back to the TrySubblock of
			// the same block, so an error raised in a handler is recorded there; with no enclosing
			// TrySubblock the error becomes ProgramAbendException.
			for ( ProgramComponent parent = this.Parent; parent != null; parent = parent.Parent ) {
				if ( parent is OnErrorSubblock ) {
					parent = parent.PrevSibling;
					for ( ; parent != null; parent = parent.PrevSibling ) {
						if ( parent is TrySubblock ) {
							break;
						}
					}
					if ( parent == null ) {
						throw new InvalidOperationException( "TrySubblock must be included");
					}
				}

				if ( parent is TrySubblock ) {
					TrySubblock trySub = (TrySubblock)parent;
					trySub.PropagatingException = e;
					trySub.BlockStatus = BlockStatus.ErrorPropagating;
					return;
				}
			}
			throw new ProgramAbendException( e );
		}
		protected ProgramComponent getPropagatedExceptionHandler() {
			// At the nearest TrySubblock or OnErrorSubblock ancestor, returns the first later
			// sibling that is an OnError, Finally or EndTry subblock. An error inside an OnError
			// subblock therefore goes to a following Finally or EndTry.
			for ( ProgramComponent parent = this.Parent; parent != null; parent = parent.Parent ) {
				if ( parent is TrySubblock || parent is OnErrorSubblock ) {
					parent = parent.NextSibling;
					for ( ; parent != null; parent = parent.NextSibling ) {
						if ( parent is OnErrorSubblock || parent is FinallySubblock || parent is EndTrySubblock ) {
							return parent;
						}
					}
				}
			}
			throw new InvalidOperationException( "at least One of three subblock must be included" );
		}

		private void setErrorCode( int code, IdentifiableScriptObjectPool pool ) {
			// Run and propagation require an @ERROR variable in the pool; the code is stored as a
			// numeric value.
			Variable errorvar = (Variable)pool.QueryObject( "@ERROR" );
			if ( errorvar == null ) {
				throw new InvalidOperationException( "@ERROR Variable must be defined");
			}

			errorvar.TypedValue = new NumericType( new IntegralQualifiedDouble( (double)code ) );
		}

		public string[] QueryFunctions() {
			// Returns each function label from the defined scope and all its parents once, sorted
			// by name.
			DatumDescriptorSet functions = new DatumDescriptorSet();
			Collect( this.getScriptPool().QueryObjectsByIDType( typeof( IFunction ) ), functions );
			List<string> ret = new List<string>();
			for ( int i = 0; i < functions.Count; i ++ ) {
				ret.Add( functions[ i ].Name );
			}
			ret.Sort();
			return ret.ToArray();
		}

		public string[] QueryVariables() {
			DatumDescriptorSet variables = new DatumDescriptorSet();

			IIdentifiableScriptObjectPool pool = this.getScriptPool();
			
			// Constants and variables are merged into one sorted list of names.
			Collect( pool.QueryObjectsByIDType( typeof( Constant ) ), variables );
			Collect( pool.QueryObjectsByIDType( typeof( Variable ) ), variables );
			
			List<string> ret = new List<string>();
			for ( int i = 0; i < variables.Count; i ++ ) {
				ret.Add( variables[ i ].Name );
			}
			ret.Sort();
			return ret.ToArray();
		}

		private IIdentifiableScriptObjectPool getScriptPool() {
			IIdentifiableScriptObjectPool tmp;
			if ( this.getDefinedScriptObjectPoolCallBack != null ) {
				tmp = this.getDefinedScriptObjectPoolCallBack( this );
			}
			else {
				// Without a callback, a new pool built on the built-in pool is used, so queries
				// still work before the host sets one.
				tmp = new IdentifiableScriptObjectPool( (IdentifiableScriptObjectPool)IdentifiableScriptObjectPool.CreateBuiltinScriptObjectPool() );
			}
			return tmp;
		}
		private static void Collect( IIdentifiableScriptObjectPool scope, DatumDescriptorSet collection ) {
			// Visits the inner scope first and then each Parent, skipping any label that the set
			// already reports through IndexOf.
			for ( ; scope != null; scope = scope.Parent ) {
				for ( int i = 0; i < scope.Count; i ++ ) {
					DatumDescriptor tmp = new DatumDescriptor( scope[ i ].Label );
					if ( collection.IndexOf( tmp ) < 0 ) {
						collection.Add( tmp );
					}
				}
			}
		}


		public string ProviderKeyword {
			get { 
				return this.providerKeyword;
			}
			set {
				this.providerKeyword = value;
			}
		}
		public bool CommentOut {
			get { 
				return this.commentout;
			}
			set {
				this.commentout = value;
			}
		}
	}

	/// <summary>
	/// Represents leaf statements, whose indent is one more than the parent's, or 0 at the top
	/// level.
	/// </summary>
	public abstract class LineComponent : ProgramComponent, ILineComponent, IProgramComponent {

		public LineComponent() : base() { }
		protected LineComponent( LineComponent source ) : base( source ) { }

		public override int GetIndentToDisplay() {
			if ( Parent != null ) {
				return this.Parent.GetIndentToDisplay() + 1;
			}
			return 0;
		}


		public override void Insert( ProgramComponent newComp ) {
			if ( newComp is BlockComponent || newComp is LineComponent ) {
				this.InsertSibling( newComp );
			}
			else {
				// A subblock cannot follow a line, so it is passed to the parent block, which
				// applies its own insertion rule.
				this.Parent.Insert( newComp );
			}
		}

		protected override ProgramComponent getNextComponentToRun() {
			// Skips commented-out siblings. Example: for A, B (commented out), C, A asks B, which
			// is not executable and therefore returns its own successor C.
			if ( NextSibling != null ) {
				if ( NextSibling.IsExecutable() ) {
					return this.NextSibling;
				}
				return this.NextSibling.GetNextComponentToRun();
			}
			if ( Parent != null ) {
				BlockComponentBase blockParent = (BlockComponentBase)Parent;
				return blockParent.GetNextComponentToRunAfterBlockExecution();
			}
			return null;
		}
	}
}
