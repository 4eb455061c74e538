/*
 * Wraps a category so a grid can show and sort by its name. The name is read once at construction,
 * and a null category gives an empty name. ToString, equality, hashing and ordering all use that
 * name alone.
 */
using System;

using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal class GridRequirementCategory : IEquatable<GridRequirementCategory>, IComparable<GridRequirementCategory>, IComparable
    {
        public GridRequirementCategory(ICategoryInfo category)
        {
            mCategory = category;
            if (mCategory != null)
                mName = mCategory.CategoryName;
            else
                mName = string.Empty;
        }

        private ICategoryInfo mCategory;
        private string mName;

        public ICategoryInfo Category
        {
            get { return mCategory; }
        }

        public override string ToString()
        {
            return mName;
        }

        public override bool Equals(object obj)
        {
            GridRequirementCategory other = obj as GridRequirementCategory;
            return other != null && this.Equals(other);
        }

        public override int GetHashCode()
        {
            return mName != null ? mName.GetHashCode() : 0;
        }

        /// <summary>
        /// Two wrappers with the same name are equal even when they wrap different categories.
        /// </summary>
        public bool Equals(GridRequirementCategory other)
        {
            return other != null && mName == other.mName;
        }

        public int CompareTo(GridRequirementCategory other)
        {
            // Compares names in the current culture; any instance sorts after null.
            if (other != null)
                return string.Compare(this.ToString(), other.ToString(), StringComparison.CurrentCulture);
            else
                return 1;
        }

        public int CompareTo(object obj)
        {
            // Null or any object that is not a wrapper throws.
            GridRequirementCategory other = obj as GridRequirementCategory;
            if (other != null)
                return this.CompareTo(other);
            else
                throw new ArgumentException(Resources.ArgumentException_InvalidComparisonType);
        }
    }
}
