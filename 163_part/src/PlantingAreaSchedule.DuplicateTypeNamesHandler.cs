using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
///     Autodesk.Revit.DB.DuplicateTypeNamesHandler
/// </summary>
internal sealed class KeepDestinationDuplicateHandler : IDuplicateTypeNamesHandler
{
    #region implement

    /// <summary>
    ///     implement interface of IDuplicateTypeNamesHandler
    /// </summary>
    public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
    {
        // When type names clash during a copy, the types already in the destination are kept and
        // the incoming ones are not used.
        return DuplicateTypeAction.UseDestinationTypes;
    }

    #endregion
}
