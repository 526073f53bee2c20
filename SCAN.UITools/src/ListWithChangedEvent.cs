using System;
using System.Collections.Generic;

namespace SCAN.UITools {
	/// <summary>
	/// A list type that will raise a changed event when it changes
	/// </summary>
	public class ListWithChangedEvent<T> : IList<T> {
		/// <summary>
		/// Event fired when the list changes.
		/// </summary>
		public event EventHandler Changed;

		List<T> list;

		public int Capacity {
			get { return list.Capacity; }
			set { list.Capacity = value; }
		}

		public int Count {
			get { return list.Count; }
		}

		object syncObject;
		/// <summary>
		/// Callers can lock this object to keep several calls together, such as a check followed by
		/// an update, or an enumeration.
		/// </summary>
		public object SyncObject {
			get { return syncObject; }
		}

		#region Initializers
		/// <summary>
		/// Create a new empty ListWithChangedEvent
		/// </summary>
		public ListWithChangedEvent() {
			list = new List<T>();
			Init();
		}

		/// <summary>
		/// Create a ListWithChangedEvent, copiying values of a collection
		/// </summary>
		/// <param name="collection">Collection to copy</param>
		public ListWithChangedEvent(IEnumerable<T> collection) {
			// Items are copied now, so later changes to the source do not show here.
			list = new List<T>(collection);
			Init();
		}

		/// <summary>
		/// Create a new empty ListWithChangedEvent, with a specified initial capacity
		/// </summary>
		/// <param name="capacity">Initial capacity</param>
		public ListWithChangedEvent(int capacity) {
			list = new List<T>(capacity);
			Init();
		}

		/// <summary>
		/// Initializes defaults
		/// </summary>
		private void Init() {
			syncObject = new object();
		}
		#endregion

		#region Operations
		/// <summary>
		/// Called when this object changes
		/// </summary>
		protected void OnChanged(EventArgs e) {
			// Handlers run while SyncObject is held, so other threads block until they return. A
			// handler on the same thread may change this list again, because the lock is
			// re-entrant, and that raises a nested Changed.
			if(Changed != null)
				Changed(this, e);
		}

		/// <summary>
		/// Adds a range of items to the collection
		/// </summary>
		/// <param name="collection">Items to insert into the collection</param>
		public void AddRange(IEnumerable<T> collection) {
			lock(SyncObject) {
				list.AddRange(collection);
				// One Changed for the whole range, raised even when the collection is empty.
				OnChanged(null);
			}
		}
		#endregion

		#region IList<T> Members
		/// <summary>
		/// Gets or sets the element at the specified index.
		/// </summary>
		public T this[int index] {
			get {
				lock(SyncObject) {
					return list[index];
				}
			}
			set {
				lock(SyncObject) {
					list[index] = value;
					// Changed receives null for its event arguments, so handlers must not read e.
					// The event is raised even when the new value equals the old one.
					OnChanged(null);
				}
			}
		}

		/// <summary>
		/// Determines the index of a specific item in the collection.
		/// </summary>
		/// <param name="item">The item to locate in the collection</param>
		/// <returns>Index of item</returns>
		public int IndexOf(T item) {
			int idx = -1;
			lock(SyncObject) {
				idx = list.IndexOf(item);
			}

			return idx;
		}

		/// <summary>
		/// Inserts an item to the collection at the specified index
		/// </summary>
		/// <param name="index">The index at which to insert item</param>
		/// <param name="item">The object to add</param>
		public void Insert(int index, T item) {
			lock(SyncObject) {
				list.Insert(index, item);
				OnChanged(null);
			}
		}

		/// <summary>
		/// Removes the collection item at specified index
		/// </summary>
		/// <param name="index">The index of the item to remove</param>
		public void RemoveAt(int index) {
			lock(SyncObject) {
				list.RemoveAt(index);
				OnChanged(null);
			}
		}

		#endregion

		#region ICollection<T> Members
		/// <summary>
		/// Adds an item to the end of the collection
		/// </summary>
		/// <param name="item">The item to add</param>
		public void Add(T item) {
			lock(SyncObject) {
				list.Add(item);
				OnChanged(null);
			}
		}

		/// <summary>
		/// Removes all items from the collection
		/// </summary>
		public void Clear() {
			lock(SyncObject) {
				// Changed is raised even when the list was already empty.
				list.Clear();
				OnChanged(null);
			}
		}

		/// <summary>
		/// Checks if a collection contains a specified item
		/// </summary>
		/// <param name="item">The item to search for in the collection</param>
		/// <returns>Flag determining whether collection contains specified item</returns>
		public bool Contains(T item) {
			lock(SyncObject) {
				return list.Contains(item);
			}
		}

		/// <summary>
		/// Copies the entire contents of the collection to an array starting at specified index of the target array
		/// </summary>
		/// <param name="array">Destination for collection items</param>
		/// <param name="arrayIndex">Index to start copying to</param>
		public void CopyTo(T[] array, int arrayIndex) {
			lock(SyncObject) {
				list.CopyTo(array, arrayIndex);
			}
		}

		/// <summary>
		/// Flag determining whether the collection can be changed or not
		/// </summary>
		public bool IsReadOnly {
			get { return false; }
		}

		/// <summary>
		/// Removed an item from the collection
		/// </summary>
		/// <param name="item">The item to remove</param>
		/// <returns>Flag determining whether item was removed or not</returns>
		public bool Remove(T item) {
			bool result = false;

			lock(SyncObject) {
				result = list.Remove(item);
				// Changed is raised only if a matching item was found and removed.
				if(result)
					OnChanged(null);
			}

			return result;
		}
		#endregion

		#region IEnumerable<T> Members
		/// <summary>
		/// Used to get an IEnumerator instance for the collection
		/// </summary>
		/// <returns>IEnumerator instance for the collection</returns>
		public IEnumerator<T> GetEnumerator() {
			// Returns the inner list's enumerator without taking the lock. Any change to the list
			// before enumeration ends makes MoveNext throw InvalidOperationException.
			return list.GetEnumerator();
		}
		#endregion

		#region IEnumerable Members
		/// <summary>
		/// Used to get an IEnumerator instance for the collection
		/// </summary>
		/// <returns>IEnumerator instance for the collection</returns>
		System.Collections.IEnumerator
		System.Collections.IEnumerable.GetEnumerator() {
			return ((System.Collections.IEnumerable)list).GetEnumerator();
		}

		#endregion

	}
}
