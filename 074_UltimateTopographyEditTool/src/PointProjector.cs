/*
 * Moves a point onto the working plane of a view. In 3D views and unknown view types the point is
 * returned unchanged. In plans Z becomes the cut-plane elevation, and in sections the point is
 * flattened onto the crop box plane. The document is taken from the view on each call and is
 * needed by GetCutPlaneElevation.
 */
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PointProjector : IPointProjector
{
    private Document document;


    public PointProjector()
    {
    }


    public XYZ ProjectPoint(XYZ point, View view)
    {
        document = view.Document;
        switch (view)
        {
            case View3D _:
                return point;
            case ViewPlan plan:
                return ProjectToPlan(point, plan);
            case ViewSection section:
                return ProjectToSection(point, section);
            default:
                return point;
        }
    }


    private XYZ ProjectToSection(XYZ point, ViewSection section)
    {
        // The inverse of the crop box transform gives view-local coordinates, where Z is depth.
        // Zeroing Z and mapping back puts the point on the crop box's Z = 0 plane.
        Transform toView = section.CropBox.Transform.Inverse;
        XYZ local = toView.OfPoint(point);
        var flattened = new XYZ(local.X, local.Y, 0);
        return toView.Inverse.OfPoint(flattened);
    }


    private XYZ ProjectToPlan(XYZ point, ViewPlan plan)
    {
        var elevation = GetCutPlaneElevation(plan);
        return new XYZ(point.X, point.Y, elevation);
    }


    private double GetCutPlaneElevation(ViewPlan plan)
    {
        PlanViewRange range = plan.GetViewRange();
        // If no level is found for the cut plane, the elevation falls back to 0.0.
        if (!(document.GetElement(range.GetLevelId(PlanViewPlane.CutPlane)) is Level level))
            return 0.0;
        double levelElevation = level.ProjectElevation;
        double offset = range.GetOffset(PlanViewPlane.CutPlane);
        // Example: a level at 10.0 with a cut offset of 4.0 gives Z = 14.0.
        return levelElevation + offset;
    }
}
