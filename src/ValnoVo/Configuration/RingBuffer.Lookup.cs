namespace ValnoVo.Configuration
{
    using System.Collections.Generic;

    internal partial class RingBuffer<T>
    {
        /// <summary>
        /// The number of items held (at most the capacity).
        /// </summary>
        public int GetCount()
        {
            return _members.Count;
        }

        /// <summary>
        /// The age of item: 0 for the newest, GetCount() - 1 for the oldest, -1 when it is not held.
        /// </summary>
        public int IndexOf(T item)
        {
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            for (int age = 0; age < _members.Count; age++)
            {
                if (comparer.Equals(GetFromNewest(age), item))
                    return age;
            }
            return -1;
        }
    }
}
