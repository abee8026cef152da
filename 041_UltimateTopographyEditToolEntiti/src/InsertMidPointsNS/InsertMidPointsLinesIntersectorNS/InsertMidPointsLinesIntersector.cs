/*
 * Finds where a curve crosses a set of flat topography lines and returns the crossings as
 * normalized positions along that curve. The curve is flattened first, and an empty list comes
 * back when no topography exists or flattening yields null. An R-tree of the lines' bounding
 * rectangles narrows the candidates, and only those lines are intersected exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsLinesIntersectorNS
{
  internal class InsertMidPointsLinesIntersector : IInsertMidPointsLinesIntersector
  {
    private readonly IRTreeXYZComparer _comparer;

    private readonly IRectangleCreator _rectangleCreator;

    private readonly ITopoManager _topoManager;

    public InsertMidPointsLinesIntersector(IRTreeXYZComparer comparer,
      IRectangleCreator rectangleCreator, ITopoManager topoManager)
    {
      _comparer = comparer;
      _rectangleCreator = rectangleCreator;
      _topoManager = topoManager;
    }

    public IList<double> GetIntersectionPoints(IList<Curve> flatTopoLines,
      Curve curve)
    {
      if (!_topoManager.IsTopoExist())
        return new List<double>();

      var flatCurve = curve.FlatCurve();
      return flatCurve == null
        ? new List<double>()
        : GetIntersectionParameters(flatCurve, flatTopoLines);
    }

    /// <summary>
    /// Функция получения параметров пересечения осевой (или её части) с подосновой.
    /// </summary>
    private IList<double> GetIntersectionParameters(Curve mainCurve, IList<Curve> curves)
    {
      var pParam = 0D;
      var param = 0D;

      var tree = new RTree<Curve>();
      foreach (var curve in curves) 
        tree.Add(_rectangleCreator.GetRectangle(curve), curve);

      var rect = _rectangleCreator.GetRectangle(mainCurve);
      // Lines whose rectangles intersect or lie inside the main curve's rectangle become
      // candidates, and Union drops any line returned by both queries.
      var list = tree.Intersects(rect).Union(tree.Contains(rect)).ToList();

      var retval = new List<double>();
      foreach (var curve in list)
      {
        var setComparison = mainCurve.Intersect(curve, out var intersectionResult);

        // Only Overlap results, meaning the curves cross, are kept.
        if (!setComparison.Equals(SetComparisonResult.Overlap))
          continue;

        if (intersectionResult == null) continue;
        for (var i = 0; i < intersectionResult.Size; i++)
        {
          var pt = intersectionResult[i].XYZPoint;

          // Projecting the point back onto the main curve gives that curve's own parameter, not
          // the other line's.
          var projectionResult = mainCurve.Project(pt);
          param = projectionResult.Parameter;

          // Normalizing maps the start to 0 and the end to 1, so a crossing at the curve's
          // midpoint becomes 0.5.
          pParam = mainCurve.ComputeNormalizedParameter(param);

          retval.Add(pParam);
        }
      }

      // Values are sorted ascending; a point shared by two lines appears twice.
      return retval.OrderBy(x => x).ToList();
    }
  }
}
