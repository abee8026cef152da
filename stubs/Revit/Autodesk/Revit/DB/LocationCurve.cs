// Stand-in for the host (Revit API): the location of an element drawn along a curve.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class LocationCurve : Location
    {
        private readonly Dictionary<int, ElementArray> _joins = new Dictionary<int, ElementArray>();
        private readonly JoinType[] _joinTypes = { JoinType.Abut, JoinType.Abut };

        public LocationCurve(Curve curve)
        {
            Curve = curve;
        }

        public Curve Curve { get; set; }

        public override bool Move(XYZ translation)
        {
            Curve = Curve.CreateTransformed(Transform.CreateTranslation(translation));
            return true;
        }

        public ElementArray get_ElementsAtJoin(int end) => _joins.TryGetValue(end, out var elements) ? elements : new ElementArray();

        public JoinType get_JoinType(int end) => _joinTypes[end];

        public void set_ElementsAtJoin(int end, ElementArray elements) => _joins[end] = elements;

        public void set_JoinType(int end, JoinType joinType) => _joinTypes[end] = joinType;
    }
}
