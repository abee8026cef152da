// Stand-in for the host (Revit API): a model line.
namespace Autodesk.Revit.DB
{
    public class ModelCurve : CurveElement
    {
        /// <summary>The line becomes a reference line (it keeps its geometry).</summary>
        public void ChangeToReferenceLine() => IsReferenceLine = true;

        private FamilyElementVisibility _visibility = new FamilyElementVisibility();

        public FamilyElementVisibility GetVisibility() => _visibility;

        public void SetVisibility(FamilyElementVisibility visibility) => _visibility = visibility;

        /// <summary>Stand-in only: whether the line was made a reference line.</summary>
        public bool IsReferenceLine { get; private set; }
    }
}
