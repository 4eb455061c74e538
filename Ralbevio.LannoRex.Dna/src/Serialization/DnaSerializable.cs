/*
 * Items save and load themselves through these contracts: IDnaSerializable.Save gets a writing
 * context that takes named primitive values, base64 streams and nested items, and Load gets a
 * reading context that reads the same names back. Nested items go through WriteItem on save and
 * ReadItem on load, and the contexts expose the root and parent items. While loading, stored ids
 * can be remapped through an identifier provider, and the MappingId event is declared alongside.
 * IStorageTransaction wraps the writes in commit or rollback.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Ralbevio.LannoRex.Dna.Serialization
{
    /// <summary>
    /// Takes a whole block of raw bytes in one call, with no name or type attached, unlike the
    /// named writes of the serialization context.
    /// </summary>
    internal interface IDataWriter
    {
        void WriteData(byte[] data);
    }

    /// <summary>
    /// Deriving from IDisposable lets callers scope a transaction with a using block.
    /// </summary>
    internal interface IStorageTransaction : IDisposable
    {
        /// <summary>
        /// Commit all changes written to this data set since the TransactionScope was started
        /// </summary>
        void Commit();

        /// <summary>
        /// Revert all changes written to this data set since the TransactionScope was started
        /// </summary>
        void Rollback();
    }


    internal interface IDnaSerializationContext
    {
        bool CanWriteData { get; }
        IDnaSerializable RootItem { get; }
        IDnaSerializable ParentItem { get; }

        /// <summary>
        /// WriteData is used to write primitive data elements to the database. The available types of data 
        /// for serialization are the primitive types supported by .Net plus the custom IdPair and Guid.
        /// </summary>
        void WriteData(string name, IdPair value);
        void WriteData(string name, bool value);
        void WriteData(string name, byte value);
        void WriteData(string name, sbyte value);
        void WriteData(string name, char value);
        void WriteData(string name, Int16 value);
        void WriteData(string name, Int32 value);
        void WriteData(string name, Int64 value);
        void WriteData(string name, UInt16 value);
        void WriteData(string name, UInt32 value);
        void WriteData(string name, UInt64 value);
        void WriteData(string name, Single value);
        void WriteData(string name, Double value);
        void WriteData(string name, Decimal value);
        void WriteData(string name, string value);
        void WriteData(string name, Guid value);
        void WriteData(string name, TimeSpan value);
        void WriteData(string name, DateTimeOffset value);

        /// <summary>
        /// Returns a stream for a named value instead of taking one; ReadBase64Stream is the
        /// matching read on load.
        /// </summary>
        Stream GetBase64DataStream(string name);
        
        /// <summary>
        /// Write a serializable stucture out into the database.
        /// </summary>
        void WriteItem(string name, IDnaSerializable value);
    }

    internal interface IDnaDeserializationContext
    {
        #region Serialized state variables
        string DocumentData { get; }
        Version DocumentVersion { get; }
        Guid ProjectId { get; }
        bool CanReadData { get; }
        string RootItemName { get; }
        IDnaSerializable RootItem { get; }
        IDnaSerializable ParentItem { get; }
        string CurrentItemName { get; }
        #endregion

        #region Serialized data access

        /// <summary>
        /// ReadMappedId takes an identifier provider like MapId, while ReadRawId takes none, so a
        /// caller that needs the id exactly as stored uses the raw form.
        /// </summary>
        IdPair ReadMappedId(string name, IIdentifierProvider idProvider);
        IdPair ReadRawId(string name);
        Boolean ReadBoolean(string name);
        Byte ReadByte(string name);
        SByte ReadSByte(string name);
        Char ReadChar(string name);
        Int16 ReadInt16(string name);
        Int32 ReadInt32(string name);
        Int64 ReadInt64(string name);
        UInt16 ReadUInt16(string name);
        UInt32 ReadUInt32(string name);
        UInt64 ReadUInt64(string name);
        Single ReadSingle(string name);
        Double ReadDouble(string name);
        Decimal ReadDecimal(string name);
        String ReadString(string name);
        Guid ReadGuid(string name);
        TimeSpan ReadTimeSpan(string name);
        DateTimeOffset ReadDateTimeOffset(String name);
        Stream ReadBase64Stream(string name);
        /// <summary>
        /// HasData and GetDataNames let a loader check which names exist before calling a typed
        /// read.
        /// </summary>
        Boolean HasData(string name);
        string[] GetDataNames();
        string NextItem();
        #endregion

        /// <summary>
        /// Takes an existing instance instead of returning one, so the caller builds the item and
        /// the context fills it; this pairs with WriteItem on save.
        /// </summary>
        void ReadItem(IDnaSerializable item);
        IdPair MapId(IdPair oldId, IIdentifierProvider idProvider);
        event EventHandler<MappingIdEventArgs> MappingId;
    }

    /// <summary>
    /// A round trip works only if Load reads each name with the same type that Save wrote it with.
    /// </summary>
    internal interface IDnaSerializable
    {
        void Save(IDnaSerializationContext context);
        void Load(IDnaDeserializationContext context);
    }

    #region RecordableChangeAction enumeration

    /// <summary>
    /// None is first and has no explicit value, so it is 0 and the default.
    /// </summary>
    internal enum RecordableChangeAction
    {
        None, Changed, Added, Removed
    }

    #endregion
}
