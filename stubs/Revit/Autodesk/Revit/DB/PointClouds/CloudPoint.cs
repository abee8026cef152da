// Stand-in for the host (Revit API): one point of a point cloud, in the cloud's own coordinates, with its colour.
namespace Autodesk.Revit.DB.PointClouds
{
    public struct CloudPoint
    {
        public CloudPoint(double x, double y, double z, int color)
        {
            X = (float)x;
            Y = (float)y;
            Z = (float)z;
            Color = color;
        }

        public int Color;

        public static implicit operator XYZ(CloudPoint point) => new XYZ(point.X, point.Y, point.Z);

        public float X;

        public float Y;

        public float Z;
    }
}
