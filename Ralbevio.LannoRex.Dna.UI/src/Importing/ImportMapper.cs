/*
 * Holds the settings of an import mapping: the key column index, the key match action, the
 * original project id, a filter-matching flag and the column list. Each property raises a change
 * notice only when its value actually changes, and the scalar settings are written as XML
 * attributes. Clone makes a deep copy by serializing to XML in memory and reading it back.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.IO;

namespace Ralbevio.LannoRex.Dna.UI.Importing {
	public partial class ImportMapper : NotifyPropertyChanged {
		private int mKeyColumnIndex;
		private Guid mOriginalProjectId;
		private KeyMatchAction mKeyMatchAction;
		private bool mMatchAllFilters;
		private ObservableCollection<ImportColumn> mColumns;

		public ImportMapper() {
			mColumns = new ObservableCollection<ImportColumn>(); // Do not use OnPropertyChanged during constructor for XmlSerialization
			// Starts at -1 rather than 0, the default for the type.
			mKeyColumnIndex = -1;
		}

		[XmlAttribute]
		public int KeyColumnIndex {
			get { return mKeyColumnIndex; }
			set {
				if (mKeyColumnIndex != value) {
					mKeyColumnIndex = value;
					OnPropertyChanged("KeyColumnIndex");
				}
			}
		}

		[XmlAttribute]
		public KeyMatchAction KeyMatchAction {
			get { return mKeyMatchAction; }
			set {
				if (mKeyMatchAction != value) {
					mKeyMatchAction = value;
					OnPropertyChanged("KeyMatchAction");
				}
			}
		}

		[XmlAttribute]
		public Guid OriginalProjectId {
			get { return mOriginalProjectId; }
			set {
				if (mOriginalProjectId != value) {
					mOriginalProjectId = value;
					OnPropertyChanged("OriginalProjectId");
				}
			}
		}

		[XmlAttribute]
		public bool MatchAllFilters {
			get { return mMatchAllFilters; }
			set {
				if (mMatchAllFilters != value) {
					mMatchAllFilters = value;
					OnPropertyChanged("MatchAllFilters");
				}
			}
		}

		public ObservableCollection<ImportColumn> Columns {
			get { return mColumns; }
		}

		public ImportMapper Clone() {
			var serializer = new XmlSerializer(typeof(ImportMapper));
			using (var stream = new MemoryStream()) {
				serializer.Serialize(stream, this);
				// Serialize leaves the position at the end, so rewinding lets Deserialize read the
				// whole document.
				stream.Seek(0, SeekOrigin.Begin);
				return (ImportMapper)serializer.Deserialize(stream);
			}
		}
	}
}
