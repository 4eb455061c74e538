/*
 * Keeps a log of edits as capture objects. Each capture has a CaptureId, which names the affected
 * item by type and one or two ids, and a global index drawn from an identifier provider under
 * "CPT". Add and change captures also hold an index and a serializable snapshot: a requirement,
 * section body, section data, custom property definition or parent id. Delete captures hold
 * neither. Saving always writes Id, then GlobalIndex, then the subclass data. Loading reads them
 * in the same order and remaps the stored ids through the context against the project's id
 * provider.
 */
namespace Ralbevio.LannoRex.Dna.Snapshots
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Ralbevio.LannoRex.Dna.Documents;
    using Ralbevio.LannoRex.Dna.Serialization;
    using Resources = Ralbevio.LannoRex.Dna.Properties.Resources;

    /// <summary>
    /// Save and Load are fixed here and call SaveCore and LoadCore last, so every capture's stream
    /// starts with Id and GlobalIndex before any subclass fields.
    /// </summary>
    internal abstract class Capture : IDnaSerializable
    {
        /// <summary>
        /// mId names the captured item and is remapped on load; mGlobalIndex comes from the "CPT"
        /// sequence and is restored exactly as stored.
        /// </summary>
        private CaptureId mId;
        private long mGlobalIndex;

        public abstract CaptureAction Action { get; }
        public abstract int RestorationIndex { get; }
        public abstract IDnaSerializable RestorationData { get; }

        protected abstract void SaveCore(IDnaSerializationContext context);
        protected abstract void LoadCore(IDnaDeserializationContext context);

        /// <summary>
        /// Leaves both fields at their defaults; Load is expected to fill them before the capture
        /// is used.
        /// </summary>
        protected Capture()
        {
        }

        protected Capture(CaptureId id, IIdentifierProvider globalIndexProvider)
        {
            mId = id;
            // Every capture built with this constructor draws a fresh number under "CPT", the same
            // prefix RestoreCapture later uses for its document id.
            mGlobalIndex = globalIndexProvider.NewId("CPT"); 
        }

        public CaptureId Id
        {
            get { return mId; }
        }

        public long GlobalIndex
        {
            get { return mGlobalIndex; }
        }

        /// <summary>
        /// The base answer is false, which DeleteCapture keeps; RestoreCapture overrides it
        /// according to the type of its data.
        /// </summary>
        public virtual bool IsRecordable
        {
            get { return false; }
        }

        /// <summary>
        /// Does nothing in the base, so replacing data on a capture that carries none, such as
        /// DeleteCapture, has no effect.
        /// </summary>
        internal virtual void UpdateRestorationData(IDnaSerializable newData)
        {
        }

        public void Save(IDnaSerializationContext context)
        {
            // The id is written as one string and parsed back by
            // XmlSerializationUtility.ToCaptureId in Load, so the two conversions must stay in
            // step.
            context.WriteData("Id", XmlSerializationUtility.ToString(mId));
            context.WriteData("GlobalIndex", mGlobalIndex);
            this.SaveCore(context);
        }

        public void Load(IDnaDeserializationContext context)
        {
            // Load needs the context's root item to be a Project, because its IdProvider is the
            // target for remapping; any other root makes the cast throw.
            var project = (Project)context.RootItem; 
            var captureId = XmlSerializationUtility.ToCaptureId(context.ReadString("Id")); 
            long id;
            long id2;

            // The first id is remapped under the prefix from IdType, so a requirement capture
            // stored with id 12 maps its 12 as a "REQ" id into the loading project.
            var mappedId = context.MapId(new IdPair(captureId.IdType, captureId.Id), project.IdProvider);
            id = mappedId.Value;

            // An Id2 of zero means there is no second id, so the mapping is skipped and the one-id
            // constructor sets Id2 back to zero; a SectionPosition capture with Id2 7 instead
            // remaps 7 under "SEC".
            if (captureId.Id2 != 0L)
            {
                id2 = context.MapId(new IdPair(captureId.IdType2, captureId.Id2), project.IdProvider).Value;
                mId = new CaptureId(captureId.CaptureIdType, id, id2);
            }
            else
            {
                mId = new CaptureId(captureId.CaptureIdType, id);
            }
            // Unlike Id, the global index is not remapped.
            mGlobalIndex = context.ReadInt64("GlobalIndex");
            this.LoadCore(context);
        }
    }

    /// <summary>
    /// Adds to Capture the index and data used to restore an item, and can act as a document
    /// provider when that data is a CapturedDocument.
    /// </summary>
    internal abstract class RestoreCapture : Capture, IDocumentProvider
    {
        /// <summary>
        /// mCapturedIndex is returned as RestorationIndex and saved as "Index"; mCapturedData is
        /// the snapshot, null when none was given or loaded.
        /// </summary>
        private int mCapturedIndex;
        private IDnaSerializable mCapturedData;

        public RestoreCapture() : base() 
        {
        }

        public RestoreCapture(
            CaptureId id,
            IIdentifierProvider globalIndexProvider,
            int index,
            IDnaSerializable data) 
            : base(id, globalIndexProvider)
        {
            mCapturedIndex = index;
            mCapturedData = data;
        }

        public override int RestorationIndex
        {
            get { return mCapturedIndex; }
        }

        public override IDnaSerializable RestorationData
        {
            get { return mCapturedData; }
        }

        public override bool IsRecordable
        {
            // True only for CapturedDocument data, which is also the only case in which the
            // IDocumentProvider members below return instead of throwing.
            get { return this.RestorationData is CapturedDocument; }
        }

        /// <summary>
        /// Replaces the snapshot in place while keeping the capture's Id, GlobalIndex and index.
        /// </summary>
        internal override void UpdateRestorationData(IDnaSerializable newData)
        {
            mCapturedData = newData;
        }

        IdPair IDocumentProvider.DocumentId
        {
            get 
            {
                // The document's identity is taken from the capture's "CPT" global index, not from
                // the captured item's own id.
                var document = this.RestorationData as CapturedDocument;
                if (document != null)
                {
                    return new IdPair("CPT", this.GlobalIndex);
                }
                else
                {
                    // Callers should check IsRecordable first, because any other data type ends
                    // here.
                    throw new NotSupportedException();
                }
            }
        }

        DocumentData IDocumentProvider.DocumentData
        {
            get
            {
                var document = this.RestorationData as CapturedDocument;
                if (document != null)
                {
                    return document.Content;
                }
                else
                {
                    // Same rule as DocumentId: only CapturedDocument data has content to return.
                    throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Writes Index, then the data as one named child item whose name tells LoadCore which
        /// class to create; null data writes only Index.
        /// </summary>
        protected override void SaveCore(IDnaSerializationContext context)
        {
            context.WriteData("Index", mCapturedIndex);
            var data = mCapturedData;
            if (data != null)
            {
                string serializerName = null;
                // Each name here must match a case label in LoadCore exactly, or saved captures
                // cannot be read back.
                if (data is CapturedRequirement)
                {
                    serializerName = "Requirement"; 
                }
                else if (data is CapturedSectionBody)
                {
                    serializerName = "SectionBody"; 
                }
                else if (data is CapturedSectionData)
                {
                    serializerName = "SectionData"; 
                }
                else if (data is CapturedCustomPropertyDefinition)
                {
                    serializerName = "CustomPropertyDefinition"; 
                }
                else if (data is CapturedParentId)
                {
                    serializerName = "Parent";
                }
                else
                {
                    // A data type with no name here stops the save with the type's full name in
                    // the message.
                    throw new InvalidOperationException(string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.InvalidOperationException_UnknownCapturedData,
                        data.GetType().FullName));
                }

                // The data object writes its own fields inside the named item.
                context.WriteItem(serializerName, data);
            }
            else if (mCapturedData != null)
            {
                throw new InvalidOperationException(string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.InvalidOperationException_UnknownCapturedData,
                    mCapturedData.GetType().FullName));
            }
        }

        /// <summary>
        /// Reads Index, then at most one item. If no item follows, mCapturedData keeps its current
        /// value, which is null on a freshly constructed capture.
        /// </summary>
        protected override void LoadCore(IDnaDeserializationContext context)
        {
            mCapturedIndex = context.ReadInt32("Index");
            var item = context.NextItem();
            if (item != null)
            {
                // Creates an empty instance of the class named by the item; unknown names throw
                // with the name in the message.
                switch (item)
                {
                    case "Requirement":
                        mCapturedData = new CapturedRequirement();
                        break;
                    case "SectionBody":
                        mCapturedData = new CapturedSectionBody();
                        break;
                    case "SectionData":
                        mCapturedData = new CapturedSectionData();
                        break;
                    case "CustomPropertyDefinition":
                        mCapturedData = new CapturedCustomPropertyDefinition();
                        break;
                    case "Parent":
                        mCapturedData = new CapturedParentId();
                        break;
                    default:
                        throw new InvalidOperationException(string.Format(
                            CultureInfo.CurrentCulture, 
                            Resources.InvalidOperationException_UnknownCapturedData,
                            item));
                }
                // ReadItem fills the new instance in place from the item's contents.
                context.ReadItem(mCapturedData);
            }
        }
    }

    /// <summary>
    /// Carries the Add action; all storage and serialization come from RestoreCapture.
    /// </summary>
    internal class AddCapture : RestoreCapture
    {
        public AddCapture()
        {
        }

        public AddCapture(
            CaptureId id,
            IIdentifierProvider globalIndexProvider,
            int index,
            IDnaSerializable data) 
            : base(id, globalIndexProvider, index, data)
        {

        }

        public override CaptureAction Action
        {
            get { return CaptureAction.Add; }
        }
    }

    /// <summary>
    /// Copies a requirement's fields at construction time. Custom property values are held as
    /// serialized strings keyed by definition id and turned back into objects only when read.
    /// </summary>
    internal class CapturedRequirement : IDnaSerializable
    {
        /// <summary>
        /// Holds one value as its serialized string and deserializes it on the first GetValue,
        /// caching the result.
        /// </summary>
        private class CustomPropertyValueContainer
        {
            private string mSerializedPropertyValue;
            private object mDeserializedPropertyValue; 

            public CustomPropertyValueContainer(string serializedValue)
            {
                mSerializedPropertyValue = serializedValue;
            }

            public object GetValue(ICapturedCustomPropertyProvider propertyProvider, long customPropertyDefinitionId)
            {
                object result; 

                // A null field means not yet deserialized, and NullValue means deserialized to
                // null, so a null result is computed only once. For example, the first call stores
                // NullValue and the second skips the provider and returns null.
                if (mDeserializedPropertyValue == null)
                {
                    // The provider and id are used only on the first call; later calls return the
                    // cached object whatever provider is passed.
                    var definition = propertyProvider.GetCustomPropertyById(customPropertyDefinitionId);
                    result = definition.DeserializeValue(mSerializedPropertyValue);
                    if (result == null)
                    {
                        mDeserializedPropertyValue = NullValue;
                    }
                    else
                    {
                        mDeserializedPropertyValue = result;
                    }
                }

                result = (mDeserializedPropertyValue == NullValue ? null : mDeserializedPropertyValue);

                return result; 
            }

            public string SerializedValue
            {
                get
                {
                    return mSerializedPropertyValue; 
                }
            }

            /// <summary>
            /// One static sentinel shared by all containers and compared by reference, so it can
            /// never equal a real property value.
            /// </summary>
            private static readonly object NullValue = new object(); 
        }

        /// <summary>
        /// Maps custom property definition ids to value containers and saves each entry as a
        /// "Property" item holding an id and a string.
        /// </summary>
        private class CustomPropertyValueContainerCollection 
            : Dictionary<long, CustomPropertyValueContainer>, IDnaSerializable
        {
            public CustomPropertyValueContainerCollection()
            {
            }

            public void Save(IDnaSerializationContext context)
            {
                foreach (var propertyValue in this)
                {
                    context.WriteItem("Property", new CustomPropertyValueSerializer(propertyValue.Key, propertyValue.Value));  
                }
            }

            public void Load(IDnaDeserializationContext context)
            {
                // Clearing first makes a reload replace rather than merge. A repeated id in the
                // stream makes Add throw ArgumentException.
                this.Clear();
                // Reading stops at the first item that is not named "Property", or when no item is
                // left.
                while (context.NextItem() == "Property")
                {
                    var serializer = new CustomPropertyValueSerializer();
                    context.ReadItem(serializer);
                    this.Add(serializer.Id, serializer.Value);
                }
            }
        }

        /// <summary>
        /// Pairs an id with a container so each dictionary entry can be written and read as one
        /// item.
        /// </summary>
        private class CustomPropertyValueSerializer : IDnaSerializable
        {
            public CustomPropertyValueContainer Value;
            public long Id; 

            public CustomPropertyValueSerializer(long id, CustomPropertyValueContainer value)
            {
                this.Id = id;
                this.Value = value; 
            }

            public CustomPropertyValueSerializer()
            {
            }

            public void Save(IDnaSerializationContext context)
            {
                context.WriteData("Id", Id);
                // Only the serialized string is written, so a cached deserialized value is never
                // saved; Value must not be null here.
                context.WriteData("Value", Value.SerializedValue); 
            }

            public void Load(IDnaDeserializationContext context)
            {
                Id = context.ReadInt64("Id"); 
                var value = context.ReadString("Value");
                // A loaded value starts undeserialized and is converted on its first read.
                this.Value = new CustomPropertyValueContainer(value); 
            }
        }

        private string mName;
        private string mDescription;
        private RequirementType mRequirementType;
        private RequirementRank mPriority;
        private RequirementRank mEffort;
        private RequirementRank mRisk;
        /// <summary>
        /// A null category id means the requirement had no category; in that case Save writes no
        /// CategoryId field.
        /// </summary>
        long? mCategoryId;
        /// <summary>
        /// Stays null when the requirement had no custom property values; HasCustomProperty and
        /// TryGetCustomProperty treat null as empty, and Save then writes no item.
        /// </summary>
        private CustomPropertyValueContainerCollection mCustomPropertyValues;
        private DateTimeOffset mDateCreated;
        private DateTimeOffset mDateLastModified;
        private bool mIsDefined;

        public CapturedRequirement()
        {
        }

        /// <summary>
        /// requirement.Project must be set, because its definitions are enumerated. Values are
        /// serialized immediately, so later edits to the requirement do not change the snapshot.
        /// </summary>
        public CapturedRequirement(Requirement requirement)
        {
            mName = requirement.Name;
            mDescription = requirement.Description;
            mRequirementType = requirement.RequirementType;
            mPriority = requirement.Priority;
            mEffort = requirement.Effort;
            mRisk = requirement.Risk;
            mDateCreated = requirement.DateCreated;
            mDateLastModified = requirement.DateLastModified;
            mIsDefined = requirement.IsDefined;
            if (requirement.Category != null)
            {
                mCategoryId = requirement.Category.Id;
            }
            else
            {
                mCategoryId = null;
            }

            foreach (var definition in requirement.Project.CustomPropertyDefinitions)
            {
                // Only definitions the requirement actually has are stored, so a missing key means
                // the requirement had no value, not that the value was null.
                if (requirement.HasCustomProperty(definition))
                {
                    if (mCustomPropertyValues == null)
                    {
                        mCustomPropertyValues = new CustomPropertyValueContainerCollection();
                    }
                    mCustomPropertyValues.Add(
                        definition.Id,
                        new CustomPropertyValueContainer(definition.SerializeValue(requirement.GetCustomProperty(definition))));
                }
            }
        }

        public string Name
        {
            get { return mName; }
        }

        public string Description
        {
            get { return mDescription; }
        }

        public RequirementType RequirementType
        {
            get { return mRequirementType; }
        }

        public RequirementRank Priority
        {
            get { return mPriority; }
        }

        public RequirementRank Effort
        {
            get { return mEffort; }
        }

        public RequirementRank Risk
        {
            get { return mRisk; }
        }

        public DateTimeOffset DateCreated
        {
            get { return mDateCreated; }
        }

        public DateTimeOffset DateLastModified
        {
            get { return mDateLastModified; }
        }

        public bool IsDefined
        {
            get { return mIsDefined; }
        }

        public long? CategoryId
        {
            get { return mCategoryId; }
        }

        public bool HasCustomProperty(long id)
        {
            return mCustomPropertyValues != null && mCustomPropertyValues.ContainsKey(id);
        }

        /// <summary>
        /// Returns true for any stored entry, even one that deserializes to null; in that case
        /// value is null. The first read of an entry goes through the provider.
        /// </summary>
        public bool TryGetCustomProperty(ICapturedCustomPropertyProvider propertyProvider, long id, out object value)
        {
            CustomPropertyValueContainer container;
            if (mCustomPropertyValues != null && mCustomPropertyValues.TryGetValue(id, out container))
            {
                value = container.GetValue(propertyProvider, id);
                return true;
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Enums are written by name and read back with Enum.Parse. CategoryId and
        /// CustomPropertyValues are written only when present.
        /// </summary>
        public void Save(IDnaSerializationContext context)
        {
            context.WriteData("Name", mName);
            context.WriteData("Description", mDescription);
            context.WriteData("RequirementType", mRequirementType.ToString());
            context.WriteData("Priority", mPriority.ToString());
            context.WriteData("Effort", mEffort.ToString());
            context.WriteData("Risk", mRisk.ToString());
            context.WriteData("DateCreated", mDateCreated);
            context.WriteData("DateLastModified", mDateLastModified);
            context.WriteData("IsDefined", mIsDefined);
            if (mCategoryId.HasValue)
            {
                context.WriteData("CategoryId", mCategoryId.Value);
            }
            if (mCustomPropertyValues != null)
            {
                context.WriteItem("CustomPropertyValues", mCustomPropertyValues);
            }
        }

        public void Load(IDnaDeserializationContext context)
        {
            mName = context.ReadString("Name");
            mDescription = context.ReadString("Description");
            // RequirementType is required here: Enum.Parse throws on a missing or unknown name.
            // Priority, Effort and Risk are optional, and a missing one keeps its current value.
            mRequirementType = (RequirementType)Enum.Parse(typeof(RequirementType), context.ReadString("RequirementType"));
            var priority = context.ReadString("Priority");
            if (priority != null)
            {
                mPriority = (RequirementRank)Enum.Parse(typeof(RequirementRank), priority);
            }
            var effort = context.ReadString("Effort");
            if (effort != null)
            {
                mEffort = (RequirementRank)Enum.Parse(typeof(RequirementRank), effort);
            }
            var risk = context.ReadString("Risk");
            if (risk != null)
            {
                mRisk = (RequirementRank)Enum.Parse(typeof(RequirementRank), risk);
            }
            mDateCreated = context.ReadDateTimeOffset("DateCreated");
            // Data without DateLastModified takes DateCreated, so a loaded requirement never has
            // an unset modified date.
            if (context.HasData("DateLastModified"))
            {
                mDateLastModified = context.ReadDateTimeOffset("DateLastModified");
            }
            else
            {
                mDateLastModified = mDateCreated; 
            }
            mIsDefined = context.ReadBoolean("IsDefined");
            if (context.HasData("CategoryId"))
            {
                mCategoryId = context.ReadInt64("CategoryId");
            }
            else
            {
                mCategoryId = null;
            }
            // Clears values left from an earlier load on the same instance before the items are
            // read.
            if (mCustomPropertyValues != null)
            {
                mCustomPropertyValues.Clear();  
            }

            string item;
            // Reads items until none are left. Only "CustomPropertyValues" is handled; items with
            // other names match no case and are ignored by the switch.
            while ((item = context.NextItem()) != null)
            {
                switch (item)
                {
                    case "CustomPropertyValues":
                        if (mCustomPropertyValues == null)
                        {
                            mCustomPropertyValues = new CustomPropertyValueContainerCollection();
                        }
                        context.ReadItem(mCustomPropertyValues);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Identifies a captured item by type and up to two ids. Equality compares all three fields,
    /// and Id2 zero stands for no second id.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{CaptureIdType}: {Id}/{Id2}")]
    internal struct CaptureId : IEquatable<CaptureId>
    {
        private CaptureIdType mIdType;
        private long mId;
        private long mId2;

        /// <summary>
        /// Sets Id2 to zero, the value Capture.Load treats as having no second id.
        /// </summary>
        public CaptureId(CaptureIdType idType, long id)
            : this(idType, id, 0L)
        {
        }

        public CaptureId(
            CaptureIdType idType,
            long id,
            long id2)
        {
            mIdType = idType;
            mId = id;
            mId2 = id2;
        }

        public CaptureIdType CaptureIdType
        {
            get { return mIdType; }
        }

        public long Id
        {
            get { return mId; }
        }

        public long Id2
        {
            get { return mId2; }
        }

        /// <summary>
        /// Gives the prefix used to remap Id. All four section kinds share "SEC", and unlisted
        /// types give null.
        /// </summary>
        public string IdType
        {
            get
            {
                switch (this.CaptureIdType)
                {
                    case CaptureIdType.Requirement:
                        return "REQ";

                    case CaptureIdType.SectionData:
                    case CaptureIdType.SectionBody:
                    case CaptureIdType.SectionPosition:
                    case CaptureIdType.SectionDefinedRequirement:
                        return "SEC"; 

                    case CaptureIdType.CustomPropertyDefinition:
                        return "PRC"; 

                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Gives the prefix for Id2. Only SectionDefinedRequirement and SectionPosition have one;
        /// for example, SectionDefinedRequirement with Id 3 and Id2 9 remaps 3 under "SEC" and 9
        /// under "REQ".
        /// </summary>
        public string IdType2
        {
            get
            {
                switch (this.CaptureIdType)
                {
                    case CaptureIdType.Requirement:
                        return null;

                    case CaptureIdType.SectionData:
                    case CaptureIdType.SectionBody:
                        return null;

                    case CaptureIdType.CustomPropertyDefinition:
                        return null;

                    case CaptureIdType.SectionDefinedRequirement:
                        return "REQ";

                    case CaptureIdType.SectionPosition:
                        return "SEC";

                    default:
                        return null;
                }
            }
        }

        public bool Equals(CaptureId other)
        {
            return 
                (other.mIdType == mIdType) && 
                (other.mId == mId) && 
                (other.mId2 == mId2); 
        }

        public override bool Equals(object obj)
        {
            return obj is CaptureId && Equals((CaptureId)obj); 
        }

        /// <summary>
        /// Shift binds tighter than XOR, which binds tighter than OR. For type 1, Id 5 and Id2 2,
        /// this gives 0x10000000 OR (5 XOR 0x20000), which is 0x10020005. Longs are cut to their
        /// low 32 bits, so some distinct ids share a hash and Equals tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return (((int)mIdType) << 28)
                | (int)mId
                ^ (int)mId2 << 16;
        }

        /// <summary>
        /// Both operators defer to Equals, so all three fields must match.
        /// </summary>
        public static bool operator ==(CaptureId left, CaptureId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(CaptureId left, CaptureId right)
        {
            return !left.Equals(right);
        }
    }

    /// <summary>
    /// Carries the Change action; storage and serialization are the same as in AddCapture.
    /// </summary>
    internal class ChangeCapture : RestoreCapture
    {
        public ChangeCapture()
        {
        }

        public ChangeCapture(
            CaptureId id,
            IIdentifierProvider globalIndexProvider,
            int index,
            IDnaSerializable data)
            : base(id, globalIndexProvider, index, data)
        {
        }

        public override CaptureAction Action
        {
            get { return CaptureAction.Change; }
        }
    }

    /// <summary>
    /// Records a deletion with only Id and GlobalIndex: it has no restoration data and writes
    /// nothing after the base fields.
    /// </summary>
    internal class DeleteCapture : Capture
    {
        public DeleteCapture()
        {
        }

        public DeleteCapture(
            CaptureId id,
            IIdentifierProvider globalIndexProvider)
            : base(id, globalIndexProvider)
        {
        }

        public override CaptureAction Action
        {
            get { return CaptureAction.Delete; }
        }

        public override int RestorationIndex
        {
            // -1 stands for no index, since a delete has nothing to put back.
            get { return -1; }
        }

        public override IDnaSerializable RestorationData
        {
            get { return null; }
        }

        protected override void SaveCore(IDnaSerializationContext context)
        {
        }

        protected override void LoadCore(IDnaDeserializationContext context)
        {
        }
    }
}
