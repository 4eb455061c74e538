/*
 * Keeps autocorrect replacements in a dictionary keyed by the before text, so each before text
 * maps to exactly one after text. The internal mutators update the dictionary first and then raise
 * TableChanged, so listeners always see the updated state. Enumeration builds fresh
 * AutocorrectEntry objects from the stored pairs, and WriteXml walks that enumeration. ReadXml
 * feeds each Entry element back through Add, so loading merges into the current contents and
 * raises one event for each new or changed entry.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Represents a table for tracking autocorrect entries.
	/// </summary>
	[Serializable]
	[SuppressMessage ( "Microsoft.Design", "CA1035:ICollectionImplementationsHaveStronglyTypedMembers" )]
	public sealed class AutocorrectTable : IEnumerable<AutocorrectEntry>, IXmlSerializable
	{
		/// <summary>
		/// Maps before text to after text. Both strings come from AutocorrectEntry properties,
		/// which turn null into an empty string.
		/// </summary>
		private Dictionary<string, string> mTable;
		/// <summary>
		/// The field-targeted attribute keeps the event's delegate out of binary serialization, so
		/// subscribers are not serialized along with the table.
		/// </summary>
		[field: NonSerialized()]
		internal event EventHandler<AutocorrectTableChangedEventArgs> TableChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="AutocorrectTable"/> class.
		/// </summary>
		public AutocorrectTable ()
		{
			mTable = new Dictionary<string, string> ();
		}

		/// <summary>
		/// Returns a new entry built from the stored pair, or null when the before text is absent.
		/// Changing the returned object does not alter the table.
		/// </summary>
		internal AutocorrectEntry Find ( string before )
		{
			string after;
			if ( mTable.TryGetValue ( before, out after ) ) {
				return new AutocorrectEntry ( before, after );
			}

			return null;
		}

		internal void Add ( AutocorrectEntry entry )
		{
			if ( entry == null ) {
				throw new ArgumentNullException ( "entry" );
			}

			// Update table
			string oldAfter;
			// An event is raised only when the stored value really differs, so re-adding an
			// identical pair is silent. Example: with 'teh'->'the' stored, adding 'teh'->'the'
			// does nothing, while adding 'teh'->'then' reports 'the' as the old value.
			if ( mTable.TryGetValue ( entry.Before, out oldAfter ) ) {
				if ( oldAfter != entry.After ) {
					mTable [entry.Before] = entry.After;
					OnTableChanged ( AutocorrectTableChangedEventArgs.CreateChange ( entry, oldAfter ) );
				}
			} else {
				mTable.Add ( entry.Before, entry.After );
				OnTableChanged ( AutocorrectTableChangedEventArgs.CreateAdd ( entry ) );
			}

			mTable [entry.Before] = entry.After;
		}

		/// <summary>
		/// Replaces all contents and raises a single reset event instead of one event per entry. A
		/// duplicate before text in the list makes Dictionary.Add throw ArgumentException after the
		/// table has already been cleared and partly refilled.
		/// </summary>
		internal void Reset ( IEnumerable<AutocorrectEntry> list )
		{
			if ( list == null ) {
				throw new ArgumentNullException ( "list" );
			}

			mTable.Clear ();

			// Update table
			foreach ( AutocorrectEntry entry in list ) {
				mTable.Add ( entry.Before, entry.After );
			}

			OnTableChanged ( AutocorrectTableChangedEventArgs.CreateReset () );
		}

		internal void Remove ( string before )
		{
			string after;
			// Only a key that is present gets removed and reported; a missing key raises no event.
			if ( mTable.TryGetValue ( before ?? String.Empty, out after ) ) {

				// Update table
				mTable.Remove ( before ?? String.Empty );

				OnTableChanged ( AutocorrectTableChangedEventArgs.CreateRemove ( before, after ) );
			}
		}

		internal void Clear ()
		{
			// The count check keeps an already empty table from raising a reset event.
			if ( mTable.Count > 0 ) {

				// Update table
				mTable.Clear ();

				OnTableChanged ( AutocorrectTableChangedEventArgs.CreateReset () );
			}
		}

		public IEnumerator<AutocorrectEntry> GetEnumerator ()
		{
			foreach ( KeyValuePair<string, string> entry in mTable ) {
				yield return new AutocorrectEntry ( entry.Key, entry.Value );
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			return this.GetEnumerator ();
		}

		private void OnTableChanged ( AutocorrectTableChangedEventArgs e )
		{
			if ( this.TableChanged != null ) {
				this.TableChanged ( this, e );
			}
		}

		// IXmlSerializable members

		public System.Xml.Schema.XmlSchema GetSchema ()
		{
			return null;
		}

		/// <summary>
		/// Reading through a subtree stops the scan at this element's end tag. Each Entry child's
		/// Before and After attributes form one entry, and a missing attribute arrives as null and
		/// becomes an empty string.
		/// </summary>
		public void ReadXml ( XmlReader reader )
		{
			if ( reader == null ) {
				throw new ArgumentNullException ( "reader" );
			}

			using ( XmlReader subReader = reader.ReadSubtree () ) {
				if ( subReader.ReadToDescendant ( "Entry" ) ) {
					do {
						string before = subReader.GetAttribute ( "Before" );
						string after = subReader.GetAttribute ( "After" );
						Add ( new AutocorrectEntry ( before, after ) );
					}
					while ( subReader.ReadToNextSibling ( "Entry" ) );
				}
			}

			// Moves the outer reader past the element the subtree covered, so the caller continues
			// with the next node.
			reader.Read ();
		}

		/// <summary>
		/// Writes only the Entry children, because under IXmlSerializable the caller writes the
		/// enclosing element.
		/// </summary>
		public void WriteXml ( XmlWriter writer )
		{
			if ( writer == null ) {
				throw new ArgumentNullException ( "writer" );
			}

			foreach ( AutocorrectEntry entry in this ) {
				writer.WriteStartElement ( "Entry" );
				writer.WriteAttributeString ( "Before", entry.Before );
				writer.WriteAttributeString ( "After", entry.After );
				writer.WriteEndElement ();
			}
		}
	}
}
