using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ML.Entities.IsogypsumNotes;

namespace ML.Utils.Extensions;

/// <summary>
///     What the tools ask of the elements they keep in step.
/// </summary>
public static class ElementExtensions
{
    /// <summary>
    ///     A contour that cannot be moved to another elevation: one pinned in place.
    /// </summary>
    public static bool IsUnmovable(this ModelCurve isogypsum)
    {
        return isogypsum.Pinned;
    }

    /// <summary>
    ///     An elevation note measured from a base (it carries the base schema of
    ///     <see cref="RevitIsogypsumElevationTextNoteStorage" />).
    /// </summary>
    public static bool IsIsogypsumEnvTextNote(this Element element)
    {
        var schema = Schema.Lookup(new Guid(SchemaGuids.IsogypsumElevationTextNoteElevationBase));
        return schema != null && element.GetEntity(schema).IsValid();
    }
}
