// Stand-in for the host (Revit API): a named placement point of a family instance.
namespace Autodesk.Revit.DB
{
    public class FamilyPointPlacementReference
    {
        internal FamilyPointPlacementReference(string name, XYZ point)
        {
            Name = name;
            _point = point;
        }

        private readonly XYZ _point;

        public XYZ GetPointElementReference() => _point;

        public string Name { get; }
    }
}
