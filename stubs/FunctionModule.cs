// Stand-in for the host's module library (Agilent.B1500.Library): the base of the modules the
// host loads, with the save / load hooks it calls. Not the host's code; written from its callers.
using System;
using Agilent.B1500.Library.ServiceInterface;

namespace Agilent.B1500.Library.ServiceInterface
{
	/// <summary>
	/// A module that the host loads.
	/// </summary>
	public interface IFunctionModule
	{
	}

	/// <summary>
	/// Marks a module's properties.
	/// </summary>
	[Flags]
	public enum ModuleProperties
	{
		None = 0,
		/// <summary>The module holds settings of the user, to be saved.</summary>
		UserSetting = 1
	}
}

namespace Agilent.B1500.Library
{
	/// <summary>
	/// Base of the modules the host loads, saves and disposes.
	/// </summary>
	public abstract class FunctionModule : MarshalByRefObject, IFunctionModule, IDisposable
	{
		private ModuleProperties properties;
		private bool disposed;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			disposed = true;
		}

		/// <summary>
		/// True once the module has been disposed.
		/// </summary>
		public bool IsDisposed()
		{
			return disposed;
		}

		/// <summary>
		/// Called by the module library after the module is loaded.
		/// </summary>
		protected virtual void OnInitialized()
		{
		}

		/// <summary>
		/// Called by the module library before the module is saved.
		/// </summary>
		protected virtual void OnSave()
		{
		}

		protected void SetProperty(ModuleProperties property)
		{
			properties |= property;
		}

		/// <summary>
		/// True when SetProperty has set the property.
		/// </summary>
		public bool HasProperty(ModuleProperties property)
		{
			return (properties & property) == property;
		}

		internal void Initialized()
		{
			OnInitialized();
		}

		internal void Saving()
		{
			OnSave();
		}
	}

	/// <summary>
	/// The code part of a module, named by its FunctionModuleAttribute.
	/// </summary>
	public class CodeModule
	{
	}

	/// <summary>
	/// The data part of a module, named by its FunctionModuleAttribute.
	/// </summary>
	public class DataModule
	{
	}

	/// <summary>
	/// The profile part of a module, named by its FunctionModuleAttribute.
	/// </summary>
	public class PrivateProfile
	{
	}

	/// <summary>
	/// Names the code, data and profile types of a module.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class FunctionModuleAttribute : Attribute
	{
		private bool modificationControl;

		public FunctionModuleAttribute(Type codeModuleType, Type dataModuleType, Type privateProfileType)
		{
			this.modificationControl = true;
		}

		public bool ModificationControl
		{
			get { return modificationControl; }
			set { modificationControl = value; }
		}
	}
}
