// Stand-in for the host's module library (Agilent.B1500.Library): saves a module as XML and loads it
// back, calling its OnSave and OnInitialized hooks, and binds a plug-in module to the statement that
// runs it. Not the host's code; written from its callers.
using System;
using System.IO;
using System.Xml.Serialization;
using Agilent.B1500.Library.ServiceInterface;

namespace Agilent.B1500.Library
{
	/// <summary>
	/// Saves and loads modules as XML.
	/// </summary>
	public static class ModuleLibrary
	{
		/// <summary>
		/// Saves the module: OnSave first, then its XML.
		/// </summary>
		public static void Save(FunctionModule module, TextWriter writer)
		{
			module.Saving();
			new XmlSerializer(module.GetType()).Serialize(writer, module);
		}

		/// <summary>
		/// Loads a module of the type from XML, then calls its OnInitialized.
		/// </summary>
		public static FunctionModule Load(Type moduleType, TextReader reader)
		{
			FunctionModule module = (FunctionModule)new XmlSerializer(moduleType).Deserialize(reader);
			module.Initialized();
			return module;
		}
	}

	/// <summary>
	/// Binds a statement to the module it runs; saved and loaded with the module and its settings.
	/// </summary>
	public class ModuleBinding
	{
		private IFunctionModule functionModule;
		private string moduleType;

		public ModuleBinding()
		{
		}

		public ModuleBinding(IFunctionModule module)
		{
			this.functionModule = module;
		}

		[XmlIgnore]
		public IFunctionModule FunctionModule
		{
			get { return functionModule; }
		}

		/// <summary>
		/// The type of the bound module, for XML serialization.
		/// </summary>
		public string ModuleType
		{
			get { return functionModule.GetType().AssemblyQualifiedName; }
			set { moduleType = value; }
		}

		/// <summary>
		/// The bound module as XML, for XML serialization; set after ModuleType.
		/// </summary>
		public string Module
		{
			get
			{
				StringWriter writer = new StringWriter();
				ModuleLibrary.Save((FunctionModule)functionModule, writer);
				return writer.ToString();
			}
			set
			{
				functionModule = ModuleLibrary.Load(Type.GetType(moduleType, true), new StringReader(value));
			}
		}
	}
}
