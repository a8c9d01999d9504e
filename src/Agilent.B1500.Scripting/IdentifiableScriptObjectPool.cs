using System;
using System.Collections.Generic;
using Agilent.B1500.Scripting.ServiceInterface;

namespace Agilent.B1500.Scripting
{
	/// <summary>
	/// A scope of named script objects, chained to its parent scope.
	/// Not enumerable, so that it is not XML-serialized with the components that hand it out.
	/// </summary>
	public class IdentifiableScriptObjectPool : MarshalByRefObject, IIdentifiableScriptObjectPool
	{
		private readonly List<IdentifiableScriptObject> objects = new List<IdentifiableScriptObject>();
		private IdentifiableScriptObjectPool parent;

		public IdentifiableScriptObjectPool() : this(null)
		{
		}

		public IdentifiableScriptObjectPool(IdentifiableScriptObjectPool parent)
		{
			this.parent = parent;
		}

		/// <summary>
		/// A scope that holds the built-in objects: @ERROR.
		/// </summary>
		public static IIdentifiableScriptObjectPool CreateBuiltinScriptObjectPool()
		{
			IdentifiableScriptObjectPool pool = new IdentifiableScriptObjectPool();
			pool.Add(new Variable("@ERROR", new NumericType(0.0)));
			return pool;
		}

		public IdentifiableScriptObjectPool Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		IIdentifiableScriptObjectPool IIdentifiableScriptObjectPool.Parent
		{
			get { return parent; }
		}

		public int Count
		{
			get { return objects.Count; }
		}

		public IdentifiableScriptObject this[int index]
		{
			get { return objects[index]; }
		}

		public void Add(IdentifiableScriptObject obj)
		{
			objects.Add(obj);
		}

		/// <summary>
		/// Looks for the label in this scope, then in its parents.
		/// </summary>
		/// <returns>The object, or null when no scope holds the label.</returns>
		public IdentifiableScriptObject QueryObject(string label)
		{
			for (IdentifiableScriptObjectPool scope = this; scope != null; scope = scope.parent)
			{
				foreach (IdentifiableScriptObject obj in scope.objects)
				{
					if (obj.Label == label)
					{
						return obj;
					}
				}
			}
			return null;
		}

		public IdentifiableScriptObjectPool QueryObjectsByIDType(Type type)
		{
			IdentifiableScriptObjectPool filtered = new IdentifiableScriptObjectPool(parent == null ? null : parent.QueryObjectsByIDType(type));
			foreach (IdentifiableScriptObject obj in objects)
			{
				if (type.IsInstanceOfType(obj))
				{
					filtered.Add(obj);
				}
			}
			return filtered;
		}

		IIdentifiableScriptObjectPool IIdentifiableScriptObjectPool.QueryObjectsByIDType(Type type)
		{
			return QueryObjectsByIDType(type);
		}
	}
}
