/*
 * Adapts an IPluginProvider to the program component provider model. Name and icon come from the
 * plugin provider. Each new component is a PluginSocket wrapping a newly created plugin. A
 * component counts as this provider's only if it is a PluginSocket whose plugin the plugin
 * provider recognizes.
 */
using Agilent.B1500.Transport;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.Library;

namespace Agilent.B1500.Scripting.Program
{
	public class PluginSocketProvider : ProgramComponentProvider
	{
		private IPluginProvider provider;

		/// <summary>
		/// When no order is given, it defaults to 0.
		/// </summary>
		public PluginSocketProvider(IPluginProvider initProvider)
			:this(initProvider, 0)
		{
		}
		public PluginSocketProvider(IPluginProvider initProvider, int initOrder)
			:base(initOrder)
		{
			this.provider = initProvider;
		}

		public override string Name
		{
			get
			{
				return this.provider.Name;
			}
		}

		public override RasterImageBearer Icon
		{
			get
			{
				return this.provider.Icon;
			}
		}

		public override IProgramComponent CreateProgramComponent()
		{
			// The cast assumes the created plugin implements IPluginExecutable.
			IPluginExecutable plugin = (IPluginExecutable)this.provider.CreatePlugin();
			ProgramComponent c = new PluginSocket(plugin);
			c.ProviderKeyword = this.Keyword;
			return c;
		}

		public override bool IsProgramComponentProvider(IProgramComponent component)
		{
			if(component is PluginSocket)
			{
				PluginSocket socket = (PluginSocket)component;
				IPlugin plugin = socket.Plugin;

				return this.provider.IsPluginProvider(plugin);
			}

			return false;
		}

		public IPluginProvider PluginProvider
		{
			get
			{
				return this.provider;
			}
		}
	}
}
