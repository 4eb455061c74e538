/*
 * A value type that pairs a numeric identifier with the name of its domain, with equality, hashing
 * and text output that treat a null domain and an empty one as the same.
 */
namespace Ralbevio.LannoRex.Dna {
    using System;
    using System.Globalization;

    /// <summary>
    /// Represents a unique identifier within a particular domain (such as ISBN).
    /// </summary>
    public struct IdPair : IEquatable<IdPair> {
        private string mIdType;
        private long mValue;

        public IdPair(string idType, long value) {
            mIdType = idType;
            mValue = value;
        }

        public string IdType {
            get {
                return mIdType;
            }
        }

        public long Value {
            get {
                return mValue;
            }
        }

        /// <summary>
        /// Values are compared first, then domains by ordinal, case-sensitive string equality, with
        /// null and empty treated as equal. So new IdPair(null, 5) equals new IdPair("", 5) but not
        /// new IdPair("X", 5).
        /// </summary>
        public bool Equals(IdPair other) {
            // Values must always be equal
            if (!mValue.Equals(other.mValue)) {
                return false;
            }

            // Some cases have no type info
            if (string.IsNullOrEmpty(other.mIdType) && string.IsNullOrEmpty(mIdType)) {
                return true;
            }

            // Otherwise the types have to be equal too
            if (mIdType == other.mIdType) {
                return true;
            }

            return false;
        }

        public override bool Equals(object obj) {
            return obj is IdPair && this.Equals((IdPair)obj);
        }

        /// <summary>
        /// Mirrors Equals: a null or empty domain hashes as the value alone, so pairs that are
        /// equal under Equals always share a hash code.
        /// </summary>
        public override int GetHashCode() {
            if (!string.IsNullOrEmpty(mIdType)) {
                return mValue.GetHashCode() ^ mIdType.GetHashCode();
            }
            return mValue.GetHashCode();
        }

        /// <summary>
        /// Produces text such as [X]-42; a null domain and an empty one both give []-42.
        /// </summary>
        public override string ToString() {
            if (mIdType != null) {
                return string.Format(CultureInfo.InvariantCulture, "[{0}]-{1}", mIdType, mValue);
            }
            return string.Format(CultureInfo.InvariantCulture, "[]-{0}", mValue);
        }

        /// <summary>
        /// A default IdPair has a null domain and value 0, so it equals any pair with an empty
        /// domain and value 0.
        /// </summary>
        public static bool operator ==(IdPair left, IdPair right) {
            return left.Equals(right);
        }

        public static bool operator !=(IdPair left, IdPair right) {
            return !left.Equals(right);
        }
    }
}
