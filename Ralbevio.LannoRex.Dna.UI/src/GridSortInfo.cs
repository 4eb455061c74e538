/*
 * Plain holder for one sort key, a column or property name plus a direction, used both for
 * building SortDescriptions and for XmlSerializer round-trips. Column and Direction are marked
 * XmlAttribute, so each sort is written as attributes of a GridSortInfo element, the shape
 * deserializeSorts expects. The parameterless constructor is the one XmlSerializer needs and the
 * one CopyFrom uses.
 */
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Sorting info for a grid.
    /// </summary>
    public class GridSortInfo
    {
        /// <summary>
        /// No checks are made: a null column or any direction value is stored exactly as given.
        /// </summary>
        private string mColumn;
        private ListSortDirection mDirection;

        /// <summary>
        /// Initializes a new instance of the <c>GridSortInfo</c> class.
        /// </summary>
        public GridSortInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>GridSortInfo</c> class.
        /// </summary>
        /// <param name="column">The name of the column to sort by..</param>
        /// <param name="direction">The sorting direction.</param>
        public GridSortInfo(string column, ListSortDirection direction)
        {
            mColumn = column;
            mDirection = direction;
        }

        /// <summary>
        /// Gets or sets the column (property) to sort by.
        /// </summary>
        /// <value>
        /// The column (property) to sort by..
        /// </value>
        [System.Xml.Serialization.XmlAttribute]
        public string Column
        {
            get
            {
                return mColumn;
            }

            set
            {
                mColumn = value;
            }
        }

        /// <summary>
        /// Gets or sets the sorting direction.
        /// </summary>
        /// <value>
        /// The direction.
        /// </value>
        [System.Xml.Serialization.XmlAttribute]
        public ListSortDirection Direction
        {
            get
            {
                return mDirection;
            }

            set
            {
                mDirection = value;
            }
        }
    }
}
