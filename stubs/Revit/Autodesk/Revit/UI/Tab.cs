// Stand-in for the host (Revit API): the host's own ribbon tabs that an add-in may ask for the panels of.
namespace Autodesk.Revit.UI
{
    public enum Tab
    {
        AddIns,
        Modify
    }
}
