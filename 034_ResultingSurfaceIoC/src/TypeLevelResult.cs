namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;

/// <summary>
/// the chosen type and level and whether the choice succeeded
/// </summary>
internal sealed class TypeLevelResult
{
    /// <summary>
    /// Values are fixed at construction. Check IsSucceed before using the ids.
    /// </summary>
    public TypeLevelResult(ElementId typeId, ElementId selectedLevelId, bool isSucceed)
    {
        TypeId = typeId;
        SelectedLevelId = selectedLevelId;
        IsSucceed = isSucceed;
    }

    public ElementId TypeId { get; private set; }

    public ElementId SelectedLevelId { get; private set; }

    public bool IsSucceed { get; private set; }
}
