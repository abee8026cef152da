// Stand-in for the host (Revit API): the load state of a linked file.
namespace Autodesk.Revit.DB
{
    public enum LinkedFileStatus
    {
        Invalid,
        Loaded,
        NotFound,
        Unloaded,
        LocallyUnloaded,
        NotLoaded,
        InClosedWorkset,
        LoadedInNested,
        LoadedIncompletely,
        LoadedHierarchyIncompletely,
        Overwritten,
        ReloadingFromPath,
        ReloadedFromPath
    }
}
