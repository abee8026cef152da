/*
 * Declares a plane holder that is either built from a normal and an origin or set directly, and
 * that projects an XYZ along a given direction.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.PointMovePlaneManagerNS
{
    interface IPointMovePlaneManager
    {
        void CreatePlane(XYZ normal, XYZ origin);
        XYZ ProjectOnPlane(XYZ point, XYZ direction);
        void SetPlane(Plane plane);
    }
}
