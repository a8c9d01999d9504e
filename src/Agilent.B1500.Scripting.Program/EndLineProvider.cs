// $Header:$
using System.Drawing;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// To create EndLine objects.
	/// </summary>
	internal class EndLineProvider : BuiltInProgramComponentProvider
	{
		private static readonly Image icon;

		/// <summary>
		/// Initializes the icon field.
		/// </summary>
		static EndLineProvider()
		{
			// Loaded once when the type is first used and shared by every provider instance.
			icon = new Bitmap(typeof(EndLineProvider), "EndLine.bmp");
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public EndLineProvider()
			: this(ProviderOrder.EndLineProviderOrder)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="initOrder">The initial ordinal in the provider group.</param>
		public EndLineProvider(int initOrder) : base(initOrder)
		{
		}
		/// <summary>
		/// Gets this provider name.
		/// </summary>
		public override string Name
		{
			get { return ProviderNames.EndLineProviderName; }
		}

		/// <summary>
		/// Gets the icon image for this provider.
		/// </summary>
		public override RasterImageBearer Icon
		{
			get { return new RasterImageBearer(icon); }
		}

		/// <summary>
		/// Creates a concrete program component instance.
		/// </summary>
		/// <returns>The new program component.</returns>
		public override IProgramComponent CreateProgramComponent()
		{
			// Stamps the new component with this provider's keyword, which the provider group
			// searches by.
			ProgramComponent retVal = new EndLine();
			retVal.ProviderKeyword = Keyword;
			return retVal;
		}

		/// <summary>
		/// Gets a flag that indicates whether this provider is the
		/// correct one for the specified program component instance.
		/// </summary>
		/// <param name="component">The IProgramComponent instance to be checked.</param>
		/// <returns>True if this provider is the correct one for the component; otherwise, false.</returns>
		public override bool IsProgramComponentProvider(IProgramComponent component)
		{
			// Type test, so subclasses of EndLine also match.
			return component is EndLine;
		}
	}
}
