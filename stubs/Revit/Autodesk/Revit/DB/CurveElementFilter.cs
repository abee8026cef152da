// Stand-in for the host (Revit API): passes the curve elements of one kind (model curves or detail curves).
namespace Autodesk.Revit.DB
{
    public class CurveElementFilter : ElementFilter
    {
        private readonly CurveElementType _curveElementType;

        public CurveElementFilter(CurveElementType curveElementType)
        {
            _curveElementType = curveElementType;
        }

        protected override bool Passes(Element element) =>
            _curveElementType == CurveElementType.ModelCurve ? element is ModelCurve
            : _curveElementType == CurveElementType.DetailCurve && element is DetailCurve;
    }
}
