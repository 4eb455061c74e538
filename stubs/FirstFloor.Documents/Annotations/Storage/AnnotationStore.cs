/*
 * Stand-in for FirstFloor.Documents.Annotations.Storage.AnnotationStore: the list of annotations
 * shown by an annotation service. Changes raise StoreChanged, except between BeginEdit and EndEdit,
 * where one StoreChanged is raised at the end.
 */
using System;
using System.Collections.ObjectModel;

namespace FirstFloor.Documents.Annotations.Storage
{
	/// <summary>Holds the annotations of a document.</summary>
	public class AnnotationStore : Collection<Annotation>
	{
		private int mEditLevel;
		private bool mChangedWhileEditing;

		/// <summary>Raised when annotations are added or removed.</summary>
		public event EventHandler StoreChanged;

		public void BeginEdit()
		{
			mEditLevel++;
		}

		public void EndEdit()
		{
			if (mEditLevel > 0 && --mEditLevel == 0 && mChangedWhileEditing)
			{
				mChangedWhileEditing = false;
				OnStoreChanged();
			}
		}

		protected override void InsertItem(int index, Annotation item)
		{
			base.InsertItem(index, item);
			OnStoreChanged();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			OnStoreChanged();
		}

		protected override void SetItem(int index, Annotation item)
		{
			base.SetItem(index, item);
			OnStoreChanged();
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			OnStoreChanged();
		}

		private void OnStoreChanged()
		{
			if (mEditLevel > 0)
			{
				mChangedWhileEditing = true;
				return;
			}
			EventHandler handler = StoreChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
