/*
 * Wraps a snapshot for display, keeping its own editable copy of the name while reading the
 * creation date straight from the snapshot.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// A class that stands in for the actual snapshop object to be used in the GUI.
	/// This allows readonly properties to be read-write on the GUI side.
	/// </summary>
	class SnapshotStandin : NotifyPropertyChanged
	{
		private Snapshot mSnapshot;
		private string mName;

		public SnapshotStandin(Snapshot snapshot)
		{
			if (snapshot == null)
				throw new ArgumentNullException("snapshot");

			mSnapshot = snapshot;
			// The name is copied once, so later edits change only this copy and not the wrapped
			// snapshot.
			mName = snapshot.Name;
		}

		public Snapshot Snapshot
		{
			get
			{
				return mSnapshot;
			}
		}
		
		public string Name
		{
			get
			{
				return mName;
			}
			
			set
			{
				
				if (value != mName)
				{
					
					mName = value;
					OnPropertyChanged("Name");
				}
			}
		}

		public DateTimeOffset CreationDate
		{
			get
			{
				return mSnapshot.CreationDate;
			}
		}
	}
}
