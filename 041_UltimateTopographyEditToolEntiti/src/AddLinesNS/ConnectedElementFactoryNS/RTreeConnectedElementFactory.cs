/*
 * Given a picked reference on an imported drawing, finds the chain of open, bound curves joined
 * end to end with the picked curve. It returns the picked reference, plus the chain's references
 * when the chain holds more than one curve. Create reads the document from the shared current
 * state and gets the import's curves through the curves collector. It then maps the pick point
 * into the import's local space and seeds a depth-first walk from the curve nearest that point.
 * The R-tree field is rebuilt for the seed search and again for the walk, so those steps must run
 * in that order.
 */
using Autodesk.Revit.DB;
using RTree;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CurvesCollectorNS;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoryNS
{
  internal class RTreeConnectedElementFactory : IConnectedElementFactory
  {
    private readonly ICurrentState _currentState;
    private readonly ICurvesCollector _curvesCollector;

    /// <summary>
    /// Set on each Create call; the helpers read it, so they depend on Create running first.
    /// </summary>
    private Autodesk.Revit.DB.Document _doc;

    /// <summary>
    /// Holds all curves while the seed is found, then is replaced by an index without the seed for
    /// the walk; GetPossibleCurves queries whichever index is current.
    /// </summary>
    private RTree<Curve> _rTree;

    /// <summary>
    /// Padding added to every side of each bounding box, and the largest endpoint gap still counted
    /// as a connection.
    /// </summary>
    const double Tolerance = 0.1;

    public RTreeConnectedElementFactory(ICurrentState currentState, ICurvesCollector curvesCollector)
    {
      this._currentState = currentState;
      this._curvesCollector = curvesCollector;
    }

    public IList<List<Reference>> Create(Reference reference)
    {
      this._doc = this._currentState.Document;

      var importInstance = this._doc.GetElement(reference) as ImportInstance;
      // A pick that is not on an import gives an empty result, not even the picked reference.
      if (importInstance == null) { return new List<List<Reference>>(); }

      var group              = new List<List<Reference>> { new List<Reference> { reference } };
      var curves             = CollectAllCurves(importInstance);
      var point              = GetPoint(importInstance, reference);
      var connectedElements  = CollectAllConnected(curves, point);

      // The chain includes the seed curve, so a count of one means nothing else is joined and only
      // the picked-reference group is returned.
      if (connectedElements.Count > 1)
      {
        group.Add(connectedElements.Select(s => s.Reference).ToList());
      }

      // Curves with a null Reference are dropped, so a group can end up empty.
      return group.Select(s => s.Where(x => x != null).ToList()).ToList();
    }

    private XYZ GetPoint(ImportInstance importInstance, Reference reference)
    {
      // Inverting the import's total transform maps the global pick point into the import's own
      // coordinate space, where the curves are searched.
      var totalTransform   = importInstance.GetTotalTransform().Inverse;
      return totalTransform.OfPoint(reference.GlobalPoint);
    }

    private IList<Curve> CollectAllCurves(ImportInstance importInstance)
    {
      var options        = new Options { View = this._doc.ActiveView, ComputeReferences = true };
      var geometry       = importInstance.get_Geometry(options);
      // ToHashSet removes duplicates, as defined by Curve equality, before indexing.
      var curves         = this._curvesCollector.CollectCurves(geometry).ToHashSet().ToList();
      return curves;
    }

    private IList<Curve> CollectAllConnected(IList<Curve> curves, XYZ point)
    {
      if (!curves.Any()) { return new List<Curve>(); }

      var chain        = new List<Curve>(curves);
      // A point at (10, 5, 0) gives a box of x 9.9 to 10.1, y 4.9 to 5.1 and z -0.1 to 0.1.
      var rectangle    = GetRectangleFromPoints(new List<XYZ> { point });

      this._rTree      = CollectRTree(curves.ToList());

      // Takes the entries that intersect or are contained by the box, and the one with the
      // smallest Distance to the point wins. If several tie, the first one in the list is used.
      var firstCurve   = this._rTree
                             .Intersects(rectangle)
                             .Union(this._rTree.Contains(rectangle))
                             .ToList()
                             .OrderBy(x => x.Distance(point))
                             .FirstOrDefault();

      if (firstCurve == null) { return new List<Curve>(); }

      var allOtherCurves    = chain.Except(new List<Curve> { firstCurve }).ToList();
      return FindConnectedCurve(firstCurve, allOtherCurves).ToList();
    }

    private IList<Curve> FindConnectedCurve(Curve mainCurve, IList<Curve> curveList)
    {
      var stack       = new Stack<Curve>();
      var chain       = new HashSet<Curve>();

      stack.Push(mainCurve);
      // The seed is added before the loop, so it stays in the result even if it is closed or
      // unbound.
      chain.Add(mainCurve);

      this._rTree        = CollectRTree(curveList.ToList());

      while (stack.Count > 0)
      {
        var currentCurve      = stack.Pop();
        // Closed or unbound curves have no usable endpoints, so they are neither extended nor
        // added.
        if (!currentCurve.IsBound || currentCurve.IsClosed) { continue; }
        chain.Add(currentCurve);

        var tesselation       = currentCurve.Tessellate();
        // The box spans the whole tessellated curve, not only its ends, so it fetches broadly; the
        // endpoint tests below then narrow the candidates.
        var curveEndRectangle = GetRectangleFromPoints(tesselation);
        var curves            = GetPossibleCurves(curveEndRectangle)
                                    .Except(new List<Curve> { currentCurve })
                                    .Where(x => x.IsClosed == false)
                                  .ToList()
                                    .Where(possibleConnectedCurve =>
                                    {
                                      if (!possibleConnectedCurve.IsBound) { return false; }

                                      // If the current curve ends at (5, 0, 0), a candidate
                                      // starting at (5.05, 0, 0) is 0.05 away, which is below 0.1,
                                      // so it counts as joined.
                                      if (possibleConnectedCurve.GetEndPoint(0).DistanceTo(currentCurve.GetEndPoint(0)) < Tolerance) { return true; }

                                      if (possibleConnectedCurve.GetEndPoint(0).DistanceTo(currentCurve.GetEndPoint(1)) < Tolerance) { return true; }

                                      if (possibleConnectedCurve.GetEndPoint(1).DistanceTo(currentCurve.GetEndPoint(0)) < Tolerance) { return true; }

                                      return possibleConnectedCurve.GetEndPoint(1).DistanceTo(currentCurve.GetEndPoint(1)) < Tolerance;
                                    })
                                    .Where(x => chain.Contains(x) == false)
                                  .ToList();

        foreach (var curve in curves) { stack.Push(curve); }
      }

      return chain.ToList();
    }

    private RTree<Curve> CollectRTree(IList<Curve> curves)
    {
      var tree = new RTree<Curve>();

      foreach (var curve in curves)
      {
        var rectangle = GetRectangleFromCurve(curve);
        tree.Add(rectangle, curve);
      }

      return tree;
    }

    private Rectangle GetRectangleFromCurve(Curve curve)
    {
      var points     = curve.Tessellate();
      var rectangle  = GetRectangleFromPoints(points);
      return rectangle;
    }

    private IList<Curve> GetPossibleCurves(Rectangle endRectangle) { return this._rTree.Intersects(endRectangle).ToList(); }
    private Rectangle GetRectangleFromPoints(IList<XYZ> points)
    {
      var minX         = points.Min(x => x.X) - Tolerance;
      var maxX         = points.Max(x => x.X) + Tolerance;

      var minY         = points.Min(x => x.Y) - Tolerance;
      var maxY         = points.Max(x => x.Y) + Tolerance;

      var minZ         = points.Min(x => x.Z) - Tolerance;
      var maxZ         = points.Max(x => x.Z) + Tolerance;

      // The arguments go in the order x1, y1, x2, y2, z1, z2, each cast to float.
      var rectangle    = new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);

      return rectangle;
    }
  }
}
