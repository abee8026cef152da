// Stand-in for the host (Revit API): the families of views.
namespace Autodesk.Revit.DB
{
    public enum ViewFamily
    {
        Invalid = 0,
        Detail = 117,
        CeilingPlan = 111,
        Elevation = 112,
        FloorPlan = 110,
        Rendering = 114,
        Section = 113,
        ThreeDimensional = 102
    }
}
