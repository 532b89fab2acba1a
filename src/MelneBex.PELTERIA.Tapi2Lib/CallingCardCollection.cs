/*
 * Typed wrapper over an ArrayList of CallingCard objects. Only the library can construct it, while
 * callers can enumerate, add, remove and copy cards out.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace MelneBex.PELTERIA.Tapi2Lib
{
    public sealed class CallingCardCollection : IEnumerable
    {

        private ArrayList callingCards;

        // Constructors
        internal CallingCardCollection()
        {
            callingCards = new ArrayList();
        }

        /// <summary>
        /// The count only presets the list capacity; the collection still starts empty.
        /// </summary>
        internal CallingCardCollection(int numberCallingCards)
        {
            callingCards = new ArrayList(numberCallingCards);
        }

        // Interfaces.
        public IEnumerator GetEnumerator()
        {
            return (IEnumerator)callingCards.GetEnumerator();
        }

        // Methods
        public void Add(CallingCard callingCard)
        {
            callingCards.Add(callingCard);
        }

        public int Count
        {
            get { return callingCards.Count; }
        }

        public void Clear()
        {
            callingCards.Clear();
        }

        public void Remove(CallingCard callingCard)
        {
            // Remove and Contains compare with Equals; Remove drops only the first match and does
            // nothing for a missing card.
            callingCards.Remove(callingCard);
        }

        public bool Contains(CallingCard callingCard)
        {
            return callingCards.Contains(callingCard);
        }

        public CallingCard[] ToArray()
        {
            // Returns a new typed array, so changes to it do not alter the collection.
            return (CallingCard[])callingCards.ToArray(typeof(CallingCard));
        }
    }
}
