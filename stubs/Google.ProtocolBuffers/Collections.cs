// Stand-in for protobuf-csharp-port's Google.ProtocolBuffers (2.4 API), which no served package gives:
// PopsicleList, the list of a repeated field that turns read-only when its message is built, and Lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Google.ProtocolBuffers.Collections
{
    /// <summary>
    /// A list that can be made read-only once
    /// </summary>
    public interface IPopsicleList<T> : IList<T>
    {
    }

    /// <summary>
    /// List of a repeated field: writable while its message is being built
    /// </summary>
    public sealed class PopsicleList<T> : IPopsicleList<T>
    {
        private readonly List<T> items = new List<T>();
        private bool readOnly;

        public void MakeReadOnly()
        {
            readOnly = true;
        }

        public T this[int index]
        {
            get { return items[index]; }
            set { ValidateModification(); items[index] = value; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            get { return readOnly; }
        }

        public void Add(T item)
        {
            ValidateModification();
            items.Add(item);
        }

        public void Insert(int index, T item)
        {
            ValidateModification();
            items.Insert(index, item);
        }

        public bool Remove(T item)
        {
            ValidateModification();
            return items.Remove(item);
        }

        public void RemoveAt(int index)
        {
            ValidateModification();
            items.RemoveAt(index);
        }

        public void Clear()
        {
            ValidateModification();
            items.Clear();
        }

        public int IndexOf(T item)
        {
            return items.IndexOf(item);
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void ValidateModification()
        {
            if (readOnly)
            {
                throw new NotSupportedException("List is read-only");
            }
        }
    }

    /// <summary>
    /// List helpers
    /// </summary>
    public static class Lists
    {
        public static IList<T> AsReadOnly<T>(IList<T> list)
        {
            return new ReadOnlyCollection<T>(list);
        }
    }
}
