/*
 * Looks up a captured custom property definition by its 64-bit id.
 */
using System;

namespace Ralbevio.LannoRex.Dna.Snapshots
{
    internal interface ICapturedCustomPropertyProvider
    {
        CapturedCustomPropertyDefinition GetCustomPropertyById( Int64 id );
    }
}
