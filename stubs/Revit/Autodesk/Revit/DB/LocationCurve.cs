// Stand-in for the host (Revit API): the location of an element drawn along a curve.
namespace Autodesk.Revit.DB
{
    public class LocationCurve : Location
    {
        private readonly JoinType[] _joinTypes = { JoinType.Abut, JoinType.Abut };

        public LocationCurve(Curve curve)
        {
            Curve = curve;
        }

        public Curve Curve { get; set; }

        public ElementArray get_ElementsAtJoin(int end) => new ElementArray();

        public JoinType get_JoinType(int end) => _joinTypes[end];

        public override bool Move(XYZ translation)
        {
            Curve = Curve.CreateTransformed(Transform.CreateTranslation(translation));
            return true;
        }

        public void set_JoinType(int end, JoinType joinType) => _joinTypes[end] = joinType;
    }
}
