/*
 * Maps a model point onto the plane of a view. 3D views and view types that are not handled return
 * the point unchanged. Plan views get the Z of their top clip plane. Section views get the point
 * projected onto the crop box's local XY plane.
 */
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class ViewCoordinateTransformer : IViewCoordinateTransformer
{
    private Document _document;

    public XYZ TransformToView(XYZ point, View view)
    {
        // The document is stored on each call because GetPlaneElevation reads it.
        _document = view.Document;

        if (view is View3D)
        {
            return point;
        }

        if (view is ViewPlan plan)
        {
            return ProjectToView(point, plan);
        }

        if (view is ViewSection section)
        {
            return ProjectToView(point, section);
        }

        return point;
    }

    private XYZ ProjectToView(XYZ point, ViewSection section)
    {
        // The point goes into crop-box coordinates, its local Z is dropped, and it is mapped back
        // with the inverse of the inverse, which is the crop-box transform.
        Transform inverse = section.CropBox.Transform.Inverse;
        XYZ local = inverse.OfPoint(point);
        XYZ flat = new XYZ(local.X, local.Y, 0d);
        return inverse.Inverse.OfPoint(flat);
    }

    private XYZ ProjectToView(XYZ point, ViewPlan plan)
    {
        double elevation = GetPlaneElevation(plan);
        return new XYZ(point.X, point.Y, elevation);
    }

    private double GetPlaneElevation(ViewPlan plan)
    {
        PlanViewRange range = plan.GetViewRange();
        // The elevation is the top clip level's project elevation plus the top clip offset. For
        // example, a level at 10 with offset 4 gives 14. It is 0 when no level is found.
        Level level = _document.GetElement(range.GetLevelId(PlanViewPlane.TopClipPlane)) as Level;
        if (level == null)
        {
            return 0d;
        }

        double levelElevation = level.ProjectElevation;
        double offset = range.GetOffset(PlanViewPlane.TopClipPlane);
        return levelElevation + offset;
    }
}
