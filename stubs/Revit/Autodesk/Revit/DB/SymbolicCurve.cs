// Stand-in for the host (Revit API): a symbolic line of a family, drawn on its sketch plane.
namespace Autodesk.Revit.DB
{
    public class SymbolicCurve : CurveElement
    {
        private FamilyElementVisibility _visibility = new FamilyElementVisibility();

        public FamilyElementVisibility GetVisibility() => _visibility;

        public void SetVisibility(FamilyElementVisibility visibility) => _visibility = visibility;
    }
}
