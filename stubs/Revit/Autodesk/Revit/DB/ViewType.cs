// Stand-in for the host (Revit API): the kinds of view.
namespace Autodesk.Revit.DB
{
    public enum ViewType
    {
        Undefined = 0,
        FloorPlan = 1,
        EngineeringPlan = 115,
        AreaPlan = 116,
        CeilingPlan = 2,
        Elevation = 3,
        Section = 117,
        Detail = 118,
        ThreeD = 4,
        Schedule = 5,
        DrawingSheet = 6,
        Legend = 11,
        DraftingView = 10,
        Walkthrough = 125,
        Internal = 214,
        Rendering = 124,
    }
}
