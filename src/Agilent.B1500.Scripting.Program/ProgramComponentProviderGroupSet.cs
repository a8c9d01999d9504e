/*
 * Keeps a list of provider groups with unique names, in insertion order. Lookups search the groups
 * in that order and answer from the first group that has a matching provider. Null arguments are
 * rejected with ArgumentNullException.
 */
using System;
using System.Collections;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.InterOpModels;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// Summary description for ProgramComponentProviderGroupSet.
	/// </summary>
	public class ProgramComponentProviderGroupSet : AutoMarshalByRefObject
					,IProgramComponentProviderGroupSet
	{
		private ArrayList providerGroupSet;

		public ProgramComponentProviderGroupSet()
		{
			this.providerGroupSet = new ArrayList();
		}

		/// <summary>
		/// A group whose name matches one already in the list is silently ignored, so the first
		/// group added under a name is kept.
		/// </summary>
		public void Add(IProgramComponentProviderGroup newProviderGroup)
		{
			this.AssertNotNull(newProviderGroup);

			foreach(IProgramComponentProviderGroup entity in this.providerGroupSet)
			{
				if(entity.Name == newProviderGroup.Name)
				{
					return;
				}
			}
		
			this.providerGroupSet.Add(newProviderGroup);
		}

		public bool HasProgramComponentProvider(IProgramComponent component)
		{
			this.AssertNotNull(component);

			foreach(IProgramComponentProviderGroup entity in this.providerGroupSet)
			{
				if(entity.HasProgramComponentProvider(component))
				{
					return true;
				}
			}
			
			return false;
		}
		
		public bool HasProgramComponentProvider(string providerKeyword)
		{
			this.AssertNotNull(providerKeyword);
			
			foreach(IProgramComponentProviderGroup entity in this.providerGroupSet)
			{
				if(entity.HasProgramComponentProvider(providerKeyword))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the provider from the first group that reports the keyword. Throws
		/// ArgumentException when no group has it.
		/// </summary>
		public IProgramComponentProvider GetProgramComponentProvider(string providerKeyword)
		{
			this.AssertNotNull(providerKeyword);

			foreach(IProgramComponentProviderGroup entity in this.providerGroupSet)
			{
				if(entity.HasProgramComponentProvider(providerKeyword))
				{
					return entity.GetProgramComponentProvider(providerKeyword);
				}
			}

			throw new ArgumentException();
		}

		public IEnumerator GetEnumerator()
		{
			return this.providerGroupSet.GetEnumerator();
		}

		private void AssertNotNull(object obj)
		{
			if(obj == null)
			{
				throw new ArgumentNullException();
			}
		}
	}
}
