// Stand-in for the host (Revit API): a plan view with its view range.
namespace Autodesk.Revit.DB
{
    public class ViewPlan : View
    {
        private PlanViewRange _viewRange = new PlanViewRange();

        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            double elevation = (document.GetElement(levelId) as Level)?.ProjectElevation ?? 0;
            var view = document.AddElement(new ViewPlan { GenLevelId = levelId });
            view.SketchPlane = SketchPlane.Create(document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, elevation)));
            return view;
        }

        public Level GenLevel => Document?.GetElement(GenLevelId) as Level;

        public ElementId GenLevelId { get; private set; }

        public ViewCropRegionShapeManager GetCropRegionShapeManager() => new ViewCropRegionShapeManager(this);

        /// <summary>A copy: a change reaches the view only through SetViewRange.</summary>
        public PlanViewRange GetViewRange() => _viewRange.Copy();

        public void SetViewRange(PlanViewRange newViewRange) => _viewRange = newViewRange.Copy();
    }
}
