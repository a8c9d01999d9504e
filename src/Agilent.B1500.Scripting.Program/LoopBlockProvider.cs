/*
 * Supplies LoopBlock components to the editor's provider set: it gives the choice a name and icon,
 * builds new LoopBlocks stamped with its own keyword, and recognizes existing ones by type.
 */
using System.Drawing;

using Agilent.B1500.InterOpModels;
using Agilent.B1500.Scripting.ServiceInterface;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
	internal class LoopBlockProvider : BuiltInProgramComponentProvider
	{
		public LoopBlockProvider() : this(ProviderOrder.LoopBlockProviderOrder)
		{}

		public LoopBlockProvider(int initOrder) : base (initOrder)
		{}

		public override string Name 
		{
			get {return ProviderNames.LoopBlockProviderName;}
		}
		
		/// <summary>
		/// Loaded once per type from a resource beside this class; every Icon read wraps the same
		/// Bitmap.
		/// </summary>
		private static readonly Image icon = new Bitmap(typeof (LoopBlockProvider), "LoopBlock.bmp");
		public override RasterImageBearer Icon
		{
			get {return new RasterImageBearer(icon);}
		}


		public override IProgramComponent CreateProgramComponent()
		{
			// A new LoopBlock already holds a LoopSubblock with an EndLoopSubblock inside it.
			ProgramComponent cmp = new LoopBlock();
			cmp.ProviderKeyword = this.Keyword;
			return cmp;
		}

		public override bool IsProgramComponentProvider(IProgramComponent component)
		{
			return component is LoopBlock;
		}

	}
}
