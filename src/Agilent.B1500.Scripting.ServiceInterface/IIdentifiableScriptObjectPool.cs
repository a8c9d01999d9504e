using System;

namespace Agilent.B1500.Scripting.ServiceInterface
{
	/// <summary>
	/// A scope of named script objects, chained to its parent scope.
	/// </summary>
	public interface IIdentifiableScriptObjectPool
	{
		IIdentifiableScriptObjectPool Parent { get; }

		/// <summary>
		/// The number of this scope's own objects.
		/// </summary>
		int Count { get; }

		IdentifiableScriptObject this[int index] { get; }

		/// <summary>
		/// The objects of the type, in a scope chained to the parent filtered the same way.
		/// </summary>
		IIdentifiableScriptObjectPool QueryObjectsByIDType(Type type);
	}
}
