/*
 * Drops near-duplicate points using an R-tree and keeps that tree for later nearest-point queries.
 * InitialiseAndDistinct must run before Nearest, because it creates the tree and sets flat mode.
 * Each point gets a box of ±tolerance, and it is kept only if no stored point among the
 * overlapping boxes is closer than tolerance. In flat mode that distance uses X and Y only. The
 * first occurrence wins and the input order is preserved.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using RTree;

namespace InsertCivilData.Entities.RTreeXYZComparerNS;

public class RTreeXYZComparer : IRTreeXYZComparer
{
    private bool _isFlat;
    private RTree<XYZ> _tree;

    public RTreeXYZComparer()
    {
    }

    public List<XYZ> InitialiseAndDistinct(List<XYZ> points, double tolerance, bool isFlat)
    {
        _isFlat = isFlat;

        List<XYZ> result = new();
            
        _tree = new RTree<XYZ>();

        for (int i = 0; i < points.Count; i++)
        {
            XYZ point = points[i];

            Rectangle rect = FromPoint(point, tolerance);

            // With tolerance 0.1, points (0,0,0) then (0.05,0,0): the second box overlaps the
            // first and the distance 0.05 < 0.1, so the second point is dropped.
            bool isThePointClose = _tree.Intersects(rect).Any(x => IsClose (x, point, isFlat, tolerance));

            if (isThePointClose == false)
            {
                _tree.Add(rect, point);
                result.Add(point);
            }
        }

        return result;
    }
        
    private bool IsClose(XYZ firstPoint, XYZ secondPoint, bool isFlat, double tolerance)
    {
        var firstReducedPpoint = isFlat ? SetElevation(firstPoint) : firstPoint;
        var secondReducedPpoint = isFlat ? SetElevation(secondPoint) : secondPoint;

        var distance = firstReducedPpoint.DistanceTo(secondReducedPpoint);
        return distance < tolerance;
    }

    private XYZ SetElevation(XYZ firstPoint)
    {
        return new XYZ(firstPoint.X, firstPoint.Y,0);            
    }

    /// <summary>
    /// Returns null when no stored point's box overlaps. Otherwise it returns the candidate with
    /// the smallest full 3D distance, even in flat mode. A box candidate can lie up to tolerance·√2
    /// away in XY.
    /// </summary>
    public XYZ Nearest(XYZ point, double tolerance)
    {
        Rectangle rect = FromPoint(point, tolerance);
        var collectionOfPoints = _tree.Intersects(rect);
        if (collectionOfPoints.Any() == false)
            return null;

        return collectionOfPoints.OrderBy(x => x.DistanceTo(point)).First();
    }

    /// <summary>
    /// Coordinates are narrowed to float. In flat mode every box spans Z from 0 to 1, so all boxes
    /// overlap in Z and only X and Y decide intersection.
    /// </summary>
    private Rectangle FromPoint(XYZ point, double tolerance)
    {
        return new Rectangle(
            (float)(point.X - tolerance), 
            (float)(point.Y - tolerance),
            (float)(point.X + tolerance), 
            (float)(point.Y + tolerance),
                
            _isFlat?0: (float)(point.Z - tolerance),
            _isFlat?1: (float)(point.Z + tolerance));
    }
}
