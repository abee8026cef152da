using Autodesk.Revit.DB;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.Common;

/// <summary>
/// Whether an id names an "old" wall: one that carries the older wall layout (SFN.WllOLD) in the
/// document the wall editor works on (Transmitter.uiapp's active document).
/// </summary>
internal static class ElementIdOld
{
    /// <summary>
    /// True when the answer asked for (StringConst.sYes for "old") is the wall's: an id of no wall,
    /// or with no editor document to look in, is not old.
    /// </summary>
    internal static bool IsOld(this ElementId id, string answer)
    {
        var wall = Transmitter.uiapp?.ActiveUIDocument?.Document?.GetElement(id) as Wall;
        var isOld = wall != null && !new ElementStorage(wall, true).noStorageToRead;
        return (isOld ? StringConst.sYes : string.Empty) == answer;
    }
}
