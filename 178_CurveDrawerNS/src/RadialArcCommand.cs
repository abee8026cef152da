/*
 * Shows an editable arc or circle with a radius dimension. The constructor creates the dimension
 * graphic and three hover handles for the start, the end and an inner point. Each Regenerate
 * repositions them from the first Arc in the input: open arcs get all three handles, and closed
 * ones keep only the inner handle. The curve model is rebuilt from a resampled copy of the curves,
 * and the handle model shows a full circle with the same center and radius.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

sealed class RadialArcCommand : CurveShape
{
    private readonly CurveDimensionGraphic cross3d;
    private readonly HoverBillboard pLeft;
    private readonly HoverBillboard pRight;
    private readonly HoverBillboard pArc;

    public RadialArcCommand(UIApplication uiapp) : base(uiapp)
    {
        this.cross3d = this.Options.Create(CurveKind.Radial, uiapp.MainWindowHandle);
        this.Controller.SetDefaultCamera(this.cross3d);
        this.pLeft = new HoverBillboard(DrawOptions.Left);
        this.pRight = new HoverBillboard(DrawOptions.Right);
        this.pArc = new HoverBillboard(DrawOptions.ExtraPointInside);
        this.GetTool().Add(this.pLeft);
        this.GetTool().Add(this.pRight);
        this.GetTool().Add(this.pArc);
        this.Styler.Draw(this.HandleModel, CurveDrawerNS.Misc.LineStyle.Dimension);
    }

    public override void Regenerate(IList<Curve> curves, double? thickness)
    {
        // The list is stored even when it holds no Arc and nothing else is updated.
        this.Curves = curves;
        Arc firstOrDefault = curves.OfType<Arc>().FirstOrDefault();
        if (firstOrDefault == null)
        {
            return;
        }
        if (!CurveExtensions.IsClosedCurve(firstOrDefault))
        {
            // The end handles come back with the middle handle's visibility, so a hidden tool stays
            // hidden.
            var shown = this.pArc.IsVisible() ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            this.pLeft.SetVisibility(shown);
            this.pRight.SetVisibility(shown);
            this.pLeft.IsActive = true;
            this.pRight.IsActive = true;
            this.pLeft.SetCenter(firstOrDefault.GetEndPoint(0).ToVector3());
            this.pRight.SetCenter(firstOrDefault.GetEndPoint(1).ToVector3());
            // Places the inner handle at a quarter of the parameter range; for example, parameters
            // 0 to π give π/4.
            double num = firstOrDefault.GetEndParameter(0) + (firstOrDefault.GetEndParameter(1) - firstOrDefault.GetEndParameter(0)) * 0.25;
            XYZ p4 = firstOrDefault.Evaluate(num, false);
            this.pArc.SetCenter(p4.ToVector3());
        }
        else
        {
            this.pLeft.SetVisibility(System.Windows.Visibility.Hidden);
            this.pRight.SetVisibility(System.Windows.Visibility.Hidden);
            this.pLeft.IsActive = false;
            this.pRight.IsActive = false;
            // A closed arc has no end points to drag, so the inner handle sits on the circle along
            // the arc's Y direction.
            XYZ ans = firstOrDefault.Center + firstOrDefault.YDirection * firstOrDefault.Radius;
            this.pArc.SetCenter(ans.ToVector3());
        }

        // A null thickness counts as 0.
        double d = thickness.GetValueOrDefault();
        XYZ p3 = firstOrDefault.Tessellate().FirstOrDefault<XYZ>();
        // Distance from the center to the first tessellated point, which is the radius for an arc,
        // minus the thickness; for example, radius 10 and thickness 2 give 8.
        double distance = firstOrDefault.Center.DistanceTo(p3) - d;
        XYZ pcenterOuter = firstOrDefault.Center + firstOrDefault.XDirection * distance;
        this.cross3d.SetPoints(firstOrDefault.Center, pcenterOuter);
        double internalScaleFactor = this.Scaler.GetModelUnitsPerPixel().GetValueOrDefault(1);
        // The sampler receives the curves plus the handle centers (null centers dropped) and the
        // dimension's outer end point.
        IList<Curve> resampled = this.offsetter.Sample(curves, internalScaleFactor * this.DetailLevel, this.GetTool().GetItems().Select(x => x.GetCenterPoint()).Where(x => x != null).Append(pcenterOuter).ToList());
        this.CurveModel.Geometry = this.Builder.BuildGeometry(resampled, GeometryKind.Point, 1);
        this.ShowSketchedArc(firstOrDefault, internalScaleFactor);
    }

    /// <summary>
    /// Draws a full circle, angles 0 to 2π in the XY basis, as line geometry in the handle model.
    /// Radii above 29999 are skipped, and any exception from creating or building is swallowed, so
    /// the previous geometry stays in place.
    /// </summary>
    private void ShowSketchedArc(Arc arc, double scale)
    {
        try
        {
            if (arc.Radius > 29999)
            {
                return;
            }
            Arc arcDimension = Arc.Create(arc.Center, arc.Radius, 0,
                6.283185307179586, XYZ.BasisX, XYZ.BasisY);
            this.HandleModel.Geometry = this.Builder.BuildGeometry(new List<Curve>
            {
                arcDimension
            }, GeometryKind.Line, scale);
        }
        catch (Exception)
        {
        }
    }
}
