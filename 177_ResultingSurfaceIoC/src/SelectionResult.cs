/*
 * Holds the outcome of a choice of type and level, together with a success flag.
 */
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class SelectionResult
{
    public SelectionResult(ElementId typeId, ElementId selectedLevelId, bool isSucceed)
    {
        TypeId = typeId;
        SelectedLevelId = selectedLevelId;
        IsSucceed = isSucceed;
    }

    public ElementId TypeId { get; private set; }

    public ElementId SelectedLevelId { get; private set; }

    public bool IsSucceed { get; private set; }

    /// <summary>
    /// Both factories leave the ids invalid and differ only in the flag.
    /// </summary>
    public static SelectionResult Failure()
    {
        return new SelectionResult(ElementId.InvalidElementId, ElementId.InvalidElementId, false);
    }

    public static SelectionResult Success()
    {
        return new SelectionResult(ElementId.InvalidElementId, ElementId.InvalidElementId, true);
    }

    /// <summary>
    /// Overwrites all three values in place, so every holder of this instance sees the copied
    /// result.
    /// </summary>
    public void CopyFrom(SelectionResult other)
    {
        TypeId = other.TypeId;
        SelectedLevelId = other.SelectedLevelId;
        IsSucceed = other.IsSucceed;
    }
}
