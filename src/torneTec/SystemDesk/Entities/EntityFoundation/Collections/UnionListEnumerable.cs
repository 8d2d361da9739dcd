using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Collections
{
    /// <summary>
    /// Enumerates the items of several lists one list after the other. It reads the lists at the
    /// time of enumeration, so it follows their changes. It is no list itself.
    /// </summary>
    /// <typeparam name="T">The common type of the items.</typeparam>
    public class UnionListEnumerable<T> : IEnumerable<T>
    {
        /// <summary>
        /// Creates an enumerable over the lists, in the order given.
        /// </summary>
        /// <param name="lists">The lists whose items are enumerated.</param>
        public UnionListEnumerable(params IEnumerable<T>[] lists)
        {
            this.lists = lists.ToArray();
        }

        /// <summary>
        /// Returns an enumerator over the items of all lists.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            foreach (IEnumerable<T> list in lists)
            {
                foreach (T item in list)
                {
                    yield return item;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private readonly IEnumerable<T>[] lists;
    }
}
