// Replacement for the URandom shuffle bag: items put in with a count are drawn at random without
// replacement; when the bag is empty it is filled again with everything that was put in.
using System.Collections.Generic;

namespace URandom
{
	public class ShuffleBagCollection<T>
	{
		readonly List<T> all = new List<T> ();
		readonly List<T> left = new List<T> ();

		public void Add (T item) { Add (item, 1); }
		public void Add (T item, int count)
		{
			for (int i = 0; i < count; i++) {
				all.Add (item);
				left.Add (item);
			}
		}

		public T Next ()
		{
			if (left.Count == 0)
				left.AddRange (all);
			int i = UnityEngine.Random.Range (0, left.Count);
			T item = left [i];
			left.RemoveAt (i);
			return item;
		}
	}
}
