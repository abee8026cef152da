// Stand-in for the host (Revit API): the kinds of views.
namespace Autodesk.Revit.DB
{
    public enum ViewFamily
    {
        Invalid = 0,
        ThreeDimensional = 102,
        FloorPlan = 109,
        CeilingPlan = 110,
        Section = 113,
    }
}
