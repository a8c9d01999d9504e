/*
 * Keeps a program as a tree of program components under a root TryBlock, and lets an editor
 * select, cut, copy, paste, comment out, import and export parts of that tree. Editing walks the
 * tree in scan order, and a clipboard list is held in a static field, so every instance of the
 * class shares it. Execution moves an instruction register (ir) from component to component, and
 * each component runs against a chain of script object pools. That chain is built from enclosing
 * TryBlocks, then the built-in @ERROR pool, then an optional external pool.
 * SetupBuiltinProgramComponentProviderSet must be called before provider lookups, pasting,
 * comment-line creation or import can succeed, because each of them goes through the built-in
 * provider set.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using Agilent.B1500.Nls;
using Agilent.B1500.Library;
using Agilent.B1500.Library.ServiceInterface;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.Scripting.ServiceInterface;
using Agilent.B1500.Transport;


namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// Function module that owns one program; the editing, execution and import/export members all
	/// operate on the tree reachable from begin.
	/// </summary>
	[FunctionModule(typeof(ProgramSequenceCodeModule), typeof(ProgramSequenceDataModule), typeof(PrivateProfile), ModificationControl=false)]
	[Guid("73E9C573-EB5C-4bdf-AE4F-289586589543")]
	public class ProgramSequence
		: FunctionModule
		, IProgramSequence
	{
		#region Members regarding  IProgramSequence
		/// <summary>
		/// Invoked by Step just before a component runs, with the component and the instanciated
		/// pool chain it will run against.
		/// </summary>
		public delegate void OnPreExecutionCallBack( IProgramComponent comp, Agilent.B1500.Scripting.IdentifiableScriptObjectPool pool );
		/// <summary>
		/// Invoked by Step from a finally block after the component runs, so it is called even when
		/// the run throws.
		/// </summary>
		public delegate void OnPostExecutionCallBack( IProgramComponent comp, Agilent.B1500.Scripting.IdentifiableScriptObjectPool pool );

		/// <summary>
		/// Root of the component tree; the constructor sets it to a new TryBlock, and every scan
		/// for selection, execution or disposal starts here.
		/// </summary>
		private ProgramComponent		begin;
		private ComponentSelectionMode	componentSelectionMode;
		/// <summary>
		/// Head of a sibling-linked list of detached components, shared by all instances because it
		/// is static; it is discarded before being replaced and when an instance is disposed.
		/// </summary>
		private static ProgramComponent		clippedComponent;
		private ProgramComponentProviderSetCollection		programComponentProviderSets;
		private ProgramComponentProviderSet		builtinProgramComponentProviderSet;
		/// <summary>
		/// Next component to execute; null means the program has finished or was stopped by an
		/// abend.
		/// </summary>
		private ProgramComponent		ir;
		/// <summary>
		/// Volatile because Abort may set it from another thread while Continue is looping on it.
		/// </summary>
		private volatile bool			abort;
		private bool		 	debugMode;
		private EventHandler debugModeChanged;
		private OnPreExecutionCallBack			preExecutionCallBack;
		private OnPostExecutionCallBack			postExecutionCallBack;
		private IdentifiableScriptObjectPool	builtinObjects;
		private Agilent.B1500.Scripting.Program.GetExternalScriptObjectPoolCallBack				getExternalScriptObjectPoolCallBack;
		private bool									disposed;
		/// <summary>
		/// Second source of providers, consulted alongside the candidate sets during paste and
		/// import.
		/// </summary>
		private IProgramComponentProviderGroupSet		providerGroupSet;
		/// <summary>
		/// Component that reported an error or threw ProgramAbendException during the current run;
		/// Run clears it.
		/// </summary>
		private ProgramComponent		errorComponent;

		//-------------------------------------------------------------------
		// Constructor
		//-------------------------------------------------------------------
		public ProgramSequence()
		{
			abort				=	false;
			debugMode			=	false;
			// A no-op subscriber, so SetDebugMode can raise the event without a null check.
			debugModeChanged	=	new EventHandler(Fallback);
			begin				=	new TryBlock(true);
			// Gives the root (and anything scanned from it) the callbacks it uses to reach the
			// pool chains.
			setGetDefinedScriptObjectPoolCallBack(begin);
			setGetInstanciatedScriptObjectPoolCallBack(begin);			
			programComponentProviderSets		=	new ProgramComponentProviderSetCollection();
			builtinProgramComponentProviderSet	=	null;
			// Must run before any pool lookup, because every pool chain ends with builtinObjects.
			setBuiltins();					
			componentSelectionMode		=	ComponentSelectionMode.ComponentWise;
			disposed					=	false;
			providerGroupSet			=	new ProgramComponentProviderGroupSet();
			errorComponent				=	null;
		}


		private void				setBuiltins()
		{
			builtinObjects	=	new IdentifiableScriptObjectPool();
			builtinObjects.Add( new Variable( "@ERROR", new NumericType( 0.0 ) ) );
		}
		private void				resetBuiltins()
		{
			Variable		errVar	=	builtinObjects.QueryObject("@ERROR") as Variable;
			errVar.TypedValue		=	new NumericType( 0.0 );
		}


		//-------------------------------------------------------------------
		// Members regarding IProgramSequence
		//-------------------------------------------------------------------
		IProgramComponent				IProgramSequence.Begin
		{
			get
			{
				return begin;
			}
		}
		IProgramComponent				IProgramSequence.ErrorComponent
		{
			get
			{
				return errorComponent;
			}
			set
			{
				errorComponent	=	(ProgramComponent) value;
			}
		}
		public ProgramComponent			Begin
		{
			get
			{
				return begin;
			}
			set
			{
				begin	=	value;
			}

		}

		/// <summary>
		/// Wires the pool callbacks into the component and each one reached by scanning from it,
		/// then initializes each of them; a null or non-ProgramComponent argument does nothing.
		/// </summary>
		public void			InitializeComponent( IProgramComponent component )
		{
			ProgramComponent		comp	=	component as ProgramComponent;
			setGetDefinedScriptObjectPoolCallBack(comp);
			setGetInstanciatedScriptObjectPoolCallBack(comp);
			while( comp != null )
			{
				comp.InitializeComponent();
				comp	=	comp.GetNextComponentToScan();				
			}
		}
		
		
		/// <summary>
		/// Only allowed in ComponentWise mode with a selection; the component list is handed to the
		/// selected component's Insert, and only after that are the inserted components notified.
		/// </summary>
		public void			InsertComponent( IProgramComponent component )
		{
			if( componentSelectionMode != ComponentSelectionMode.ComponentWise
					|| SelectedComponent == null )
				throw new InvalidOperationException( "cannot insert specified component in this status" );
			
			ProgramComponent		comp;
			// temporarily store the component list that is to be inserted,
			// because the position information is initialized in the
			// process of inserting.
			ArrayList		list	=	new ArrayList();
			for( comp = component as ProgramComponent; comp != null; comp = comp.GetNextComponentToScan() )
				list.Add( comp );
			// The head of the list is inserted; the components chained behind it come along
			// through their sibling links.
			ProgramComponent		insComp		=	component as ProgramComponent;
			ProgramComponent		selComp		=	SelectedComponent as ProgramComponent;
			selComp.Insert( insComp );			
			
			// execute 'just after' process for each inserted component.
			// this process is performed after all components are inserted
			// because of cross reference problem.
			for( int i = 0; i < list.Count; i++ )
			{
				ProgramComponent	curComp	=	list[i] as ProgramComponent;
				curComp.ComponentInserted();
			}			
		}

		/// <summary>
		/// Detaches the run of consecutive selected siblings that starts at the first selected
		/// component in scan order, and returns its head. For example, with siblings A B C D and B,
		/// C selected, A is linked to D, D is linked back to A, and B→C is returned with
		/// C.NextSibling null.
		/// </summary>
		public IProgramComponent RemoveSelectedComponent()
		{			
			ProgramComponent	theFirst	=	SelectedComponent as ProgramComponent;
			ProgramComponent	theLast		=	theFirst;

			if( IsSelectedComponentRemovable() == false )
			{
				throw new InvalidOperationException( "cannot remove selected components" );
			}

			// Stops at the first unselected sibling, so only a contiguous run beside the first
			// selection is removed.
			for( ProgramComponent comp = theFirst; comp != null && comp.IsSelected(); comp = comp.NextSibling )
			{
				theLast = comp;
			}
			// When the run has no previous sibling it is the parent's first child, so the parent's
			// head pointer must move to the component after the run instead.
			if( theFirst.PrevSibling != null )
			{
				theFirst.PrevSibling.NextSibling = theLast.NextSibling;
			}
			else
			{
				// we must change the 'first child' of parent
				BlockComponentBase	parBlock	=	theFirst.Parent as BlockComponentBase;
				parBlock.FirstChild	=	theLast.NextSibling;
			}
			if( theLast.NextSibling != null )
			{
				theLast.NextSibling.PrevSibling	=	theFirst.PrevSibling;
			}
			theFirst.PrevSibling	=	null;
			theLast.NextSibling		=	null;
			// Clearing Parent on each detached component leaves the returned list with no links
			// back into the tree.
			for( ProgramComponent comp = theFirst; comp != null; comp = comp.NextSibling )
			{
				comp.Parent		=	null;
			}
			
			return theFirst;
		}

		/// <summary>
		/// In ComponentWise mode only a line, or an optional and empty subblock, can be removed. In
		/// block mode every selected component in scan order is checked, and the removal is refused
		/// for a mandatory subblock whose parent is not also selected, or for the root TryBlock.
		/// </summary>
		public bool IsSelectedComponentRemovable()
		{
			if( SelectedComponent == null )
				return false;
			
			// for one line selection mode
			if( componentSelectionMode == ComponentSelectionMode.ComponentWise )
			{
				if( SelectedComponent is LineComponent )
					return true;
				else if( SelectedComponent is SubblockComponent )
				{
					SubblockComponent	subcomp		=	SelectedComponent as SubblockComponent;
					// A subblock that still has children or is mandatory stays in place in
					// single-selection mode.
					if( subcomp.IsMandatory() == false && subcomp.FirstChild == null )
						return true;
					return false;
				}
				return false;
			}
			
			// for one block selection mode
			for(ProgramComponent comp = SelectedComponent as ProgramComponent; comp != null && comp.IsSelected(); comp = comp.GetNextComponentToScan() )
			{
				if( comp is SubblockComponent )
				{
					SubblockComponent	subcomp	=	comp as SubblockComponent;
					// A mandatory subblock may only go together with its selected parent block.
					if( subcomp.IsMandatory() == true && subcomp.Parent.IsSelected() == false )
						return false;
				}
				else if( comp is TryBlock )
				{
					TryBlock	trybl	=	comp as TryBlock;
					// The root block must stay as the program's anchor; copies made by
					// CopySelectedComponent have RootBlock cleared, so they pass this check.
					if( trybl.RootBlock == true )
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Uses the same rules as IsSelectedComponentRemovable except that the root TryBlock is
		/// accepted, since CopySelectedComponent clears RootBlock on the clones.
		/// </summary>
		public bool IsSelectedComponentDuplicatable()
		{
			if( SelectedComponent == null )
				return false;
			
			// for one line selection mode
			if( componentSelectionMode == ComponentSelectionMode.ComponentWise )
			{
				if( SelectedComponent is LineComponent )
					return true;
				else if( SelectedComponent is SubblockComponent )
				{
					SubblockComponent	subcomp		=	SelectedComponent as SubblockComponent;
					if( subcomp.IsMandatory() == false && subcomp.FirstChild == null )
						return true;
					return false;
				}
				return false;
			}
			
			// for one block selection mode
			for(ProgramComponent comp = SelectedComponent as ProgramComponent; comp != null && comp.IsSelected(); comp = comp.GetNextComponentToScan() )
			{
				if( comp is SubblockComponent )
				{
					SubblockComponent	subcomp	=	comp as SubblockComponent;
					if( subcomp.IsMandatory() && subcomp.Parent.IsSelected() == false )
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Discards each component reached by scanning from the given one; null does nothing.
		/// </summary>
		public void					DiscardComponentList( IProgramComponent component )
		{
			for( ; component != null; component = component.GetNextComponentToScan() )
			{
				ProgramComponent	comp	=	component as ProgramComponent;
				comp.DiscardComponent();
			}
		}
		/// <summary>
		/// Select which program component is subject to 'SelectedComponent'.
		/// </summary>
		[XmlIgnore]
		public ComponentSelectionMode ComponentSelectionMode
		{
			get
			{
				return componentSelectionMode;
			}
			set
			{
				// The selection is cleared when the mode changes, so a selection made under one
				// mode's rules is not carried into the other.
				if( componentSelectionMode != value )
					ClearComponentSelection();
				componentSelectionMode	=	value;
			}
		}
		/// <summary>
		/// In ComponentWise mode a click toggles one component and leaves at most one selected. In
		/// block mode a click on a selected component clears everything; a click elsewhere extends
		/// the selection along siblings toward the current selection, and blocks are selected whole
		/// through SelectBlock.
		/// </summary>
		public void SelectComponent( IProgramComponent component )
		{
			ProgramComponent		comp	=	component as ProgramComponent;
			// Assumes a ProgramComponent argument; the cast result is dereferenced at once.
			bool		choosenFlag	=	comp.IsSelected();
			if( componentSelectionMode == ComponentSelectionMode.ComponentWise )
			{
				// simple 'selected/unselected' wise opearation
				if( choosenFlag == true )
				{
					comp.Select( false );
				}
				else
				{
					ClearComponentSelection();
					comp.Select( true );
				}
			}
			else
			{
				if( choosenFlag == true )
				{
					// mark off all components.
					ClearComponentSelection();
				}
				else
				{
					// check if this component is 'SubblockComponent'.
					// if true, then re-assign the component to 'its parent'.
					if( comp is SubblockComponent )
					{
						SubblockComponent		subcomp		=	comp as SubblockComponent;
						// A mandatory subblock cannot be selected alone, so the click is
						// redirected to its parent block.
						if( subcomp.IsMandatory() )
							comp	=	subcomp.Parent;
					}
					// If neither sibling test below holds, for example because the clicked
					// component is not a sibling of the current selection, nothing is selected.
					if( SelectedComponent != null )
					{
						ProgramComponent		cand	=	SelectedComponent as ProgramComponent;
						// selected block candidates
						if( comp.IsOlderSibling( cand ) == true )
						{
							// sweep toward forward
							for( ProgramComponent tempComp = comp; !tempComp.IsSelected(); tempComp = tempComp.PrevSibling )
							{
								if( tempComp is BlockComponentBase )
								{
									BlockComponentBase		bl	=	tempComp as BlockComponentBase;
									bl.SelectBlock( true );
								}
								else
								{
									tempComp.Select( true );
								}
							}
						}
						else if( comp.IsYoungerSibling( cand ) == true )
						{
							// sweep toward rearward
							for( ProgramComponent tempComp = comp; !tempComp.IsSelected(); tempComp = tempComp.NextSibling )
							{
								if( tempComp is BlockComponentBase )
								{
									BlockComponentBase		bl	=	tempComp as BlockComponentBase;
									bl.SelectBlock( true );
								}
								else
								{
									tempComp.Select( true );
								}
							}
						}
					}
					else
					{
						if( comp is BlockComponentBase )
						{
							BlockComponentBase		bl		=	comp as BlockComponentBase;
							bl.SelectBlock( true );
						}
						else
						{
							comp.Select( true );
						}
					}
				}
			}
		}


		/// <summary>
		/// Deselects every component reachable by scan from begin.
		/// </summary>
		public void ClearComponentSelection()
		{
			for( ProgramComponent comp = begin; comp != null; comp = comp.GetNextComponentToScan() )
			{
				comp.Select( false );
			}
		}

		/// <summary>
		/// Read-only property.
		/// </summary>
		[XmlIgnore]
		public IProgramComponent SelectedComponent
		{
			// First selected component in scan order, or null; each access rescans the tree from
			// begin.
			get
			{
				for( ProgramComponent comp = begin; comp != null; comp = comp.GetNextComponentToScan() )
				{
					if( comp.IsSelected() == true )
					{
						return comp;
					}
				}
				return null;
			}
		}

		public int	SelectedComponentCount
		{
			get
			{
				int		count	=	0;
				// Counts every selected component in scan order, so the children of a selected
				// block are counted as well when SelectBlock marked them.
				for( ProgramComponent comp = begin; comp != null; comp = comp.GetNextComponentToScan() )
				{
					if( comp.IsSelected() == true )
					{
						count++;
					}
				}
				return count;
			}
		}
		
		/// <summary>
		/// The previous clipboard list is discarded before RemoveSelectedComponent runs, and that
		/// call throws if the selection cannot be removed.
		/// </summary>
		public void CutSelectedComponent()
		{
			if( clippedComponent != null )
			{
				DiscardComponentList( clippedComponent );
			}
			clippedComponent	=	RemoveSelectedComponent() as ProgramComponent;
		}

		/// <summary>
		/// Clones each selected component in scan order and chains each clone after the previous
		/// one with Insert; the first clone becomes the clipboard head. RootBlock is cleared on
		/// cloned TryBlocks so a pasted copy of the root can later be removed.
		/// </summary>
		public void CopySelectedComponent()
		{
			// discard formerly copied component
			if( clippedComponent != null )
			{
				DiscardComponentList( clippedComponent );
			}

			// copy from the component selected
			ProgramComponent		prev	=	null;
			for( ProgramComponent orgComp = SelectedComponent as ProgramComponent; orgComp != null && orgComp.IsSelected(); orgComp = orgComp.GetNextComponentToScan() )
			{
				ProgramComponent	newComp	=	orgComp.Clone() as ProgramComponent;                
                if (newComp is TryBlock)
                {
                    ((newComp as TryBlock)).RootBlock = false;
                }
                if (prev == null)
				{
					clippedComponent	=	newComp;
				}
				else
				{
					prev.Insert( newComp );
				}
				prev	=	newComp;
			}
		}

		/// <summary>
		/// Marks every selected component in the tree as commented out; UncommentSelectedComponent
		/// below reverses it the same way.
		/// </summary>
		public void CommentOutSelectedComponent()
		{
			for( ProgramComponent orgComp = begin; orgComp != null; orgComp = orgComp.GetNextComponentToScan() )
			{
				if( orgComp.IsSelected() == true )
				{
					orgComp.CommentOutOn	=	true;
				}
			}
		}

		public void UncommentSelectedComponent()
		{
			for( ProgramComponent cand = begin; cand != null; cand = cand.GetNextComponentToScan() )
			{
				if( cand.IsSelected() == true )
				{
					cand.CommentOutOn	=	false;
				}
			}
		}
		
		/// <summary>
		/// Pastes clones of the clipboard list after the selected component, in order, by moving
		/// the insertion point to each newly inserted clone. A clone with no provider at the
		/// insertion point is turned into a comment line when force is true, or the paste fails;
		/// mandatory subblocks are exempt from this check. If anything throws, every component
		/// already placed is removed and discarded before the exception is rethrown.
		/// </summary>
		public void PasteComponent( bool force )
		{
			if( componentSelectionMode != ComponentSelectionMode.ComponentWise
					|| SelectedComponent == null )
				throw new InvalidOperationException( "cannot paste component in this status" );

			// temporarily store newly created components,
			// because the position information is initialized in the
			// process of inserting.
			ArrayList		list	=	new ArrayList();
			try
			{
				ProgramComponent		insPoint	=	SelectedComponent as ProgramComponent;
				// Clones are pasted rather than the clipboard itself, so the same clipboard can be
				// pasted any number of times.
				for( ProgramComponent orgComp = clippedComponent; orgComp != null; orgComp = orgComp.GetNextComponentToScan() )
				{
					ProgramComponent	newComp		=	orgComp.Clone() as ProgramComponent;
					// Local variable definition subblocks are never pasted as they are: with force
					// they become a comment line, and without force the paste fails.
					if( newComp is LocalVariablesDefinitionSubblock )
					{
						if( force == true )
						{
							// The comment line keeps the text of the clone's first line; the clone
							// itself is then discarded.
							CommentLine		commentLine	=	CreateCommentLine( newComp.GetLineInfo()[ 0 ].LineString );
							newComp.DiscardComponent();
							newComp		=	commentLine;
							InitializeComponent( newComp );
							// The comment goes before the insertion point, after its previous
							// sibling or into its parent when it is first, and insPoint is not
							// moved.
							if( insPoint.PrevSibling != null )
								insPoint.PrevSibling.Insert( newComp );
							else
								insPoint.Parent.Insert( newComp );
							newComp.ComponentInserted();
							list.Add( newComp );
						}
						else
						{
							throw new PasteFailedException();
						}
					}
					else
					{
						if( !doesCandidateHaveProvider( newComp, insPoint ) )
						{
							// Only a component that is not a mandatory subblock is replaced or
							// refused; a mandatory subblock is inserted even without a provider.
							if( !( newComp is SubblockComponent )
								|| !( newComp as SubblockComponent ).IsMandatory() )
							{
								if( force == true )
								{
									CommentLine		commentLine	=	CreateCommentLine( newComp.GetLineInfo()[ 0 ].LineString );
									newComp.DiscardComponent();
									newComp		=	commentLine;
								}
								else
								{
									throw new PasteFailedException();
								}
							}
						}

						InitializeComponent( newComp );
						insPoint.Insert( newComp );
						newComp.ComponentInserted();
						list.Add( newComp );
						insPoint	=	newComp;
					}
				}
			}
			catch( Exception exc)
			{
				// remove all components placed on sequence
				for( int i = 0; i < list.Count; i++ )
				{
					ProgramComponent		com		=	list[ i ] as ProgramComponent;
					com.Remove();
					com.DiscardComponent();
				}
				throw exc;
			}
		}

		/// <summary>
		/// True when the provider candidates at the target component, or the group set, yield a
		/// provider for the new component.
		/// </summary>
		private bool doesCandidateHaveProvider( ProgramComponent newComp, ProgramComponent targetComp )
		{
			ProgramComponentProviderSetCollection		cand	=	GetProviderCandidates( targetComp );
			if( cand.QueryProgramComponentProvider( newComp ) == null
				&& providerGroupSet.HasProgramComponentProvider( newComp ) == false )
				return false;
			return true;
		}
				
		public bool IsClipBoardEmpty()
		{
			return clippedComponent == null;
		}


		/// <summary>
		/// Read-only property.
		/// </summary>
		[XmlIgnore]
		public ProgramComponentProviderSetCollection	ProgramComponentProviderSets
		{
			get
			{
				return programComponentProviderSets;
			}
		}

		/// <summary>
		/// Adds eight built-in providers to the given set and keeps it; provider lookups,
		/// comment-line creation and unknown-provider creation rely on it afterwards.
		/// </summary>
		public void SetupBuiltinProgramComponentProviderSet( ProgramComponentProviderSet providerSet )
		{
			// create builtin provider set, and add them to the provider set collection.
			// endline must consist last element of the component list.
			providerSet.Add( new TryBlockProvider() );
			providerSet.Add( new IfBlockProvider() );
			providerSet.Add( new LoopBlockProvider() );
			providerSet.Add( new ForBlockProvider() );
			providerSet.Add( new AssignLineProvider() );
			providerSet.Add( new CommentLineProvider() );
			providerSet.Add( new ErrorLineProvider() );
			providerSet.Add( new EndLineProvider() );
			builtinProgramComponentProviderSet	=	providerSet;
		}

		/// <summary>
		/// Returns null for a null component instead of passing it to the typed overload.
		/// </summary>
		IProgramComponentProviderSetCollection 		IProgramSequence.GetProviderCandidates( IProgramComponent atComp )
		{
			if( atComp == null )
				return null;
			return GetProviderCandidates( atComp as ProgramComponent );
		}
		/// <summary>
		/// Returns a copy of the registered provider sets in which the built-in set is replaced by
		/// the narrower set that atComp builds from it. The result is null when no built-in set was
		/// set up, when it is not among the registered sets, or when atComp builds nothing.
		/// </summary>
		public ProgramComponentProviderSetCollection 		GetProviderCandidates( ProgramComponent atComp )
		{
			if( builtinProgramComponentProviderSet == null )
				return null;	// builtin set is not found

			// get a set of provider sets which matches 'sequence'.
			ProgramComponentProviderSetCollection		cand	=	programComponentProviderSets.Clone() as ProgramComponentProviderSetCollection;

			// retrieve the element of builtin provider set from provider set candidates.
			foreach( ProgramComponentProviderSet setCand in cand )
			{
				if( setCand.Equals( builtinProgramComponentProviderSet ) )
				{
					ProgramComponentProviderSet		newSet	=	atComp.BuildProviderCandidates( setCand );
					// found the builtin set in the set collection
					if( newSet != null )
					{
						cand.Remove( setCand );
						cand.Add( newSet );
						// Returning right after Remove and Add leaves the foreach before its
						// enumerator moves over the altered collection.
						return cand;
					}					
				}
			}
			return null;
		}		

		//-------------------------------------------------------------------
		// Members regarding ScriptObject
		//-------------------------------------------------------------------
		public void SetGetExternalScriptObjectPoolCallBack( Agilent.B1500.Scripting.Program.GetExternalScriptObjectPoolCallBack callback )
		{
			getExternalScriptObjectPoolCallBack	=	callback;
		}

		/// <summary>
		/// Returns defined script object pool,
		///  especially that of the TryBlock component.
		///  Arrange referential structure.
		/// </summary>
		/// <param name="atComp"></param>
		/// <returns></returns>
		public Agilent.B1500.Scripting.ServiceInterface.IIdentifiableScriptObjectPool 
			   GetDefinedScriptObjectPool( IProgramComponent atComp )
		{
			return getIdentifiableScriptObjectPool( atComp, new getIdentifiableScriptObjectPoolCallBack( getDefinedScriptObjectPool ) );
		}
		/// <summary>
		/// Only TryBlocks contribute defined pools; every other component returns null and is
		/// skipped in the chain.
		/// </summary>
		private Agilent.B1500.Scripting.IdentifiableScriptObjectPool getDefinedScriptObjectPool( ProgramComponent comp )
		{
			if( comp is TryBlock )
			{
				TryBlock		block	=	comp as TryBlock;
				return block.DefinedScriptObjectPool;
			}
			return null;
		}		
		private delegate Agilent.B1500.Scripting.IdentifiableScriptObjectPool getIdentifiableScriptObjectPoolCallBack( ProgramComponent component );

		/// <summary>
		/// Walks from atComp up through Parent and links each pool found as the Parent of the
		/// previous one, innermost first. For a line in TryBlock T2 nested in root T1, the chain is
		/// T2 pool → T1 pool → builtins → external pool, and the T2 pool is returned. atComp must
		/// be a ProgramComponent, since the loop reads its Parent before any null test.
		/// </summary>
		private Agilent.B1500.Scripting.ServiceInterface.IIdentifiableScriptObjectPool	
			getIdentifiableScriptObjectPool( IProgramComponent atComp, getIdentifiableScriptObjectPoolCallBack callback )
		{
			// Build pool referential structure

			ProgramComponent	comp	=	atComp as ProgramComponent;
			Agilent.B1500.Scripting.IdentifiableScriptObjectPool	first	=	null;
			Agilent.B1500.Scripting.IdentifiableScriptObjectPool	tail	=	null;
			Agilent.B1500.Scripting.IdentifiableScriptObjectPool	pool	=	null;

			do
			{
				// Callback to check if component is valid
				pool	=	( callback != null ) 
						? callback( comp ) 
						: null;
				if( pool != null )
				{
					if( first == null )
					{
						// first found is pool we need toreturn
						first	=	pool;
						tail	=	first;
					}
					else
					{
						// second or later item found
						tail.Parent		=	pool;
						tail			=	pool;		// growth of list
					}
				}

				// next parent item,
				comp	=	comp.Parent;
			}while( comp != null );

			// Builtins go after the outermost TryBlock pool, or become the whole chain when no
			// TryBlock encloses the component.
			if( tail != null )
			{
				tail.Parent		=	builtinObjects;
			}
			else
			{
				first	=	builtinObjects;
			}
			tail				=	builtinObjects;
			// When an external pool callback is set, its pool becomes the outermost link, behind
			// the builtins.
			if( getExternalScriptObjectPoolCallBack != null )
			{
				Agilent.B1500.Scripting.IdentifiableScriptObjectPool	externalPool	=	getExternalScriptObjectPoolCallBack( );
				if( tail != null )
				{
					tail.Parent		=	externalPool;
				}
				else
				{
					first	=	externalPool;
				}				
			}
			return first;
		}

		/// <summary>
		/// Gives each component reached by scan from the given one a callback into
		/// GetDefinedScriptObjectPool.
		/// </summary>
		private void		setGetDefinedScriptObjectPoolCallBack( ProgramComponent component )
		{
			for( ProgramComponent comp = component; comp != null; comp = comp.GetNextComponentToScan() )
			{
				comp.SetGetDefinedScriptObjectPoolCallBack( new ProgramComponent.GetIdentifiableScriptObjectPoolCallBack( GetDefinedScriptObjectPool ) );
			}
		}
		//-------------------------------------------------------------------
		// Members regarding program execution
		//-------------------------------------------------------------------
		private delegate void ExecAsyncDelegate();

		/// <summary>
		/// Runs the program on a thread-pool thread and blocks until it finishes; EndInvoke
		/// rethrows on the caller any exception Run threw, such as ProgramAbortedException.
		/// </summary>
		void IProgramSequence.Run( )
		{
			ExecAsyncDelegate		del		=	new ExecAsyncDelegate( Run );
			IAsyncResult			ar		=	del.BeginInvoke( null, null );
			ar.AsyncWaitHandle.WaitOne();
			del.EndInvoke( ar );
		}
		void IProgramSequence.Continue()
		{			
			ExecAsyncDelegate		del		=	new ExecAsyncDelegate( Continue );
			IAsyncResult			ar		=	del.BeginInvoke( null, null );
			ar.AsyncWaitHandle.WaitOne();
			del.EndInvoke( ar );
		}
		void IProgramSequence.Step()
		{
			ExecAsyncDelegate		del		=	new ExecAsyncDelegate( Step );
			IAsyncResult			ar		=	del.BeginInvoke( null, null );
			ar.AsyncWaitHandle.WaitOne();
			del.EndInvoke( ar );
		}

		public void					Run( )
		{
			ir				=	begin;
			abort			=	false;
			errorComponent	=	null;
			resetBuiltins();
			Continue( );
		}

		/// <summary>
		/// Steps until ir becomes null, Abort sets the flag, or the next component to run is a
		/// breakpoint; stopping for either of the last two throws ProgramAbortedException.
		/// </summary>
		public void					Continue()
		{
			abort	=	false;
			while( !abort && ir != null )
			{
				Step();
				// The breakpoint test comes after the step, so the component at ir when Continue
				// starts runs even if it is a breakpoint, which lets execution resume from one.
				if( ir != null && ir.IsBreakPoint() )
				{
					abort	=	true;
				}
			}
			if( abort == true )
			{
				throw new ProgramAbortedException();
			}
		}
		
		/// <summary>
		/// Exec one step, then stop.
		/// performes 'System.InvalidOperationException' exception to be thrown
		///  when 'this.IR == null'.
		/// </summary>
		public void					Step()
		{			
			// Skips forward to an executable component, runs it against its instanciated pool
			// chain between the pre- and post-execution callbacks, then moves ir to the next
			// executable component.
			if( ir == null )
				throw new InvalidOperationException( "Cannot use this method when IR is null" );

			IdentifiableScriptObjectPool	pool;
			// The lock is shared with Abort, which reads ir under the same monitor.
			lock( this )
			{
				// find next component to be ran
				while( ir != null && !ir.IsExecutable() )
				{
					ir		=	ir.GetNextComponentToRun();
				}
			}
			// Reaching the end while skipping non-executable components ends the program without
			// an error.
			if( ir == null )
			{
				return;
			}
			pool	=	GetInstanciatedScriptObjectPool( ir ) as IdentifiableScriptObjectPool;
			if( preExecutionCallBack != null )
				preExecutionCallBack( ir, pool );
				
			try
			{
				ir.Run( pool );
				// A component can report an error without throwing; it is recorded here and
				// execution goes on.
				if( ir.Error() == true )
					errorComponent	=	ir;
			}
			catch( PluginAbortedException exc )
			{
				// A plugin abort becomes ProgramAbortedException, and ir is left on the component
				// that was running.
				throw new ProgramAbortedException( exc );
			}
			catch( ProgramAbendException )
			{
				// Only the first error of a run is kept; ir is cleared so a later Continue ends,
				// and the post-execution callback then receives a null component.
				if( errorComponent == null )
					errorComponent	=	ir;
				ir		=	null;
				throw;
			}
			catch( Exception exc )
			{
				// Any other exception is wrapped, so callers see only the program exceptions or
				// InvalidOperationException.
				throw new InvalidOperationException( "An unexcepted exception was caught.", exc );
			}
			finally
			{
				if( postExecutionCallBack != null )
					postExecutionCallBack( ir, pool );
			}

			lock( this )
			{
				// find next component to be ran
				while( ir != null )
				{
					// GetNextComponentToRun is called at least once, so the component that just
					// ran is never chosen again here.
					ir		=	ir.GetNextComponentToRun();
					if( ir != null && ir.IsExecutable() )
						break;
				}
			}
			
		}

		/// <summary>
		/// Sets the flag that Continue checks after each step; with force it also tells the running
		/// component to abort at once.
		/// </summary>
		public void Abort( bool force )
		{
			lock( this )
			{
				abort		=	true;
				if( ir != null )
				{
					if( force == true )
					{
						ir.Abort();						
					}					
				}								
			}
		}

		/// <summary>
		/// Provide public interface.
		/// </summary>
		[XmlIgnore]
		public IProgramComponent IR
		{
			get
			{
				return ir;
			}
			set
			{
				// A value that is not a ProgramComponent sets ir to null, which ends execution.
				ir	=	value as ProgramComponent;
			}
		}

		//-------------------------------------------------------------------
		// Members regarding ScriptObject
		//-------------------------------------------------------------------
		public IIdentifiableScriptObjectPool		
			GetInstanciatedScriptObjectPool( IProgramComponent atComp )
		{
			return getIdentifiableScriptObjectPool( atComp, new getIdentifiableScriptObjectPoolCallBack( getInstanciatedScriptObjectPool ) );
		}
		private IdentifiableScriptObjectPool getInstanciatedScriptObjectPool( ProgramComponent comp )
		{
			if( comp is TryBlock )
			{
				TryBlock		block	=	comp as TryBlock;
				return block.InstanciatedScriptObjectPool;
			}
			return null;
		}
		private void		setGetInstanciatedScriptObjectPoolCallBack( ProgramComponent component )
		{
			for( ProgramComponent comp = component; comp != null; comp = comp.GetNextComponentToScan() )
			{
				comp.SetGetInstanciatedScriptObjectPoolCallBack( new ProgramComponent.GetIdentifiableScriptObjectPoolCallBack( GetInstanciatedScriptObjectPool ) );
			}
		}

		//-------------------------------------------------------------------
		// Properties
		//-------------------------------------------------------------------
		[XmlIgnore]
		public OnPreExecutionCallBack			OnPreExecution
		{
			get
			{
				return preExecutionCallBack;
			}
			set
			{
				preExecutionCallBack	=	value;
			}
		}
		[XmlIgnore]
		public OnPostExecutionCallBack			OnPostExecution
		{
			get
			{
				return postExecutionCallBack;
			}
			set
			{
				postExecutionCallBack	=	value;
			}
		}
		

		[XmlIgnore]
		public bool			DebugMode
		{
			get
			{
				return debugMode;
			}
			set
			{
				SetDebugMode( value );
			}

		}
		public event EventHandler DebugModeChanged
		{
			add
			{
				debugModeChanged	+=	value;
			}
			remove
			{
				debugModeChanged	-=	value;
			}
			
		}
		
		// Returns an array of module binding information.
		public ModuleBinding[]	PluginBindings
		{
			get
			{
				// Collects the binding of each plugin socket in scan order; the array is empty
				// when there are none.
				ArrayList	aryBinds = new ArrayList();
				for( ProgramComponent comp = begin; comp != null; comp = comp.GetNextComponentToScan() )
				{
					if( comp is PluginSocket )
					{
						PluginSocket	socket	=	comp as PluginSocket;
						aryBinds.Add( socket.Binding );
					}
				}

				return (ModuleBinding[]) aryBinds.ToArray(typeof(ModuleBinding));
			}
		}
		#endregion

		/// <summary>
		/// Disposes plugin sockets and the static clipboard, so disposing any instance empties the
		/// clipboard shared by all instances.
		/// </summary>
		protected override void Dispose( bool disposing )
		{			
			if( !disposed )
			{
				if ( disposing )
				{
					DisposePlugin();
					if( clippedComponent != null )
					{
						DiscardComponentList( clippedComponent );
						clippedComponent	=	null;
					}
				}				
				base.Dispose( disposing );
				disposed	=	true;
			}
		}

		/// <summary>
		/// Will be called just after data module is initialized and ready to run analysis functions.
		/// </summary>
		protected override void OnInitialized()
		{
			try
			{
				// After loading, links are rebuilt, the pool callbacks are wired again, and each
				// component is initialized and notified as inserted.
				begin.RebuildLinks( null );
				setGetDefinedScriptObjectPoolCallBack( begin );
				setGetInstanciatedScriptObjectPoolCallBack( begin );
				for( ProgramComponent comp = begin; comp != null; comp = comp.GetNextComponentToScan() )
				{
					comp.InitializeComponent();
					comp.ComponentInserted();
				}
			}
			finally
			{
				// The base notification runs even if a component throws during setup.
				base.OnInitialized();
			}
		}

		/// <summary>
		/// Will be called just after data module is finalized to flush out possible remaining data contained in internal variables, etc.
		/// </summary>
		protected override void OnSave()
		{
			// Marks the module as a user setting before the base class saves it.
			base.SetProperty( Library.ServiceInterface.ModuleProperties.UserSetting );
			base.OnSave();		
		}

		protected void DisposePlugin()
		{			
			for( ProgramComponent comp = begin; comp != null; comp = comp.GetNextComponentToScan() )
			{
				if( comp is PluginSocket )
				{
					PluginSocket	socket	=	comp	as	PluginSocket;
					socket.Dispose();
				}
			}
		}



		//-------------------------------------------------------------------
		// import/export program components and its properties.
		//-------------------------------------------------------------------

		public void			Import( ProgramProcedure procedureData )
		{
			// The procedure must hold exactly one top instruction, and it must be of the root
			// component's type.
			if( procedureData.Instructions.Count != 1 )
				throw new InvalidOperationException( "wrong program structure" );

			// check begin of program structure
			ProgramInstruction		instructionData		=	procedureData.Instructions[ 0 ];
			if( instructionData.Type != Begin.ComponentType )
				throw new InvalidOperationException( "wrong program structure" );

			Begin.Import( instructionData );
			importInstructions( Begin as BlockComponentBase, instructionData.Instructions );
		}

		/// <summary>
		/// Merges an instruction list into the parent's existing children. Where the current child
		/// has the instruction's type it is reused; otherwise a component is created from the
		/// provider named by Subtype and inserted after prev. An instruction with an empty Subtype
		/// is only accepted when the current child is a mandatory subblock.
		/// </summary>
		private void		importInstructions( BlockComponentBase parent, ProgramInstructionReadOnlyCollection instructions )
		{
			// prev starts as the parent, so a component created before any child has been matched
			// is inserted through the parent.
			ProgramComponent	prev	=	parent;	// let prev be parent
			ProgramComponent	curComp	=	parent.FirstChild;
			for( int i = 0; i < instructions.Count; i++ )
			{
				ProgramInstruction		instData	=	instructions[ i ];
				// If component is different from script to be recovered one,
				//  then insert a component.
				if( curComp == null || curComp.ComponentType != instData.Type )
				{
					// Create new component
					if( instData.Subtype != string.Empty )
					{
						ProgramComponentProvider	provider	=	getProgramComponentProvider( instData.Subtype, prev );
						if( provider != null )
						{
							curComp		=	provider.CreateProgramComponent() as ProgramComponent;
							InitializeComponent( curComp );
							prev.Insert( curComp );
							curComp.ComponentInserted();
						}
						else
						{
							throw new UnknownProgramComponentImportedException( ProgramComponentProvider.GetKeywordPrefix( instData.Subtype ), instData.Subtype ); 
						}
					}
					else
					{
						// mandatory component,	Jump one level
						if( curComp != null && curComp is SubblockComponent && ( curComp as SubblockComponent ).IsMandatory() )
						{
							// The mandatory subblock is stepped over; continue still advances i,
							// so this instruction is not imported and the next one is compared
							// with the component after the subblock.
							prev		=	curComp;
							curComp		=	curComp.NextSibling;
							continue;
						}
						throw new InvalidOperationException( "wrong program structure" );
					}
				}
				
				curComp.Import( instData );
				// Exec for the recovering procedure
				if( instData.Instructions.Count > 0 )
				{
					// Child instructions are merged into the component's own children through the
					// same rules.
					importInstructions( curComp as BlockComponentBase, instData.Instructions );
				}

				prev		=	curComp;
				curComp		=	curComp.NextSibling;
			}
		}

		/// <summary>
		/// The group set takes precedence when it knows the keyword; otherwise the candidates at
		/// prev are asked, which needs SetupBuiltinProgramComponentProviderSet to have run.
		/// </summary>
		private ProgramComponentProvider getProgramComponentProvider( string providerKeywordPrefix, ProgramComponent prev )
		{
			if( providerGroupSet.HasProgramComponentProvider( providerKeywordPrefix ) == false )
			{
				return GetProviderCandidates( prev ).QueryProgramComponentProvider( providerKeywordPrefix );
			}
			return providerGroupSet.GetProgramComponentProvider( providerKeywordPrefix ) as ProgramComponentProvider;
		}
		
		/// <summary>
		/// Exports the root, then its children recursively into nested instructions, the inverse of
		/// Import.
		/// </summary>
		public ProgramProcedure Export()			
		{
			ProgramProcedure		procedure	=	new ProgramProcedure();
			ProgramInstruction		begInst		=	begin.Export();
			procedure.AddInstruction( begInst );
			BlockComponentBase		begBlock	=	begin	as	BlockComponentBase;
			exportSiblings( begBlock.FirstChild, begInst );
			return procedure;
		}

		private void exportSiblings( ProgramComponent component, ProgramInstruction parentInstructionData )
		{
			for( ProgramComponent comp = component; comp != null; comp = comp.NextSibling )
			{
				ProgramInstruction		instData	=	comp.Export();
				// Subtype carries the provider keyword so Import can find the provider again; the
				// root instruction's Subtype is not set here.
				instData.Subtype	=	comp.ProviderKeyword;

				// Exec for the exporting procedure if component is BlockComponentBase.
				if( comp is BlockComponentBase )
				{
					BlockComponentBase		block	=	comp as BlockComponentBase;
					if( block.FirstChild != null )
						exportSiblings( block.FirstChild, instData );
				}

				parentInstructionData.AddInstruction( instData );
			}
		}
		#region Unknown provider

		/// <summary>
		/// Wraps the built-in comment line provider with the given keyword and comment; the result
		/// is null when the built-in set has no such provider.
		/// </summary>
		public ProgramComponentProvider CreateUnknownProgramComponentProvider( string keyword, string comment )
		{
			foreach( ProgramComponentProvider provider in builtinProgramComponentProviderSet )
			{
				if( provider is CommentLineProvider )
					return new UnknownProgramComponentProvider( provider as CommentLineProvider, keyword, comment );
			}
			return null;
		}

		[XmlIgnore]
		public IProgramComponentProviderGroupSet ProgramComponentProviderGroupSet
		{
			get
			{
				return providerGroupSet;
			}
		}

		#endregion


		//-------------------------------------------------------------------
		// Private members
		//-------------------------------------------------------------------
		private void				SetDebugMode( bool value )
		{
			try
			{
				if( debugMode != value )
				{
					ir		=	begin;
					resetBuiltins();
					debugMode		=	value;
					debugModeChanged( this, EventArgs.Empty );			
				}
			}
			finally
			{
				for( ProgramComponent comp = begin; comp != null; comp = comp.GetNextComponentToScan() )
				{				
					comp.DebugMode	=	debugMode;
				}
			}
		}

		private CommentLine CreateCommentLine( string comment )
		{
			// A throwaway CommentLine is used only to look up its provider in the built-in set.
			ProgramComponentProvider		provider	=	builtinProgramComponentProviderSet.QueryProgramComponentProvider( new CommentLine() );
			if( provider != null )
			{
				CommentLine		commentLine		=	provider.CreateProgramComponent() as CommentLine;
				if( commentLine != null )
				{
					commentLine.Comment		=	comment;
					return commentLine;
				}
			}
			// Throwing PasteFailedException lets PasteComponent roll back when no comment line can
			// be made.
			throw new PasteFailedException();
		}

		/// <summary>
		/// Default subscriber, so that the debug mode event always has a handler.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private static void				Fallback( object sender, EventArgs args )
		{
		}
	}
}
