// Stand-in for the host (Revit API): an origin with three axes (the axis of a revolution is its Z axis).
namespace Autodesk.Revit.DB
{
    public class Frame
    {
        public Frame(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public XYZ BasisX { get; }

        public XYZ BasisY { get; }

        public XYZ BasisZ { get; }

        public XYZ Origin { get; }
    }
}
