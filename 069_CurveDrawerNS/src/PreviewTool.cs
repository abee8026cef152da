/*
 * Preview shape whose constructor hides dimensions and trackers, with an opaque magenta default
 * colour and a public list of curves to preview.
 */
#region Namespaces

using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Color = System.Windows.Media.Color;

#endregion

internal sealed class PreviewTool : CurveShapeBase
{
   private Color _color = new() { A = 255, R = 255, G = 0, B = 255 };
   public IList<Curve> previewCurves = new List<Curve>();

   public PreviewTool( UIApplication uiApplication ) : base(uiApplication)
   {
      SetDimensionVisible(false);
      SetTrackerVisible(false);
   }
}
