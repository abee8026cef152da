/*
 * Selection filter that accepts every element and every reference and uses reference checks to
 * preview a polyline. Each new point is appended to the stored points, a curve is built from that
 * list with the chosen curve type, and the result is shown through the optional callback.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Misc;

#endregion

internal sealed class PolylinePickFilter : ISelectionFilter
{
   private readonly Document _document;
   private XYZ? _lastPoint;
   private IList<XYZ> _points;
   private readonly EnvCurveType _curveType;
   private Action<IList<Curve>, double?>? _showCurve;

   public PolylinePickFilter( UIApplication uiApplication, EnvCurveType curveType )
   {
      _lastPoint = null;
      _curveType = curveType;
   }

   public bool AllowElement( Element element )
   {
      return true;
   }

   public bool AllowReference( Reference reference, XYZ position )
   {
      XYZ point = reference.GlobalPoint;

      // A point closer than 0.0032808398950131233 to the last handled point is skipped, so the
      // curve is not rebuilt; the reference is still accepted.
      if (_lastPoint is not null && point.DistanceTo(_lastPoint) < 0.0032808398950131233) return true;

      _lastPoint = point;

      // LINQ Append returns a new sequence, so _points itself is not extended by this call.
      Curve curve = new EnvCurveListBuilder(_points.Append(point).ToList(), _curveType).Build();

      _showCurve?.Invoke(new List<Curve>() { curve }, null);

      return true;
   }
}
