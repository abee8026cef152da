// Stand-in for the host (Revit API): a box in the UV parameters of a face.
namespace Autodesk.Revit.DB
{
    public class BoundingBoxUV
    {
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV)
        {
            Min = new UV(minU, minV);
            Max = new UV(maxU, maxV);
        }

        public UV Max { get; set; }

        public UV Min { get; set; }
    }
}
