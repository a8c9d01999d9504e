/*
 * Hosts a plugin as a single program line. The plugin is held in a ModuleBinding, and display,
 * run, abort, import and export are all forwarded to it as an IPluginExecutable. When the socket
 * is inserted into a program, it gives the plugin a callback that returns the variable pool
 * visible at this socket. The parameterless constructor leaves the binding null, so a binding must
 * be set before any of these members are used.
 */
using System;
using Agilent.B1500.Transport;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.Library;
using Agilent.B1500.Library.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// Summary description for PluginSocket.
	/// </summary>
	public class PluginSocket : LineComponent, IPluginSocket
	{
		private ModuleBinding binding;

		public PluginSocket()
		{
		}

		public PluginSocket(IPluginExecutable initPlugin)
			:this()
		{ 
			this.binding = new ModuleBinding(initPlugin);
		}

		/// <summary>
		/// Calls Clone on the source's plugin and binds the result in a new ModuleBinding, so the
		/// copy does not share the source's binding.
		/// </summary>
		protected PluginSocket(PluginSocket source)
			:base(source)
		{
			IPluginExecutable c = (IPluginExecutable)source.binding.FunctionModule;
			this.binding = new ModuleBinding((IFunctionModule)c.Clone());
		}

		public override object Clone()
		{
			return new PluginSocket(this);
		}

		/// <summary>
		/// The binding must already be set. The callback lets the plugin fetch the script object
		/// pool later, through getExternalScriptObjectPool.
		/// </summary>
		public override void ComponentInserted()
		{
			base.ComponentInserted();

			IPluginExecutable plugin = (IPluginExecutable)this.binding.FunctionModule;
			plugin.SetGetExternalScriptObjectPoolCallBack(new GetExternalScriptObjectPoolCallBack(getExternalScriptObjectPool));
		}

		/// <summary>
		/// Returns null when no defined-pool callback has been set. Otherwise it asks that callback
		/// for the pool as seen from this socket.
		/// </summary>
		private IdentifiableScriptObjectPool getExternalScriptObjectPool()
		{
			if(this.getDefinedScriptObjectPoolCallBack != null)
			{
				return (IdentifiableScriptObjectPool)this.getDefinedScriptObjectPoolCallBack(this);
			}
			else
			{
				return null;
			}
		}

		public override void DiscardComponent()
		{
			base.DiscardComponent();
		}

		/// <summary>
		/// Assumes the bound module is a FunctionModule; the cast throws otherwise.
		/// </summary>
		public void Dispose()
		{
			FunctionModule f = (FunctionModule)this.binding.FunctionModule;

			f.Dispose();
		}

		public override LineInfo[] GetLineInfo()
		{
			IPluginExecutable plugin = (IPluginExecutable)this.binding.FunctionModule;
			LineInfo[] info;

			info = new LineInfo[1];
			info[0] = new LineInfo(plugin.GetLineString(), GetIndentToDisplay(), IsBreakPointVisible(), IsCommentOut());

			return info;
		}

		public override bool IsVisible()
		{
			return true;
		}

		protected override void run(IdentifiableScriptObjectPool pool)
		{
			IPluginExecutable plugin = (IPluginExecutable)this.binding.FunctionModule;
			plugin.Run(pool);
		}

		public override void Abort()
		{
			IPluginExecutable plugin = (IPluginExecutable)this.binding.FunctionModule;
			plugin.Abort();
		}

		/// <summary>
		/// Excluded from XML serialization; the same module can still be reached through Binding.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public IPlugin Plugin
		{
			get
			{
				return (IPlugin)this.binding.FunctionModule;
			}
		}

		public ModuleBinding Binding
		{
			get
			{
				return this.binding;
			}
			set
			{
				this.binding = value;
			}
		}
	
		public override string ComponentType
		{
			get
			{
				return TransportKeywords.Type;
			}
		}

		/// <summary>
		/// Sets the comment-out flag, then passes the plugin-specific payload on to the plugin.
		/// </summary>
		public override void Import(ProgramInstruction data)
		{
			IPluginExecutable p = (IPluginExecutable)this.binding.FunctionModule;

			this.CommentOut = data.CommentOut;

			p.Import(data.PluginData);
		}

		/// <summary>
		/// The exported record holds this socket's type keyword, its comment-out flag and the
		/// plugin's own exported data.
		/// </summary>
		public override ProgramInstruction Export()
		{
			ProgramInstruction ret = new ProgramInstruction(this.ComponentType);
			IPluginExecutable p = (IPluginExecutable)this.binding.FunctionModule;

			ret.CommentOut = this.CommentOut;

			ret.PluginData = p.Export();

			return ret;
		}

		internal class TransportKeywords
		{
			private const string type = "PluginSocket";

			public static string Type
			{
				get
				{
					return type;
				}
			}
		}
	}
}
