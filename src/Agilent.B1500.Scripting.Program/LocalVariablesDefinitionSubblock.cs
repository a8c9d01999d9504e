using System;
using System.Xml.Serialization;

using Agilent.B1500.Transport;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Scripting.ServiceInterface;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// Representation of the subblock to define the script objects to be used in its parent block.
	/// </summary>
	public class LocalVariablesDefinitionSubblock : SubblockComponent, ILocalVariablesDefinitionSubblock
	{
		/// <summary>
		/// Creates the object representing subblock to define the script objects to be used in its parent block.
		/// </summary>
		public LocalVariablesDefinitionSubblock() : base()
		{
			// The instantiated pool stays null until run has executed at least once.
			this.definitions = new System.Collections.ArrayList();
			this.instanciatedScriptObjectPool = null;
		}

		#region Copying
		/// <summary>
		/// Constructor used for <see cref="ICloneable.Clone"/> method.
		/// </summary>
		protected LocalVariablesDefinitionSubblock(LocalVariablesDefinitionSubblock source) : base(source)
		{
			// Each definition is cloned, so edits to the copy do not reach the source definitions.
			this.definitions = new System.Collections.ArrayList();
			for(int i=0; i< source.definitions.Count; i++)
			{
				LocalVariableDefinition def = (LocalVariableDefinition)source.definitions[i];
				this.definitions.Add(def.Clone());
			}
			// The instantiated pool reference itself is carried over from the source.
			this.instanciatedScriptObjectPool = source.instanciatedScriptObjectPool;
		}

		/// <summary>
		/// Creates a clone of this subblock.
		/// </summary>
		/// <returns>A clone of this subblock.</returns>
		public override object Clone()
		{
			return new LocalVariablesDefinitionSubblock(this);
		}
		#endregion //Copying

		#region Base class overriding
		/// <summary>
		/// Initializes this component.
		/// </summary>
		/// <remarks><para>This method can be called after this component has been inserted to the position where clients desired.</para>
		/// <para>Override this method when this component have to do some instanciation after inserted or moved in the component tree.</para></remarks>
		public override void InitializeComponent()
		{
			base.InitializeComponent ();
			//initialize callbacks
			CheckNameUniquenessCallBack checkUniqueness = new CheckNameUniquenessCallBack(this.checkNameUniquenessInLocalScope);
			for(int i=0; i<this.definitions.Count; i++)
			{
				LocalVariableDefinition def = (LocalVariableDefinition)this.definitions[i];
				def.SetCheckNameUniquenessCallback(checkUniqueness, checkUniqueness);
			}
		}

		#region Siblants
		/// <summary>
		/// Sets or gets the previous sibling component.
		/// </summary>
		public override ProgramComponent PrevSibling
		{
			get {return base.PrevSibling;}
			set 
			{
				// A local variables subblock must be the first child of its block. Only null is
				// accepted, and any other component throws InvalidOperationException.
				if(value == null)
				{
					base.PrevSibling = value;
				}
				else
				{
					throw new InvalidOperationException("Cannot set this property except null value");
				}
			}
		}
		#endregion //Siblants

		#region Source presentation
		/// <summary>
		/// Provides a set of source representation information that represents this component.
		/// </summary>
		/// <returns>The set of source representation information that represents this component.</returns>
		public override LineInfo[] GetLineInfo()
		{
			LineInfo[] info = new LineInfo[1];
			string text = ProgramComponentStatements.LocalVariablesDefinitionStatement;

			info[0] = new LineInfo(text, GetIndentToDisplay(), IsBreakPointVisible(), IsCommentOut());

			return info;
		}
		#endregion //Source presentation

		#region Provider handler
		/// <summary>
		/// Builds the component provider candidate set available in this component.
		/// </summary>
		/// <param name="builtins">Component provider candidates available by default.</param>
		/// <returns>The set of component provider candidates available in this component.</returns>
		/// <remarks>
		/// This method behave as a template method.
		/// In this implementation, returns null, in order that no <see cref="ProgramComponentProvider"/> can be added.
		/// </remarks>
		public override ProgramComponentProviderSet BuildProviderCandidates(ProgramComponentProviderSet builtins)
		{
			// avoid abut 'Local' properties
			return null;
		}
		
		#endregion //Provider handler
		#endregion //Base class overriding

		#region Interface definitions
		/// <summary>
		/// Gets the defined <see cref="IdentifiableScriptObjectPool"/> instance.
		/// </summary>
		public IdentifiableScriptObjectPool DefinedScriptObjectPool
		{
			// A new pool is built on every read, so callers get a fresh snapshot of the current
			// definitions.
			get{return this.createDefinedScriptObjectPool();}
		}
		#endregion //Interface definitions

		#region Base class overriding
		#region Execution
		/// <summary>
		/// Sets a type of SubblockComponent.
		/// </summary>
		/// <remarks>
		/// When implementing this method, override from ProgramComponent class.
		/// </remarks>
		public override SubblockType SubblockType
		{
			get{return SubblockType.MandatoryExclusive;}
		}

		private IdentifiableScriptObjectPool createDefinedScriptObjectPool()
		{
			IdentifiableScriptObjectPool pool = new IdentifiableScriptObjectPool();
			// Every stored item must be a LocalVariableDefinition, or ToArray throws
			// InvalidCastException.
			LocalVariableDefinition[] definitions = (LocalVariableDefinition[])this.definitions.ToArray(typeof(LocalVariableDefinition));
			for(int i=0; i< this.definitions.Count; i++)
			{
				pool.Add(definitions[i].CreateDefinedScriptObject());
			}
			return pool;
		}		

		/// <summary>
		/// Execute the action for this component.
		/// </summary>
		/// <param name="pool">A scope if script objects visible from this block.</param>
		/// <remarks>Override this method if you need some action when the program is executed.</remarks>
		protected override void run(IdentifiableScriptObjectPool  pool)
		{
			// Each run replaces the previous instances with newly created ones, so local values
			// start over on every entry into the block.
			this.instanciatedScriptObjectPool = this.createInstanciatedScriptObjectPool();
		}

		/// <summary>
		/// Get next <see cref="ProgramComponent"/> to run.
		/// </summary>
		/// <returns>Next <see cref="ProgramComponent"/> to run</returns>
		/// <remarks>Assume this method is called after <see cref="Run"/> method has finished.</remarks>
		/// <remarks>Override this method if you need to change a runing sequence.</remarks>
		protected override ProgramComponent getNextComponentToRun()
		{
			return this.GetNextComponentToRunAfterBlockExecution();
		}

		/// <summary>
		/// Looks for the first component from outside of this block.
		/// </summary>
		/// <returns>Next component to run after the block execution.</returns>
		/// <remarks>This method is called from parent component's <see cref="GetNextComponentToRun"/> method.</remarks>
		public override ProgramComponent GetNextComponentToRunAfterBlockExecution()
		{
			// The next sibling is returned as it is, without checking whether it is executable.
			return this.NextSibling;
		}

		/// <summary>
		/// Gets <see cref="IdentifiableScriptObjectPool"/> instance instanciated from <see cref="DefinedScriptObjectPool"/>.
		/// </summary>
		public IdentifiableScriptObjectPool InstanciatedScriptObjectPool
		{
			get{return this.instanciatedScriptObjectPool;}
		}
		#endregion //Execution

		#endregion //Definition

		#region Private methods
		private IdentifiableScriptObjectPool createInstanciatedScriptObjectPool()
		{
			IdentifiableScriptObjectPool pool = new IdentifiableScriptObjectPool();
			LocalVariableDefinition[] definitions = (LocalVariableDefinition[])this.definitions.ToArray(typeof(LocalVariableDefinition));
			for(int i=0; i< this.definitions.Count; i++)
			{
				pool.Add(definitions[i].CreateIdentifiableScriptObject());
			}
			return pool;
		}	
		#endregion //Private methods
		#region properties
		/// <summary>
		/// Used for XML serialization
		/// </summary>
		public LocalVariableDefinition[] VariableDefinitionsForXmlSerialize
		{
			get
			{
				// The array is a copy. Changing its elements' order or length does not affect the
				// stored list.
				return (LocalVariableDefinition[])this.definitions.ToArray(typeof(LocalVariableDefinition));
			}
			set
			{
				// The setter appends rather than replaces, and a null value is ignored.
				if(value != null)
				{
					definitions.AddRange(value);
				}
			}
		}

		/// <summary>
		/// Gets the array of interfaces to manipulate <see cref="LocalVariableDefinition"/> collection.
		/// </summary>
		[XmlIgnore]
		public ILocalVariableDefinition[] LocalVariableDefinitions
		{
			get
			{
				return (ILocalVariableDefinition[])this.definitions.ToArray(typeof(ILocalVariableDefinition));
			}
		}
		#endregion //properties
		#region Factory method

		/// <summary>
		/// Create a definition object for NumericVariable.
		/// </summary>
		/// <returns>The object to configure.</returns>
		public INumericVariableDefinition  CreateNumericVariableDefinition()
		{
			// The new definition is not added to this subblock. The caller must pass it to Add.
			// Its name check runs against this subblock's definitions.
			CheckNameUniquenessCallBack dlg = new CheckNameUniquenessCallBack(this.checkNameUniquenessInLocalScope);
			return new NumericVariableDefinition(dlg, dlg);
		}
		
		/// <summary>
		/// Create a definition object for StringVariable.
		/// </summary>
		/// <returns>The object to configure.</returns>
		public IStringVariableDefinition  CreateStringVariableDefinition()
		{
			CheckNameUniquenessCallBack dlg = new CheckNameUniquenessCallBack(this.checkNameUniquenessInLocalScope);
			return new StringVariableDefinition(dlg, dlg);
		}
		/// <summary>
		/// Create a definition object for ChannelVariable.
		/// </summary>
		/// <returns>The object to configure.</returns>
		public IChannelVariableDefinition  CreateChannelVariableDefinition()
		{
			CheckNameUniquenessCallBack dlg = new CheckNameUniquenessCallBack(this.checkNameUniquenessInLocalScope);
			return new ChannelVariableDefinition(dlg, dlg);
		}
		/// <summary>
		/// Create a definition object for VectorDataVariable.
		/// </summary>
		/// <returns>The object to configure.</returns>
		public IVectorDataVariableDefinition  CreateVectorDataVariableDefinition()
		{
			CheckNameUniquenessCallBack dlg = new CheckNameUniquenessCallBack(this.checkNameUniquenessInLocalScope);
			return new VectorDataVariableDefinition(dlg, dlg);
		}
		#endregion //Factory method
		#region collection manipulation
		/// <summary>
		/// Add the component definition.
		/// </summary>
		/// <param name="definition">Target definition.</param>
		public void Add(ILocalVariableDefinition definition)
		{
			// Items must be LocalVariableDefinition instances, because the other members cast them
			// to that class.
			this.definitions.Add(definition);
		}
		/// <summary>
		/// Removes the component definition.
		/// </summary>
		/// <param name="definition">Target definition.</param>
		public void Remove(ILocalVariableDefinition definition)
		{
			this.definitions.Remove (definition);
		}
		/// <summary>
		/// The specified component is moved before target conponent.
		/// </summary>
		/// <param name="definition">The definition to be moved.</param>
		/// <param name="target">The definition to be placed before.</param>
		public void MoveBefore(ILocalVariableDefinition definition, ILocalVariableDefinition target)
		{
			// The definition is removed first, so the target index reflects the shortened list.
			// Example: in [A, B, C], moving C before B removes C and inserts it at index 1, giving
			// [A, C, B].
			this.definitions.Remove (definition);
			int index = this.definitions.IndexOf(target);
			this.definitions.Insert(index, definition);
		}
		/// <summary>
		/// The specified component is moved after target conponent.
		/// </summary>
		/// <param name="definition">The definition to be moved.</param>
		/// <param name="target">The definition to be placed after.</param>
		public void MoveAdter(ILocalVariableDefinition definition, ILocalVariableDefinition target)
		{
			this.definitions.Remove (definition);
			// Adding one places the definition directly after the target. Example: in [A, B, C],
			// moving A after B gives [B, A, C].
			int index = this.definitions.IndexOf(target) + 1;
			this.definitions.Insert(index, definition);
		}
		#endregion //collection manipulation

		#region Event subscription

		/// <summary>
		/// Check if the specified <paramref name="name"/> is unique in this property block.
		/// </summary>
		/// <param name="name">The name to be checked.</param>
		/// <returns>True if specified <paramref name="name"/> is unique. Otherwise false.</returns>
		protected bool checkNameUniquenessInLocalScope(string name)
		{
			// A name is unique only if no stored definition already carries it. An empty list
			// accepts any name.
			for(int i=0; i<this.definitions.Count; i++)
			{
				LocalVariableDefinition current = (LocalVariableDefinition)this.definitions[i];
				if(current.Name == name)
				{
					return false;
				}
			}
			return true;
		}
		#endregion //Event subscription
		#region private properties
		private System.Collections.ArrayList definitions;
		private IdentifiableScriptObjectPool instanciatedScriptObjectPool;
		#endregion //private properties

		#region ITransportable
		/// <summary>
		/// Gets the type specifier of this program component.
		/// </summary>
		public override string ComponentType
		{
			get{return TransportKeywords.Type;}
		}

		/// <summary>
		/// Imports all the parameter of this component from <paramref name="data"/>.
		/// </summary>
		/// <param name="data">The component having all the parameter to be applyed.</param>
		public override void Import(ProgramInstruction data)
		{
			// Definitions are appended to the existing list, and the Variables order is preserved.
			for(int i=0; i<data.Variables.Count; i++)
			{
				ParameterDefinition varDef = data.Variables[i];
				LocalVariableDefinition def = null;
				CheckNameUniquenessCallBack dlg = new CheckNameUniquenessCallBack(this.checkNameUniquenessInLocalScope);
				if(varDef.Type == ChannelVariableDefinition.TransportKeywords.Type)
				{
					def = new ChannelVariableDefinition(dlg, dlg);
				}
				else if(varDef.Type == NumericVariableDefinition.TransportKeywords.Type)
				{
					def = new NumericVariableDefinition(dlg, dlg);
				}
				else if(varDef.Type == StringVariableDefinition.TransportKeywords.Type)
				{
					def = new StringVariableDefinition(dlg, dlg);
				}
				else if(varDef.Type == VectorDataVariableDefinition.TransportKeywords.Type)
				{
					def = new VectorDataVariableDefinition(dlg, dlg);
				}
				// The definition's own Import fills in its settings after it is built with this
				// subblock's uniqueness callback.
				def.Import(varDef);
				this.definitions.Add(def);
			}
		}

		/// <summary>
		/// Creates a ProgramInstruction representing this component.
		/// </summary>
		/// <returns>Created ProgramInstruction.</returns>
		/// <remarks><para>The created instruction is based on the definition on the GPIB command set.</para></remarks>
		public override ProgramInstruction Export()
		{
			ProgramInstruction instruction = new ProgramInstruction(ComponentType);
			
			// Definitions are exported in list order, so a later import restores the same order.
			for(int i=0; i<this.definitions.Count; i++)
			{
				LocalVariableDefinition def = (LocalVariableDefinition)this.definitions[i];
				ParameterDefinition varDef = def.Export();
				instruction.AddVariableDefinition(varDef);
			}

			return instruction;
		}
		#endregion //ITransportable

		#region Private classes
		internal class TransportKeywords
		{
			/// <summary>
			/// This keyword differs from the class name. It is the identifier that Export writes
			/// and that is compared during import.
			/// </summary>
			private const string type = "LocalVariableDefinitionSubblock";
	
			public static string Type{get{return type;}}
		}
		#endregion //Private classes
	}
}
