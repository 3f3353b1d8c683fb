// Stand-in for NData's Collection and Collection<T>: a bound list of item contexts with one selected item,
// telling listeners about inserts, removals, clears and selection changes.
using System.Collections.Generic;

namespace EZData
{
	public abstract class Collection
	{
		public event ItemInsertDelegate OnItemInsert;
		public event ItemRemoveDelegate OnItemRemove;
		public event ItemsClearDelegate OnItemsClear;
		public event SelectionChangeDelegate OnSelectionChange;

		protected int mSelected = -1;

		public abstract int Count { get; }

		internal abstract Context ItemAt(int index);

		public int SelectedIndex
		{
			get { return mSelected; }
			set { SelectItem(value); }
		}

		// An index out of range clears the selection.
		public void SelectItem(int index)
		{
			if (index < 0 || index >= Count) index = -1;
			if (index == mSelected) return;
			mSelected = index;
			if (OnSelectionChange != null) OnSelectionChange();
		}

		protected void Inserted(int position, Context item) { if (OnItemInsert != null) OnItemInsert(position, item); }
		protected void Removed(int position) { if (OnItemRemove != null) OnItemRemove(position); }
		protected void Cleared() { if (OnItemsClear != null) OnItemsClear(); }
	}

	public class Collection<T> : Collection where T : Context
	{
		readonly bool mAutoSelect;

		public List<T> Items { get; private set; }

		public Collection(bool autoSelect)
		{
			mAutoSelect = autoSelect;
			Items = new List<T>();
		}

		public override int Count { get { return Items.Count; } }

		internal override Context ItemAt(int index) { return GetItem(index); }

		public T GetItem(int index) { return index >= 0 && index < Items.Count ? Items[index] : null; }

		public Context GetItemPlaceholder(int index) { return GetItem(index); }

		public T SelectedItem
		{
			get { return GetItem(mSelected); }
			set { SelectItem(Items.IndexOf(value)); }
		}

		public void Add(T item) { Insert(Items.Count, item); }

		public void Insert(int position, T item)
		{
			Items.Insert(position, item);
			if (mSelected >= position) mSelected++;
			Inserted(position, item);
			if (mAutoSelect && mSelected < 0) SelectItem(0);
		}

		public void Remove(T item) { Remove(Items.IndexOf(item)); }

		// Removing the selected item selects its neighbour when autoSelect, else nothing.
		public void Remove(int index)
		{
			if (index < 0 || index >= Items.Count) return;
			Items.RemoveAt(index);
			Removed(index);
			if (index < mSelected) mSelected--;
			else if (index == mSelected)
			{
				mSelected = -2;
				SelectItem(mAutoSelect ? System.Math.Min(index, Items.Count - 1) : -1);
			}
		}

		public void Clear()
		{
			Items.Clear();
			Cleared();
			SelectItem(-1);
		}
	}
}
