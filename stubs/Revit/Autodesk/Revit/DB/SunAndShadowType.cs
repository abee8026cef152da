// Stand-in for the host (Revit API): how the sun of a view is set.
namespace Autodesk.Revit.DB
{
    public enum SunAndShadowType
    {
        StillImage,
        OneDayStudy,
        MultiDayStudy,
        Lighting
    }
}
