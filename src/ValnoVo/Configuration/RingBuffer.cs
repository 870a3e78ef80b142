using System;
using System.Collections.Generic;
using System.Collections;

namespace ValnoVo.Configuration
{
    /// <summary>
    /// This first in first out (FIFO) collection has a fixed capacity. Data which is added below the capacity are regular additions to a list. When the capacity index is reached adding new items to the end will drop the first items in the list.
    /// </summary>
    internal partial class RingBuffer<T> : ICollection<T>
    {
        #region Private Fields

        /// <summary>
        /// The members internally may grow up to _listSize and may never exceed it. This list is used to define the ordering of added items.
        /// </summary>
        private List<T> _members;
        /// <summary>
        /// This is the logical end of at what position the list of items is stored. It is always the latest element.
        /// </summary>
        private int _topIndex;
        /// <summary>
        /// Not actually necessary, because FIFos have a fixed list size: it is simply to save calculations.
        /// </summary>
        private int _listSize;
        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Initialise the collection with a fixed capacity
        /// </summary>
        public RingBuffer(int size)
        {
            // Starts empty and grows up to size; after that Add overwrites slots in place.
            _members = new List<T>(size);
            _listSize = size;
            _topIndex = -1;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// A FIFO has a fixed capacity.
        /// </summary>
        internal int GetCapacity()
        {
            return _listSize;
        }

        /// <summary>
        /// The FIFO is full when it reached its fixed size
        /// </summary>
        private bool IsFull
        {
            get { return _members.Count == _listSize; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Add new items to the end of the fifo. This increments the top index and puts the item behind the last item. When the list size is reached, the oldest element is overwritten.
        /// </summary>
        public void Add(T item)
        {
            // first time: grow up to the full capacity, i.e. up to List.Capacity
            if (!IsFull)
            {
                _members.Add(item);
                _topIndex = _members.Count - 1;
            }
            else
            { // keep _listSize and exchange item at bottom
                // Once full, the slot after the newest holds the oldest item, e.g. size 3 and top
                // 2 gives slot 0.
                _topIndex = (_topIndex + 1) % _listSize;
                _members[_topIndex] = item;
            }
        }

        /// <summary>
        /// Empty it
        /// </summary>
        public void Clear()
        {
            _members.Clear();
            _topIndex = -1;
        }

        /// <summary>
        /// Check for an item
        /// </summary>
        public bool Contains(T item)
        {
            return _members.Contains(item);
        }

        /// <summary>
        /// index an item in regards to it's age: 0 is youngest, _listSize-1 is the oldest item
        /// </summary>
        public T GetFromNewest(int age)
        {
            if (age >= _members.Count)
                throw new System.ArgumentOutOfRangeException();
            // The item lies before the wrap point, e.g. size 5, top 1, age 3 reads slot 5 - (3 -
            // 1) = 3.
            if (age > _topIndex)
                return _members[_listSize - (age - _topIndex)];
            return _members[_topIndex - age];
        }

        void ICollection<T>.CopyTo(T[] array, int arrayIndex)
        {
            // trivial case
            if (_topIndex == -1)
            {
                return;
            }

            // transfer from youngest (_topIndex) to oldest
            int index;
            // Copies newest to oldest: first down from top to slot 0, then, when full, from the
            // last slot down to just after top.
            for (index = _topIndex; index >= 0; --index)
            {
                array[arrayIndex++] = _members[index];
            }
            if (IsFull)
            {
                for (index = _listSize - 1; index > _topIndex; --index)
                    array[arrayIndex++] = _members[index];
            }
        }

        /// <summary>
        /// Returns the number of items in the list
        /// </summary>
        int ICollection<T>.Count
        {
            get { return _members.Count; }
        }

        bool ICollection<T>.IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(T item)
        {
            // restore the age order, oldest first, before the list shrinks
            if (IsFull && _topIndex != _listSize - 1)
            {
                // Oldest part first: the slots after top, then slots 0 through top.
                List<T> ordered = _members.GetRange(_topIndex + 1, _listSize - _topIndex - 1);
                ordered.AddRange(_members.GetRange(0, _topIndex + 1));
                _members = ordered;
                _topIndex = _listSize - 1;
            }

            if (_members.Remove(item))
            {
                // calculate new top index
                _topIndex = _members.Count -1;
                return true;
            }
            return false;
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return new RingBufferEnumerator(this);
        }

        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new RingBufferEnumerator(this);
        }

        #endregion

        #region Enumerator
        private class RingBufferEnumerator : IEnumerator<T>
        {
            // the collection to enumerate
            RingBuffer<T> _buffer;
            // index of previous returned item
            int _index;
            // has the youngest item already been returned
            bool _returned;

            public RingBufferEnumerator(RingBuffer<T> buffer)
            {
                _buffer = buffer;
                // Starts one past the newest so the first MoveNext lands on the newest.
                _index = _buffer._topIndex + 1; // begin one item behind (-1 for _topIndex is the youngest)
            }

            T IEnumerator<T>.Current
            {
                get 
                {
                    return _buffer._members[_index]; 
                }
            }

            void IDisposable.Dispose()   
            {
                // no resources
            }

            object System.Collections.IEnumerator.Current
            {
                get 
                {
                    return _buffer._members[_index]; 
                }
            }

            /// <summary>
            /// Walks from the newest down to slot 0, then, only when full, wraps to the last slot
            /// and continues down to just after top.
            /// </summary>
            bool System.Collections.IEnumerator.MoveNext()
            {
                --_index;

                // wrap around to the oldest items
                if (_index == -1)
                {
                    // A list that is not full has no items after slot 0, so enumeration ends here;
                    // an empty list also ends here because the start index is 0.
                    if (!_buffer.IsFull)
                        return false;
                    _index = _buffer._listSize - 1;
                }

                // on normal break
                if (_index != _buffer._topIndex)
                    return true;

                // the youngest item is returned once only
                if (_returned)
                    return false;
                // When full, the walk comes back round to top; this flag stops at the second
                // arrival instead of returning the newest item again.
                _returned = true;
                return true;
            }

            void System.Collections.IEnumerator.Reset()
            {
                _index = _buffer._topIndex + 1;
                _returned = false;
            }
        }

        #endregion
    }
}
