// Stand-in for the host (Revit API): the tangents a Hermite spline is to have at its ends.
namespace Autodesk.Revit.DB
{
    public class HermiteSplineTangents
    {
        public XYZ EndTangent { get; set; }

        public XYZ StartTangent { get; set; }
    }
}
