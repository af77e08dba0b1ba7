using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// A data table from a bundle: its rows, and the rows by key.
    /// </summary>
    public abstract class DataTable<T> : ScriptableObject
    {
        public List<T> list = new List<T>();

        private Dictionary<int, T> mDict;
        public Dictionary<int, T> dict
        {
            get
            {
                if (mDict == null)
                {
                    mDict = new Dictionary<int, T>();
                    foreach (T row in list)
                    {
                        mDict[KeyOf(row)] = row;
                    }
                }
                return mDict;
            }
        }

        protected abstract int KeyOf(T row);

        /// <summary>
        /// The row of that key, or null.
        /// </summary>
        public T Get(int key)
        {
            T row;
            return dict.TryGetValue(key, out row) ? row : default(T);
        }
    }
}
