/*
 * One entry of the column type list in the ImportColumnEditor: a column type, and for the
 * project's own custom properties the definition the column is tied to. The entry's text is the
 * definition's name when there is one, else the type's name.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	internal struct SelectableImportColumnType : IEquatable<SelectableImportColumnType>
	{
		private readonly ImportColumnType mColumnType;
		private readonly CustomPropertyDefinition mDefinition;

		public SelectableImportColumnType(ImportColumnType columnType)
			: this(columnType, null)
		{
		}

		public SelectableImportColumnType(ImportColumnType columnType, CustomPropertyDefinition definition)
		{
			if (columnType == null)
			{
				throw new ArgumentNullException("columnType");
			}
			mColumnType = columnType;
			mDefinition = definition;
		}

		public ImportColumnType ColumnType
		{
			get { return mColumnType; }
		}

		/// <summary>
		/// The custom property the column is tied to; null for built-in types and for a new
		/// custom property.
		/// </summary>
		public CustomPropertyDefinition Definition
		{
			get { return mDefinition; }
		}

		public bool Equals(SelectableImportColumnType other)
		{
			return mColumnType == other.mColumnType && mDefinition == other.mDefinition;
		}

		/// <summary>
		/// Also equal to a bare ImportColumnType when this entry is that type with no definition,
		/// so the type list can select the entry for a column's type.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is ImportColumnType)
			{
				return mDefinition == null && mColumnType == obj;
			}
			return obj is SelectableImportColumnType && Equals((SelectableImportColumnType)obj);
		}

		public override int GetHashCode()
		{
			return (mColumnType == null ? 0 : mColumnType.GetHashCode()) ^ (mDefinition == null ? 0 : mDefinition.GetHashCode());
		}

		public override string ToString()
		{
			return mDefinition != null ? mDefinition.Name : (mColumnType == null ? String.Empty : mColumnType.Name);
		}
	}
}
