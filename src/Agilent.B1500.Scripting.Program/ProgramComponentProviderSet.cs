/*
 * Holds an ordered list of component providers, along with a category, a keyword prefix and a sort
 * order. Adding a provider re-prefixes its keyword with the set's prefix, and the provider is
 * dropped if that keyword is already present. Lookups scan the list in order and return the first
 * match, or null if there is none. Sets sort among themselves by Order, but equality and hashing
 * use Category alone.
 */
using System;
using System.Collections;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// Summary description for ProgramComponentProviderSet.
	/// </summary>
	public class ProgramComponentProviderSet : MarshalByRefObject
					,IProgramComponentProviderSet, IComparable
	{
		private ArrayList providerSet;

		private string category;
		private string keywordPrefix;
		private int order;

		public ProgramComponentProviderSet()
			: this(string.Empty, string.Empty, 0)
		{
		}

		public ProgramComponentProviderSet(string initCategory,
													string initKeywordPrefix,
													int initOrder)
		{
			this.providerSet = new ArrayList();
			this.category = initCategory;
			this.keywordPrefix = initKeywordPrefix;
			this.order = initOrder;
		}

		/// <summary>
		/// The list is cloned shallowly: the copy gets its own ArrayList, but the provider objects
		/// in it are shared with the original.
		/// </summary>
		private ProgramComponentProviderSet(ProgramComponentProviderSet org)
		{
			this.providerSet = (ArrayList)org.providerSet.Clone();
			this.category = org.category;
			this.keywordPrefix = org.keywordPrefix;
			this.order = org.order;
		}

		public object Clone()
		{
			return new ProgramComponentProviderSet(this);
		}

		/// <summary>
		/// Works on a clone, so this set's own list is unchanged. Providers taken from the argument
		/// go through Add, which resets their KeywordPrefix. The Contains check uses the providers'
		/// Equals.
		/// </summary>
		public ProgramComponentProviderSet Combine(ProgramComponentProviderSet providerSetToCombine)
		{
			ProgramComponentProviderSet combinedSet = (ProgramComponentProviderSet)this.Clone();

			foreach(ProgramComponentProvider p in providerSetToCombine)
			{
				if(!combinedSet.providerSet.Contains(p))
				{
					combinedSet.Add(p);
				}
			}
			
			return combinedSet;
		}

		string IProgramComponentProviderSet.Category
		{
			get
			{
				return this.category;
			}
		}

		public string Category
		{
			get
			{
				return this.category;
			}

			set
			{
				this.category = value;
			}
		}

		public int Order
		{
			get
			{
				return order;
			}

			set
			{
				order = value;
			}
		}

		public int Count
		{
			get
			{
				return this.providerSet.Count;
			}
		}

		IProgramComponentProvider IProgramComponentProviderSet.this[int index]
		{
			get
			{
				return (IProgramComponentProvider)this.providerSet[index];
			}
		}

		public ProgramComponentProvider this[int index]
		{
			get
			{
				return (ProgramComponentProvider)this.providerSet[index];
			}
		}

		/// <summary>
		/// The keyword is rebuilt from the set's prefix and the body of the provider's current
		/// keyword. If a provider with that keyword is already present, the new one is skipped
		/// without error. Otherwise the provider's own KeywordPrefix is changed before it is
		/// stored.
		/// </summary>
		public void Add(ProgramComponentProvider newProvider)
		{
			string newProviderKeywordPrefix;
			string newProviderKeyword;

			newProviderKeywordPrefix = keywordPrefix;
			newProviderKeyword = ProgramComponentProvider.CombineProviderKeyword(
				newProviderKeywordPrefix,
				ProgramComponentProvider.GetKeywordBody(newProvider.Keyword));
			if(null != this.QueryProgramComponentProvider(newProviderKeyword))
			{
				return;
			}

			newProvider.KeywordPrefix = newProviderKeywordPrefix;
			this.providerSet.Add(newProvider);
		}

		public void Remove(ProgramComponentProvider provider)
		{
			this.providerSet.Remove(provider);
		}

		public void Clear()
		{
			this.providerSet.Clear();
		}

		/// <summary>
		/// Uses the providers' default comparison.
		/// </summary>
		public void Sort()
		{
			this.providerSet.Sort();
		}

		public IEnumerator GetEnumerator()
		{
			return this.providerSet.GetEnumerator();
		}

		/// <summary>
		/// Returns the first provider in list order that claims the component, or null if none
		/// does.
		/// </summary>
		public ProgramComponentProvider QueryProgramComponentProvider(IProgramComponent component)
		{
			int i;
			ProgramComponentProvider provider;

			for(i = 0; i < this.providerSet.Count; i++)
			{
				provider = (ProgramComponentProvider)this.providerSet[i];
				if(provider.IsProgramComponentProvider(component))
				{
					return provider;
				}
			}

			return null;
		}

		public ProgramComponentProvider QueryProgramComponentProvider(string keyword)
		{
			int i;
			ProgramComponentProvider provider;

			for(i = 0; i < this.providerSet.Count; i++)
			{
				provider = (ProgramComponentProvider)this.providerSet[i];
				if(provider.Keyword == keyword)
				{
					return provider;
				}
			}

			return null;
		}

		/// <summary>
		/// Throws for anything that is not a ProgramComponentProviderSet, null included. Sorting is
		/// ascending by Order, so a set with order 1 comes before one with order 3. Equal orders
		/// compare as 0 even when the categories differ.
		/// </summary>
		public int CompareTo(object obj)
		{
			if(!(obj is ProgramComponentProviderSet))
			{
				throw new ArgumentException("not same object.");
			}

			ProgramComponentProviderSet compTarget = (ProgramComponentProviderSet)obj;

			return this.Order.CompareTo(compTarget.Order);
		}

		// equals method
		public override bool Equals(object obj)
		{
			if(!(obj is ProgramComponentProviderSet))
			{
				return false;
			}
			ProgramComponentProviderSet compTarget =(ProgramComponentProviderSet)obj;

			return this.Category == compTarget.Category;
		}

		// hashCode method
		public override int GetHashCode()
		{
			return this.Category.GetHashCode();
		}
	}
}
