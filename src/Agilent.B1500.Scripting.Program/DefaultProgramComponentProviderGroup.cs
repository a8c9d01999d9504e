// $Header:$
using System;
using System.Collections;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// <para>Holds references to all factory objects for ProgramComponents.</para>.
	/// </summary>
	public class DefaultProgramComponentProviderGroup :
		AutoMarshalByRefObject,
		IDefaultProgramComponentProviderGroup
	{
		private readonly string name;
		private readonly string keywordPrefix;
		private ArrayList providerList;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="providerList">The builtin ProgramComponentProvider object list.</param>
		/// <param name="name">The provider group name.</param>
		/// <param name="keywordPrefix">The preix for saving program component.</param>
		public DefaultProgramComponentProviderGroup(PluginSocketProvider [] providerList,
			string name, string keywordPrefix)
		{
			// Resolves to the object[] overload, so each element is checked and a null entry
			// raises ArgumentNullException.
			AssertNotNull(providerList);
			AssertNotNull(name);
			AssertNotNull(keywordPrefix);
			this.providerList = new ArrayList();
			for (int i = 0; i < providerList.Length; i++)
			{
				// Sets the prefix on the caller's provider objects themselves. A provider passed
				// to two groups keeps the prefix of whichever group was built last.
				providerList[i].KeywordPrefix = keywordPrefix;
			}
			// List order is kept, and both searches return the first provider that matches in this
			// order.
			this.providerList.AddRange(providerList);
			this.name = name;
			this.keywordPrefix = keywordPrefix;
		}

		/// <summary>
		/// Gets the group name.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Checks whether a IProgramComponentProvider paired with the passed IProgramComponent exists or not.
		/// </summary>
		/// <param name="component">The target program component.</param>
		/// <returns>If the pair to the passed IProgramComponent is found, then true.
		/// Otherwise false.</returns>
		public bool HasProgramComponentProvider(IProgramComponent component)
		{
			if (component == null)
			{
				return false;
			}
			// When several providers accept the same component, the earliest in the list wins.
			return SearchProgramComponentProvider(component) != null;
		}

		/// <summary>
		/// Checks whether a IProgramComponentProvider with the passed provider keyword exists or not.
		/// </summary>
		/// <param name="providerKeyword">The target keyword of the IProgramComponentProvider.</param>
		/// <returns>If the pair to the passed IProgramComponent is found, then true.
		/// Otherwise false.</returns>
		public bool HasProgramComponentProvider(string providerKeyword)
		{
			if (providerKeyword == null)
			{
				return false;
			}
			return SearchProgramComponentProvider(providerKeyword) != null;
		}

		/// <summary>
		/// Gets the IProgramComponentProvider that is corresponding to the program component with the given provider keyword.
		/// </summary>
		/// <param name="providerKeyword">The target keyword of the IProgramComponentProvider.</param>
		/// <returns>The IProgramComponentProvider corresponding to the passed IProgramComponent.</returns>
		public IProgramComponentProvider GetProgramComponentProvider(string providerKeyword)
		{
			AssertNotNull(providerKeyword);
			ProgramComponentProvider retVal = SearchProgramComponentProvider(providerKeyword);
			if (retVal != null)
			{
				return retVal;
			}
			else
			{
				// An unknown keyword throws here, unlike HasProgramComponentProvider, which only
				// returns false; check with that first when absence is expected.
				throw new ArgumentException();
			}
		}

		/// <summary>
		/// Gets the list of IProgramComponentProviders in this group.
		/// </summary>
		/// <returns>Array of ProgramCompProviders</returns>
		public IProgramComponentProvider [] GetProviderList()
		{
			// Returns a fresh array on each call, so changes to it leave the group unchanged.
			return (IProgramComponentProvider[])providerList.ToArray(typeof(IProgramComponentProvider));
		}

		/// <summary>
		/// Searches a IProgramComponentProvider paired with the passed IProgramComponent.
		/// </summary>
		/// <param name="component">The target program component.</param>
		/// <returns>If the pair to the passed IProgramComponent is found, then the instance.
		/// Otherwise null.</returns>
		private ProgramComponentProvider SearchProgramComponentProvider(IProgramComponent component)
		{
			for (int i = 0; i < providerList.Count; i++)
			{
				// Every element must be a ProgramComponentProvider. The constructor takes
				// PluginSocketProvider, and an element of any other subtype throws
				// InvalidCastException here.
				ProgramComponentProvider provider = (ProgramComponentProvider)providerList[i];
				if (provider.IsProgramComponentProvider(component))
				{
					return provider;
				}
			}
			return null;
		}

		/// <summary>
		/// Searches a IProgramComponentProvider with the passed keyword.
		/// </summary>
		/// <param name="keyword">The target keyword of the IProgramComponentProvider.</param>
		/// <returns>If the IProgramComponentProvider matching to the passed keyword is found, then the instance.
		/// Otherwise null.</returns>
		private ProgramComponentProvider SearchProgramComponentProvider(string keyword)
		{
			for (int i = 0; i < providerList.Count; i++)
			{
				ProgramComponentProvider provider = (ProgramComponentProvider)providerList[i];
				// Exact, case-sensitive string comparison.
				if (provider.Keyword == keyword)
				{
					return provider;
				}
			}
			return null;
		}

		/// <summary>
		/// Asserts that the passed objects is not null.
		/// </summary>
		private static void AssertNotNull(object obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException();
			}
		}

		/// <summary>
		/// Asserts that the passed objects are not null.
		/// </summary>
		private static void AssertNotNull(object[] obj)
		{
			for (int i = 0; i < obj.Length; i++)
			{
				AssertNotNull(obj[i]);
			}
		}
	}
}
