using System;

using Agilent.B1500.Transport;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Scripting.ServiceInterface;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// Representation of the block to execute asigned script if the specified condition is met.
	/// </summary>
	public class IfBlock : BlockComponent, IIfBlock
	{
		/// <summary>
		/// Creates the object representing the block to execute specified script if the specified condition is met.
		/// </summary>
		public IfBlock()
		{
			// The IfSubblock must be inserted first. The next line reaches it through FirstChild
			// and puts the EndIfSubblock inside it, not directly in this block.
			Insert(new IfSubblock());
			this.FirstChild.Insert(new EndIfSubblock());
		}

		#region Copying
		/// <summary>
		/// Constructor used for <see cref="ICloneable.Clone"/> method.
		/// </summary>
		protected IfBlock(IfBlock source) : base(source)
		{

		}

		/// <summary>
		/// Creates a clone of this block.
		/// </summary>
		/// <returns>A clone of this block.</returns>
		public override object Clone()
		{
			return new IfBlock(this);
		}
		#endregion //Copying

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
			// Only CommentOut is read and everything else in the instruction is ignored. This
			// matches Export, which writes just the type and this flag.
			this.CommentOut = data.CommentOut;
		}

		/// <summary>
		/// Creates a ProgramInstruction representing this component.
		/// </summary>
		/// <returns>Created ProgramInstruction.</returns>
		/// <remarks><para>The created instruction is based on the definition on the GPIB command set.</para></remarks>
		public override ProgramInstruction Export()
		{
			ProgramInstruction instruction = new ProgramInstruction(ComponentType);
			instruction.CommentOut = this.CommentOut;

			return instruction;
		}
		#endregion //ITransportable

		#region private classes
		internal class TransportKeywords
		{
			/// <summary>
			/// Export writes this string as the instruction type, so changing it changes the
			/// transported form.
			/// </summary>
			private const string type = "IfBlock";
	
			public static string Type{get{return type;}}
		}
		#endregion //private classes
	}
}
