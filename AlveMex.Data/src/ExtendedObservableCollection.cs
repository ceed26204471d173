/*
 * Adds batch updates to ObservableCollection: between BeginUpdate and EndUpdate every change
 * notification is swallowed, and EndUpdate raises one Reset if anything changed. AddRange and
 * RemoveRange act item by item, so they notify once per item unless wrapped in that pair.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;

namespace AlveMex.Data
{
	public class ExtendedObservableCollection<T> : ObservableCollection<T>, IItemCollection
	{
		private bool _suppressNotification;
		private bool _changeDuringSuppress;

		/// <summary>
		/// While suppressed, this only records that a change happened and drops the event args,
		/// which is why EndUpdate can only send Reset.
		/// </summary>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (_suppressNotification)
			{
				_changeDuringSuppress = true;
				return;
			}

			base.OnCollectionChanged(e);
		}

		public void AddRange(IEnumerable<T> list)
		{
			foreach (var item in list)
			{
				Add(item);
			}
		}

		public void BeginUpdate()
		{
			_suppressNotification = true;
			_changeDuringSuppress = false;
		}

		/// <summary>
		/// With raiseCollectionChanged false, the batched changes are never announced, and
		/// listeners must refresh some other way.
		/// </summary>
		public void EndUpdate(bool raiseCollectionChanged = true)
		{
			_suppressNotification = false;

			if (_changeDuringSuppress & raiseCollectionChanged)
				RaiseCollectionResetEvent();
		}

		/// <summary>
		/// Called during a batch, this is itself suppressed and only marks a pending change.
		/// </summary>
		public void RaiseCollectionResetEvent()
		{
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public void RemoveRange(IEnumerable<T> list)
		{
			foreach (var item in list)
			{
				Remove(item);
			}
		}

		void IItemCollection.Move(int oldIndex, int newIndex)
		{
			Move(oldIndex, newIndex);
		}
	}

	public class CollectionForEditor : ExtendedObservableCollection<CollectionForEditorItem>
	{

	}
}
