// Stand-in for the host (Revit API): a node that an export hands its context, holding the curve being drawn (the stand-in export hands none of this kind).
namespace Autodesk.Revit.DB
{
    public class CurveNode
    {
        private readonly Curve _curve;

        public CurveNode() { }

        public CurveNode(Curve curve) => _curve = curve;

        public Curve GetCurve() => _curve;
    }
}
