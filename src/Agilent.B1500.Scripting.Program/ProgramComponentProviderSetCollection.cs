/*
 * Keeps an ordered list of program component provider sets and finds a provider for a component or
 * a keyword by asking each set in turn. List order decides which set wins, so the order of Add
 * calls and Sort sets lookup priority. Clone builds a new list holding each set's own Clone
 * result.
 */
using System;
using System.Collections;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
	public class ProgramComponentProviderSetCollection : MarshalByRefObject, IProgramComponentProviderSetCollection, ICloneable, IEnumerable
    {
        /// <summary>
        /// Add only accepts ProgramComponentProviderSet, which keeps the casts in the indexers, the
        /// copy constructor and the queries valid.
        /// </summary>
        private ArrayList providerSetCollection;


        #region Construction/Destruction

        public ProgramComponentProviderSetCollection()
        {
            providerSetCollection = new ArrayList();
        }

        private ProgramComponentProviderSetCollection(ProgramComponentProviderSetCollection org)
        {
            providerSetCollection = new ArrayList();

            // Walks the source through its enumerator and clones each set, so the new list has the
            // same count and order as the source.
            foreach (ProgramComponentProviderSet providerSet in org)
            {
                providerSetCollection.Add(providerSet.Clone());
            }
        }

        #endregion

        #region IClonbable Member
        public object Clone()
        {
            return new ProgramComponentProviderSetCollection(this);
        }

        #endregion

        #region Properties

        public int Count
        {
            get
            {
                return providerSetCollection.Count;
            }
        }
        #endregion

        #region Array Accessors
        /// <summary>
        /// Returns the same element as the public indexer; an index outside 0 to Count-1 throws
        /// ArgumentOutOfRangeException from ArrayList.
        /// </summary>
        IProgramComponentProviderSet IProgramComponentProviderSetCollection.this[int index]
        {
            get
            {
                return (IProgramComponentProviderSet)this.providerSetCollection[index];
            }
        }

        public ProgramComponentProviderSet this[int index]
        {
            get
            {
                return (ProgramComponentProviderSet)this.providerSetCollection[index];
            }
        }

        public void Add(ProgramComponentProviderSet providerSet)
        {
            providerSetCollection.Add(providerSet);
        }

        public void Remove(ProgramComponentProviderSet providerSet)
        {
            // Removes only the first set equal to the argument; nothing happens if it is absent.
            providerSetCollection.Remove(providerSet);
        }

        public void Clear()
        {
            providerSetCollection.Clear();
        }

        public void Sort()
        {
            // Orders the sets by their IComparable implementation, which changes which set answers
            // a query first; it throws InvalidOperationException if the sets cannot be compared.
            providerSetCollection.Sort();
        }


        #endregion

        #region IEnumerable Member

        public IEnumerator GetEnumerator()
        {
            return providerSetCollection.GetEnumerator();
        }

        #endregion

        #region Query a provider

        /// <summary>
        /// Returns the first non-null answer in list order, or null when no set matches or the list
        /// is empty.
        /// </summary>
        public ProgramComponentProvider QueryProgramComponentProvider(IProgramComponent component)
        {
            for ( int i = 0; i < providerSetCollection.Count; i++ )
            {
                ProgramComponentProviderSet set = (ProgramComponentProviderSet)providerSetCollection[i];
                ProgramComponentProvider provider = set.QueryProgramComponentProvider(component);
                if ( provider != null )
                {
                    return provider;
                }
            }
            return null;
        }

        public ProgramComponentProvider QueryProgramComponentProvider(string keyword)
        {
            for ( int i = 0; i < providerSetCollection.Count; i++ )
            {
                ProgramComponentProviderSet set = (ProgramComponentProviderSet)providerSetCollection[i];
                ProgramComponentProvider provider = set.QueryProgramComponentProvider(keyword);
                if ( provider != null )
                {
                    return provider;
                }
            }
            return null;
        }

        #endregion
    }
}
