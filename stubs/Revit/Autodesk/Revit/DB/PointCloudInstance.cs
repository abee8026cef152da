// Stand-in for the host (Revit API): a placed point cloud.
namespace Autodesk.Revit.DB
{
    public class PointCloudInstance : Instance
    {
    }
}
