/*
 * Supplies IfBlock components to the editor's provider set: it gives the choice a name and icon,
 * builds new IfBlocks stamped with its own keyword, and recognizes existing ones by type.
 */
using System.Drawing;

using Agilent.B1500.InterOpModels;
using Agilent.B1500.Scripting.ServiceInterface;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
	internal class IfBlockProvider : BuiltInProgramComponentProvider
	{
		public IfBlockProvider() : this(ProviderOrder.IfBlockProviderOrder)
		{}

		public IfBlockProvider(int initOrder) : base (initOrder)
		{}

		public override string Name 
		{
			get {return ProviderNames.IfBlockProviderName;}
		}
		
		/// <summary>
		/// Loaded once per type from a resource beside this class; every Icon read wraps the same
		/// Bitmap.
		/// </summary>
		private static readonly Image icon = new Bitmap(typeof (IfBlockProvider), "IfBlock.bmp");
		public override RasterImageBearer Icon
		{
			get {return new RasterImageBearer(icon);}
		}


		public override IProgramComponent CreateProgramComponent()
		{
			// A new IfBlock already holds an IfSubblock with an EndIfSubblock inside it.
			ProgramComponent cmp = new IfBlock();
			cmp.ProviderKeyword = this.Keyword;
			return cmp;
		}

		public override bool IsProgramComponentProvider(IProgramComponent component)
		{
			return component is IfBlock;
		}

	}
}
