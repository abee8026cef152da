// Stand-in for the host (Revit API): the end tangents of a Hermite spline.
namespace Autodesk.Revit.DB
{
    public class HermiteSplineTangents
    {
        public XYZ EndTangent { get; set; }

        public XYZ StartTangent { get; set; }
    }
}
