using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Imported types whose names clash reuse the project's existing type, so no duplicate type is
/// created.
/// </summary>
internal sealed class DuplicateTypeHandler : IDuplicateTypeNamesHandler
{
    //Default treatment - duplicated imported types will use the type already existing in the project.
    public Autodesk.Revit.DB.DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
        => Autodesk.Revit.DB.DuplicateTypeAction.UseDestinationTypes;
}
