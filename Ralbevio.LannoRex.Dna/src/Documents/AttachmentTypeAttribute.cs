/*
 * Tags a class with a one-byte attachment type value. Equality and hashing use only that byte.
 * IsDefaultAttribute compares by value against a shared Default whose type is 0, so any instance
 * built with 0 counts as the default.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.Documents {
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal sealed class AttachmentTypeAttribute : Attribute {
        public AttachmentTypeAttribute(byte attachmentType) {
            mAttachmentType = attachmentType;
        }

        public byte AttachmentType {
            get { return mAttachmentType; }
        }

        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
        public static readonly AttachmentTypeAttribute Default = new AttachmentTypeAttribute(0);

        public override bool IsDefaultAttribute() {
#pragma warning disable 253 // deliberate use of Equals instead of ReferenceEquals compiler warning.
            // Comparing by value means a separately constructed attribute with type 0 is still
            // reported as the default, which a reference comparison would miss.
            return Equals(Default);
#pragma warning restore 253
        }

        /// <summary>
        /// Null, or an object of another type, returns false.
        /// </summary>
        public override bool Equals(object obj) {
            AttachmentTypeAttribute other = obj as AttachmentTypeAttribute;
            if (other == null) return false;
            if (mAttachmentType != other.mAttachmentType) return false;
            return true;
        }

        public override int GetHashCode() {
            return mAttachmentType.GetHashCode();
        }

        private readonly byte mAttachmentType;
    }
}
