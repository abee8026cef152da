using Autodesk.Revit.DB;

/// <summary>
/// What the updaters read from a filled region type: the links the tools store on it.
/// </summary>
internal static class FilledRegionTypeExtensions
{
    /// <summary>
    /// The name of the host type (the floor or wall type) that the region type was made for, as
    /// stored on it; empty when none is stored.
    /// </summary>
    public static string GetLayerName(this FilledRegionType filledRegionType)
    {
        return TypeNameStorage.GetTypeName(filledRegionType);
    }

    /// <summary>
    /// The id of the material whose patterns and colours the region type draws with, as stored on
    /// it; InvalidElementId when none is stored.
    /// </summary>
    public static ElementId GetLineColor(this FilledRegionType filledRegionType)
    {
        return MaterialStorage.GetMaterialId(filledRegionType);
    }

    /// <summary>
    /// A region type that does not mask what lies under it is transparent.
    /// </summary>
    public static bool GetIsTransparent(this FilledRegionType filledRegionType)
    {
        return !filledRegionType.IsMasking;
    }
}
