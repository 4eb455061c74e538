/*
 * Stands in for Actipro's document management types (ActiproSoftware.Windows.DocumentManagement):
 * a reference to a document by location and last opening time, and a manager keeping the most
 * recently opened ones, newest first, trimmed to a maximum count and saved as text.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ActiproSoftware.Windows.DocumentManagement
{
	/// <summary>A document known by its location.</summary>
	public interface IDocumentReference
	{
		Uri Location { get; set; }

		DateTime LastOpenedDateTime { get; set; }
	}

	/// <summary>The plain document reference.</summary>
	public class DocumentReference : IDocumentReference
	{
		public DocumentReference() { }

		public DocumentReference(Uri location)
		{
			this.Location = location;
		}

		public Uri Location { get; set; }

		public DateTime LastOpenedDateTime { get; set; }

		/// <summary>The file name, as a recent-document list shows it.</summary>
		public override string ToString()
		{
			if (this.Location == null)
				return string.Empty;
			return this.Location.IsFile ? Path.GetFileName(this.Location.LocalPath) : this.Location.OriginalString;
		}
	}

	/// <summary>The most recently opened documents, newest first.</summary>
	public class RecentDocumentManager
	{
		private int mMaxDocumentCount = 10;

		public RecentDocumentManager()
		{
			this.Documents = new ObservableCollection<IDocumentReference>();
		}

		public ObservableCollection<IDocumentReference> Documents { get; private set; }

		/// <summary>How many documents are kept; lowering it drops the oldest.</summary>
		public int MaxDocumentCount
		{
			get { return mMaxDocumentCount; }
			set
			{
				mMaxDocumentCount = Math.Max(0, value);
				Trim();
			}
		}

		/// <summary>Records that a document was opened now.</summary>
		public void NotifyDocumentOpened(Uri location)
		{
			if (location == null)
				throw new ArgumentNullException("location");
			IDocumentReference reference = this.Documents.FirstOrDefault(d => (d.Location != null) && (d.Location == location));
			if (reference == null)
				reference = new DocumentReference(location);
			else
				this.Documents.Remove(reference);
			reference.LastOpenedDateTime = DateTime.Now;
			this.Documents.Insert(0, reference);
			Trim();
		}

		/// <summary>The documents as text, one "ticks|location" per line.</summary>
		public string Serialize()
		{
			StringBuilder text = new StringBuilder();
			foreach (IDocumentReference reference in this.Documents)
			{
				if (reference.Location == null)
					continue;
				text.Append(reference.LastOpenedDateTime.Ticks.ToString(CultureInfo.InvariantCulture)).Append('|').Append(reference.Location.OriginalString).Append('\n');
			}
			return text.ToString();
		}

		/// <summary>Replaces the documents with those of text made by Serialize.</summary>
		public void Deserialize(string text)
		{
			this.Documents.Clear();
			if (string.IsNullOrEmpty(text))
				return;
			foreach (string line in text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int separator = line.IndexOf('|');
				long ticks;
				Uri location;
				if ((separator > 0) && long.TryParse(line.Substring(0, separator), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks)
					&& Uri.TryCreate(line.Substring(separator + 1), UriKind.Absolute, out location))
				{
					this.Documents.Add(new DocumentReference(location) { LastOpenedDateTime = new DateTime(ticks) });
				}
			}
			Trim();
		}

		// Keeps the newest MaxDocumentCount documents, newest first.
		private void Trim()
		{
			IDocumentReference[] ordered = this.Documents.OrderByDescending(d => d.LastOpenedDateTime).ToArray();
			for (int index = 0; index < ordered.Length; index++)
			{
				if (index >= mMaxDocumentCount)
					this.Documents.Remove(ordered[index]);
				else if (this.Documents.IndexOf(ordered[index]) != index)
					this.Documents.Move(this.Documents.IndexOf(ordered[index]), index);
			}
		}
	}
}
