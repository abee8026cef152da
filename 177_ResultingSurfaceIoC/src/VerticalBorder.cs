/*
 * Builds a flat four-corner piece of surface from the edges of two triangles or from given
 * corners, and cuts it into narrower pieces where other pieces' lines cross it. Each constructor
 * stores the corners and then runs FillParameters, which derives a frame in the plane, the
 * outline, two corner-to-corner lines, in-plane extents, a padded box and a fresh id. Callers pass
 * neighbours to Intersect(IVerticalBorder), which collects crossing points, and only then call
 * GetVerticalBordersAfterSplit, which turns those points into parameters along BottomLine and
 * builds one piece per interval. Intersect(IRevitLine) separately finds where a line passes
 * through the plane within its extents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using Rectangle = RTree.Rectangle;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <inheritdoc />
/// <summary>Класс треугольника</summary>
internal sealed partial class VerticalBorder : IVerticalBorder
{
    /// <summary>
    /// Crossing points gathered by Intersect(IVerticalBorder) and read only when splitting;
    /// FillParameters starts it empty, so each piece made by a split has none.
    /// </summary>
    private IList<EnvPoint> _intersections;

    /// <summary>
    /// Frame with origin at Points[0], X toward Points[1] and Z normal to the plane; null when
    /// there are fewer than three corners or the first three are collinear.
    /// </summary>
    public EnvTransform Transform { private set; get; }

    /// <summary>
    /// Left, Right, Bottom and Top are the smallest and largest X and Y of the corners in
    /// Transform's frame, so they bound the piece as a rectangle in its plane.
    /// </summary>
    public double Left { private set; get; }

    public double Right { private set; get; }

    public double Top { private set; get; }

    public double Bottom { private set; get; }

    public EnvPoint Center { private set; get; }

    /// <inheritdoc />
    public uint Id { private set; get; }

    public EnvTransform TransformInversed { private set; get; }

    public IList<IRevitLine> Borders { private set; get; }

    public IRevitLine BottomLine { private set; get; }

    public IRevitLine TopLine { private set; get; }

    public IList<EnvPoint> Points { get; }

    public ElementId HostElementId { get; set; }

    /// <summary>
    /// World-space box padded by 0.001 on every side, in floats, for the RTree index.
    /// </summary>
    public Rectangle Rectangle { private set; get; }

    /// <summary>Конструктор</summary>
    /// <param name="triangleLeft">Левый треугольник.</param>
    /// <param name="triangleRight">Правый треугольник.</param>
    public VerticalBorder(
        ITriangle triangleLeft,
        ITriangle triangleRight)
    {
        Points = GetBorderPoints(triangleLeft, triangleRight);
        // FillParameters reads Points, so they must be set first.
        FillParameters();
        // Set after FillParameters; the corner-list constructor leaves it to the caller, as
        // GetVerticalBorders does through an initializer.
        HostElementId = triangleLeft.HostElementId;
    }

    /// <summary>
    /// The border's frame (in its plane, X along the first edge), its extent in that frame, outline, lines
    /// (the top one running as the bottom one), box and id; no intersections yet.
    /// </summary>
    private void FillParameters()
    {
        _intersections = new List<EnvPoint>();
        Transform = GetTransform();
        TransformInversed = Transform?.Inverse;
        Borders = GetBorders();
        TopLine = GetTopLine();
        // GetBottomLine orients its result against BottomLine.Direction, so BottomLine must
        // already hold the top line here; both lines then run the same way.
        BottomLine = TopLine;
        BottomLine = GetBottomLine();
        // Corners in the local frame: X and Y lie in the plane, Z is the offset from it.
        List<EnvPoint> local = Points.Select(x => TransformInversed.OfPoint(x)).ToList();
        Left = local.Min(x => x.X);
        Right = local.Max(x => x.X);
        Bottom = local.Min(x => x.Y);
        Top = local.Max(x => x.Y);
        Center = GetCenter();
        Rectangle = GetRectangle();
        // Each call draws a new id, so split pieces never reuse the parent's id.
        Id = DependencyContainer.GetCounter().GetCounter(CounterType.Face);
    }

    public VerticalBorder(IList<EnvPoint> points)
    {
        Points = points;
        FillParameters();
    }

    public void Intersect(IVerticalBorder border)
    {
        // if border is merged or parallel
        EnvPoint intersectedPointBottom = BottomLine.Intersect(border.BottomLine);
        // A null result, from lines that are parallel or merged, adds nothing.
        if (intersectedPointBottom == null)
            return;

        _intersections.Add(intersectedPointBottom);
    }

    public IList<IVerticalBorder> GetVerticalBordersAfterSplit()
    {
        // With no crossings the piece itself is the sole result.
        if (!_intersections.Any())
            return new List<IVerticalBorder>
            {
                this
            };

        IList<double> borderParameters = GetBorderParameters();
        return GetVerticalBorders(borderParameters);
    }

    public EnvPoint Intersect(IRevitLine verticalLine)
    {
        // Both ends of the line in the local frame, where Z is the signed distance from the plane.
        List<EnvPoint> pnts = Enumerable.Range(0, 2)
            .Select(verticalLine.GetEndPoint)
            .Select(x => Transform.Inverse.OfPoint(x))
            .OrderBy(TriangleComparer.GetLengthByZAxisInsideTriangles)
            .ToList();

        if (pnts.All(TriangleComparer.IsPointUpside) || pnts.All(TriangleComparer.IsPointUnderGround))
            return null;

        // Ends at nearly equal offsets (under 0.001) mean the line runs parallel to the plane and
        // never crosses it.
        if (Math.Abs(pnts[1].Z - pnts[0].Z) < 0.001)
            return null;

        // Fraction of the way from pnts[0] to pnts[1] where Z reaches 0; for Z values -1 and 3 it
        // is 1/4.
        double parameterInNewCs = (0 - pnts[0].Z) / (pnts[1].Z - pnts[0].Z);
        // Equal to pnts[0] + (pnts[1] - pnts[0]) * parameterInNewCs, so the point lies on the
        // plane.
        EnvPoint pnt = pnts[0] + (pnts[1] - pnts[0]).Normalize() * pnts[0].DistanceTo(pnts[1]) * parameterInNewCs;

        const double intersectDelta = 0.0001;
        // The hit is checked against the in-plane rectangle Left..Right, Bottom..Top widened by
        // 0.0001, not against the exact outline.
        if (pnt.X < Left - intersectDelta || pnt.X > Right + intersectDelta)
            return null;

        if (pnt.Y < Bottom - intersectDelta || pnt.Y > Top + intersectDelta)
            return null;

        return Transform.OfPoint(pnt);
    }

    private EnvTransform GetTransform()
    {
        if (Points == null)
            return null;
        if (Points.Count < 3)
            return null;

        EnvTransform cs = EnvTransform.Identity;
        cs.Origin = Points[0];
        cs.BasisX = (Points[1] - Points[0]).Normalize();
        EnvPoint basisY = (Points[2] - Points[0]).Normalize();
        // Normal from the first two edges at Points[0]; zero length when the first three corners
        // are collinear.
        cs.BasisZ = cs.BasisX.CrossProduct(basisY).Normalize();
        if (cs.BasisZ.IsZeroLength()) 
            return null;

        // Recomputed from Z and X so the three axes are mutually perpendicular even when the
        // corners do not meet at a right angle.
        cs.BasisY = cs.BasisZ.CrossProduct(cs.BasisX).Normalize();
        return cs;
    }

    private IList<IVerticalBorder> GetVerticalBorders(IList<double> borderParameters)
    {
        var borders = new List<IVerticalBorder>();
        // Each pair of neighbouring parameters gives one piece, so n parameters give n-1 pieces.
        for (var i = 0; i < borderParameters.Count - 1; i++)
        {
            var iNext = i + 1;
            double left = borderParameters[i];
            double right = borderParameters[iNext];

            // The same parameters are evaluated on both lines, which lines up because
            // GetBottomLine gave them the same direction.
            EnvPoint p1 = BottomLine.Evaluate( left, false);
            EnvPoint p2 = BottomLine.Evaluate( right, false);
            EnvPoint p3 = TopLine.Evaluate(right, false);
            EnvPoint p4 = TopLine.Evaluate(left, false);

            // Two points on BottomLine, then two on TopLine in reverse, so the corners go round
            // the outline and the new frame's origin and X axis lie along BottomLine.
            var smallTriangle = new VerticalBorder(new List<EnvPoint>
            {
                p1, p2, p3, p4
            })
            {
                HostElementId = HostElementId
            };
            borders.Add(smallTriangle);
        }

        return borders;
    }

    private IList<double> GetBorderParameters()
    {
        var border = new List<double>();
        //точка пересечения указанного вертикального ребра треугольника с секущей вертикальной плоскостью
        border.Add(0);
        // Line start (0) and end parameter bound the split; crossing points add their projected
        // parameters in between.
        double nextValue = BottomLine.GetEndParameter(1);
        border.Add(nextValue);

        //брать все остальные параметры, пересекающие нижнее ребро призмы треугольника
        List<double> pnts = _intersections
            .Select(BottomLine.Project)
            .Select(x => x.Item2)
            .ToList();

        List<double> borderParametersWithoutSorting = border.Concat(pnts).ToList();
        // Sorted, then values within 1e-05 of one another merge.
        List<double> borderParameters = borderParametersWithoutSorting
            .OrderBy(x => x)
            .Distinct(new ToleranceComparer(1e-05))
            .ToList();

        return GetFilteredBorderParameters(borderParameters);
    }

    private IList<double> GetFilteredBorderParameters(List<double> parameters)
    {
        // Drops a sliver at either end: for 0, 0.0003, 2.0 the leading 0 goes and the first piece
        // starts at 0.0003; for 0, 1.9998, 2.0 the trailing 2.0 goes.
        if (parameters[1] - parameters[0] < 0.0005)
            parameters.RemoveAt(0);

        if (parameters.Last() - parameters[parameters.Count - 2] < 0.0005)
            parameters.RemoveAt(parameters.Count - 1);

        return parameters;
    }

    private IList<IRevitLine> GetBorders()
    {
        var generatedLines = new List<IRevitLine>();
        for (int i = 0; i < Points.Count; i++)
        {
            EnvPoint pnt1 = Points[i];
            // The last corner joins back to the first, so n corners give n closed edges.
            int nextIndex = i == Points.Count - 1 ? 0 : i + 1;
            EnvPoint pnt2 = Points[nextIndex];
            var line = new EnvLine(pnt1, pnt2);

            generatedLines.Add(line);
        }

        return generatedLines;
    }

    private double GetBottomZ()
    {
        return Points
            .Select(x => Transform.Inverse.OfPoint(x))
            .Select(x => x.Z)
            .OrderBy(x => x)
            .LastOrDefault();
    }

    private double GetLowerZ()
    {
        return Points
            .Select(x => Transform.Inverse.OfPoint(x))
            .Select(x => x.Z)
            .OrderBy(x => x)
            .FirstOrDefault();
    }

    private double GetTopZ()
    {
        return Points
            .Select(x => Transform.Inverse.OfPoint(x))
            .Select(x => x.Z)
            .OrderBy(x => x)
            .LastOrDefault();
    }

    private double GetHigherZ()
    {
        return Points
            .Select(x => Transform.Inverse.OfPoint(x))
            .Select(x => x.Z)
            .OrderBy(x => x)
            .FirstOrDefault();
    }

    private EnvPoint GetCenter()
    {
        // Midpoint of the diagonal from the first to the third corner.
        return 0.5 * (Points[0] + Points[2]);
    }

    private IRevitLine GetBottomLine()
    {
        var maxZ = Points.Max(TriangleComparer.GetZAxis);
        // Picks the two points at the highest Z; at least two must match within Constants.Epsilon or
        // indexing fails.
        List<EnvPoint> highPnts = Points.Where(x => x.Z.IsEqualTo(maxZ, Constants.Epsilon)).ToList();

        IRevitLine line = DependencyContainer.RevitLineCreator.CreateLine(highPnts[0], highPnts[1]);

        // Reversed when it does not run like the line currently in BottomLine, which
        // FillParameters set to the top line.
        if (!line.Direction.IsAlmostEqualTo(BottomLine.Direction))
            return line.CreateReversed();

        return line;
    }

    private IRevitLine GetTopLine()
    {
        var minZ = Points.Min(TriangleComparer.GetZAxis);
        // Corners at the lowest Z within Constants.Epsilon; at least two are needed for the line.
        List<EnvPoint> lowestPnts = Points.Where(x => x.Z.IsEqualTo(minZ, Constants.Epsilon)).ToList();

        return DependencyContainer.RevitLineCreator.CreateLine(lowestPnts[0], lowestPnts[1]);
    }

    private Rectangle GetRectangle()
    {
        return GetRectangle(Points);
    }

    private IList<EnvPoint> GetBorderPoints(
        ITriangle triangleLeft,
        ITriangle triangleRight)
    {
        // Corners of the left triangle at the Z of its BottomLine's start point.
        List<EnvPoint> lowPntsLeftWall = triangleLeft.Points
            .Where(x =>
                x.Z.IsEqualTo(triangleLeft.BottomLine.GetEndPoint(0).Z, Constants.Epsilon))
            .ToList();

        List<EnvPoint> highPntsLeftWall = triangleLeft.Points
            .Where(x =>
                x.Z.IsEqualTo(triangleLeft.BottomLine.GetEndPoint(1).Z, Constants.Epsilon))
            .ToList();

        List<EnvPoint> highPntsRightWall = triangleRight.Points
            .Where(x =>
                x.Z.IsEqualTo(triangleRight.BottomLine.GetEndPoint(1).Z, Constants.Epsilon))
            .ToList();

        // Only the first two of these are used, so right-triangle points enter only when fewer
        // than two left ones match.
        List<EnvPoint> allPnts = highPntsLeftWall.Concat(highPntsRightWall).ToList();
        // Corners go low, low, high, high around the outline: both low points come from the left
        // triangle, and the high point nearer the second low point follows it.
        bool keepOrder = allPnts[1].DistanceTo(lowPntsLeftWall[1]) <= allPnts[0].DistanceTo(lowPntsLeftWall[1]);
        return new List<EnvPoint>
        {
            lowPntsLeftWall[0],
            lowPntsLeftWall[1],
            keepOrder ? allPnts[1] : allPnts[0],
            keepOrder ? allPnts[0] : allPnts[1]
        };
    }

    private Rectangle GetRectangle(IList<EnvPoint> pnts)
    {
        var minX = (float)(pnts.Min(pnt => pnt.X) - 0.001);
        var maxX = (float)(pnts.Max(pnt => pnt.X) + 0.001);
        var minY = (float)(pnts.Min(pnt => pnt.Y) - 0.001);
        var maxY = (float)(pnts.Max(pnt => pnt.Y) + 0.001);
        var minZ = (float)(pnts.Min(pnt => pnt.Z) - 0.001);
        var maxZ = (float)(pnts.Max(pnt => pnt.Z) + 0.001);
        // RTree Rectangle takes minX, minY, maxX, maxY, minZ, maxZ in that order.
        return new Rectangle(minX, minY, maxX, maxY, minZ, maxZ);
    }
}
