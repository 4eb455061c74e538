/*
 * Enumerations for snapshot capture: the kind of change, and which kind of object or section or
 * category part an id refers to.
 */
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Snapshots
{
    /// <summary>
    /// No explicit values are given, so Add is 0 and the default.
    /// </summary>
    internal enum CaptureAction
    {
        Add,
        Change,
        Delete
    }

    internal enum CaptureIdType
    {
        Requirement,
        SectionData,
        SectionBody,
        SectionPosition,
        SectionDefinedRequirement,
        CustomPropertyDefinition,
        Category,
        CategoryPosition,
    }
}
