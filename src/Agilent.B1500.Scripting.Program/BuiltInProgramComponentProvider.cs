/*
 * Defines the abstract base for built-in statement providers and the provider that creates
 * AssignLine statements. AssignLineProvider supplies its display name, icon and menu order, and
 * creates new AssignLine instances stamped with its keyword. It also identifies AssignLine
 * components as its own.
 */
using System.Resources;
using System.Drawing;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.Scripting.Program;
using Agilent.B1500.InterOpModels;

namespace Agilent.B1500.Scripting.Program {
	public abstract class BuiltInProgramComponentProvider : ProgramComponentProvider {

		public BuiltInProgramComponentProvider( int initOrder ) : base( initOrder ) { }
	}

	class AssignLineProvider : BuiltInProgramComponentProvider {
		static readonly Image icon;
		/// <summary>
		/// Loads the icon once per process from an embedded resource named relative to the provider
		/// type's namespace.
		/// </summary>
		static AssignLineProvider() {
			icon = new Bitmap( typeof( AssignLineProvider ), "AssignLine.bmp" );
		}
		//--------------------------------------
		//デフォルトオーダーの設定。
		//providerは、StatementToolStripメニューのどの位置に並ぶかを
		//ここで指定するのだ
		//--------------------------------------
		public AssignLineProvider() : this( ProviderOrder.AssignLineProviderOrder ){ }
		public AssignLineProvider( int initOrder ) : base( initOrder ) { }
	
		public override string Name {
			get { 
				return ProviderNames.AssignLineProviderName;
			}
		}
		public override RasterImageBearer Icon {
			get { 
				// Each call wraps the same shared Bitmap in a new bearer.
				return new RasterImageBearer( icon );
			}
		}

		public override IProgramComponent CreateProgramComponent() {
			ProgramComponent ret = new AssignLine();
			// Stamps the new component with this provider's prefixed keyword, which is copied
			// again whenever the component is cloned.
			ret.ProviderKeyword = this.Keyword;
			return ret;
		}
		public override bool IsProgramComponentProvider( IProgramComponent component ) {
			return ( component is AssignLine );
		}
	}
}
