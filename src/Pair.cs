using System.Collections.Generic;

namespace GOLib.ExtendType
{
    /// <summary>
    /// Two values; a dictionary entry converts to one.
    /// </summary>
    public class Pair<T1, T2>
    {
        public T1 d1;
        public T2 d2;

        public Pair()
        {
        }

        public Pair(T1 d1, T2 d2)
        {
            this.d1 = d1;
            this.d2 = d2;
        }

        public static implicit operator Pair<T1, T2>(KeyValuePair<T1, T2> entry)
        {
            return new Pair<T1, T2>(entry.Key, entry.Value);
        }
    }
}
