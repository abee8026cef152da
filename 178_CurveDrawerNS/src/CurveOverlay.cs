/*
 * Draws a colored copy of a set of curves that cannot be clicked. The constructor hides the
 * handles and the tool. Each Regenerate resamples the given curves and replaces the curve model's
 * geometry, color and hit-test setting. SetColor only takes effect at the next Regenerate.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Color = System.Windows.Media.Color;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

sealed class CurveOverlay : CurveShape
{
    /// <summary>
    /// The default drawing color is fully opaque, with red and blue at maximum and no green.
    /// </summary>
    private Color color = new Color
    {
        A = byte.MaxValue,
        R = byte.MaxValue,
        G = 0,
        B = byte.MaxValue,
    };

    public IList<Curve> Curves2 = new List<Curve>();

    public CurveOverlay(UIApplication uiapp) : base(uiapp)
    {
        this.SetHandleVisible(false);
        this.SetToolVisible(false);
    }

    public void SetColor(Color color)
    {
        this.color = color;
    }


    public override void Regenerate(IList<Curve> curveOnFace, double? projectScale)
    {
        this.Curves2 = curveOnFace;
        // An empty list first clears any existing geometry, and the build below still runs on the
        // empty sample.
        if(curveOnFace.Any()==false)
        {
            this.CurveModel?.Geometry?.ClearAllGeometryData();
        }
        // The scale falls back to 1 model unit per pixel when the scaler reports none.
        var scale = this.Scaler.GetModelUnitsPerPixel().GetValueOrDefault(1);
        var resampled = this.offsetter.Sample(curveOnFace, scale * this.DetailLevel, this.GetTool().GetItems().Select(x => x.GetCenterPoint()).Where(x => x != null).ToList());
        var geo = this.Builder.BuildGeometry(resampled, GeometryKind.Point, this.Scaler.GetModelUnitsPerPixel().GetValueOrDefault(1));
        this.CurveModel.Geometry = geo;
        this.CurveModel.Color = this.color;
        // Hit testing is off, so the overlay never takes clicks meant for the elements beneath it.
        this.CurveModel.IsHitTestVisible = false;
    }
}
