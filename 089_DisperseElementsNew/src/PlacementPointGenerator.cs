/*
 * Builds the points where scattered family instances go. A square around the base element's plan
 * bounding box is filled with a triangular or rectangular grid. Each point then gets a random
 * offset, the whole grid is turned about the box centre, and duplicates are dropped. Only points
 * inside the area polygons are kept, each paired with a family symbol. Measuring the random offset
 * may place and delete a temporary instance, so BuildOperations needs a document that can be
 * modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DisperseElementsNew.Common;
using Line = Autodesk.Revit.DB.Line;
using Point = g3.Vector2d;
using DisperseElementsNew.Common.Entities.Data.MultipleFamilies;

internal sealed class PlacementPointGenerator : ScatterCommandBase
{
    public PlacementPointGenerator(Document doc, IList<Reference> references, DisperseSettings settings) : base(doc, references, settings)
    {

    }
    public override List<PlacementPoint> BuildOperations()
    {
        if (!CollectionUtils.IsValuable(polygonSets))
        {
            return new List<PlacementPoint>();
        }
        // Without a base element or its bounding box there is no area to lay the grid over, so the
        // result is empty.
        var BBox = options.GetBaseElement()?.get_BoundingBox(null);
        if (BBox is null)
        {
            return new List<PlacementPoint>();
        }

        var bBoxMin = BBox.Min;
        var bBoxMax = BBox.Max;
        // d is the plan diagonal of the box plus one, with Z flattened so height does not enlarge
        // the grid; a box from (0,0) to (3,4) gives 5 + 1 = 6.
        var bBoxMinMaxDistance = CurveSampling.WithZ(bBoxMin, 0).DistanceTo(CurveSampling.WithZ(bBoxMax, 0)) + 1;

        bBoxMin = new XYZ(bBoxMin.X - bBoxMinMaxDistance, bBoxMin.Y - bBoxMinMaxDistance, bBoxMin.Z);
        bBoxMax = new XYZ(bBoxMax.X + bBoxMinMaxDistance, bBoxMax.Y + bBoxMinMaxDistance, bBoxMax.Z);
        var center = (bBoxMin + bBoxMax) / 2;

        // The corners make a square of side d on the box centre: centre (1.5,2) with d = 6 gives
        // corners (-1.5,-1) to (4.5,5), which covers the box because d exceeds its width and
        // height.
        var LeftBottom = center + new XYZ(-1, 0, 0) * bBoxMinMaxDistance / 2 + new XYZ(0, -1, 0) * bBoxMinMaxDistance / 2;
        var LeftTop = center + new XYZ(-1, 0, 0) * bBoxMinMaxDistance / 2 + new XYZ(0, 1, 0) * bBoxMinMaxDistance / 2;
        var RightTop = center + new XYZ(1, 0, 0) * bBoxMinMaxDistance / 2 + new XYZ(0, 1, 0) * bBoxMinMaxDistance / 2;
        var RightBottom = center + new XYZ(1, 0, 0) * bBoxMinMaxDistance / 2 + new XYZ(0, -1, 0) * bBoxMinMaxDistance / 2;

        var line1 = Line.CreateBound(LeftBottom, RightBottom);
        var line3 = Line.CreateBound(LeftBottom, LeftTop);
        var line4 = Line.CreateBound(RightBottom, RightTop);

        var pts = new List<Point>();
        if (options.PlacementMethod.Equals(PlacementType.Triangular))
        {
            var weirdGridNumber = options.GridLength / 1.15465;
            var i = 0;
            for (double x = 0; x <= line3.Length; x += weirdGridNumber)
            {
                // Clamping keeps the normalized parameter within 0..1 when the stepped value
                // drifts past the edge.
                var k = x / line3.Length;
                k = RevitExtensions.Clamp(k, 0, 1);
                var p1 = line3.Evaluate(k, true);
                var p3 = line4.Evaluate(k, true);
                // A row whose ends coincide is skipped before i++, so it does not flip the stagger
                // of the next row.
                if (p1.DistanceTo(p3) < UnitConstants.Tolerance)
                {
                    continue;
                }

                var lineNew = Line.CreateBound(p1, p3);
                for (double y = 0; y <= line1.Length; y += options.GridLength)
                {
                    var offsetY = y;
                    // Odd rows shift their points by half GridLength to stagger against
                    // neighbouring rows; shifted points past the row end are dropped rather than
                    // clamped onto it.
                    if (i % 2 != 0)
                    {
                        offsetY += options.GridLength / 2;
                        if (offsetY > line1.Length) { continue; }
                    }
                    k = offsetY / line1.Length;
                    k = RevitExtensions.Clamp(k, 0, 1);
                    var p2 = lineNew.Evaluate(k, true);
                    pts.Add(new Point(p2.X, p2.Y));
                }
                i++;
            }
        }
        else if (options.PlacementMethod.Equals(PlacementType.Rectangular))
        {
            // X steps by GridLength along the bottom edge, stopping short of the right edge; Y
            // steps by GridWidth up to and including the top edge, giving an axis-aligned lattice.
            for (double y = 0; y < line1.Length; y += options.GridLength)
            {
                var k3 = y / line1.Length;
                k3 = RevitExtensions.Clamp(k3, 0, 1);
                var p3 = line1.Evaluate(k3, true);

                for (double x = 0; x <= line3.Length; x += options.GridWidth)
                {
                    var k1 = x / line3.Length;
                    k1 = RevitExtensions.Clamp(k1, 0, 1);
                    var p1 = line3.Evaluate(k1, true);
                    pts.Add(new Point(p3.X, p1.Y));
                }
            }
        }
        var gridStep = GetRandomizingDistance(document);
        pts = pts.Select(pt => CreateTransform(pt, gridStep)).ToList();

        if (!options.GridRotation.Equals(0d))
        {
            pts = pts.Select(pt => RevitExtensions.RotateAroundZ(pt, center, options.GridRotation)).ToList();
        }
        pts = RevitExtensions.DistinctByRounding2d(pts, 3);

        return RemoveInvalidPointsFromList(pts.Select(pt => pt.AsXYZ()).ToList());
    }
    /// <summary>
    /// Returns an offset distance, not an angle: half the plan width of a family bounding box times
    /// Randomizing / 12, so a box 2 wide with Randomizing 6 gives 1 × 6 / 12 = 0.5. A missing box
    /// sets options.Randomizing to 0 and returns 0.
    /// </summary>
    private double GetRandomizingDistance(Document doc)
    {
        var rotation = 0d;
        if (options.Randomizing.Equals(0))
        {
            //if no randomization we dont offset points
            rotation = 0;
        }
        else
        {
            var activeViewElement = new BoundingBoxXYZ();
            // Without custom spacing, an instance of the placement family is placed at the origin
            // with no level, measured and deleted; the symbol is activated first because an
            // inactive symbol cannot be placed.
            if (!options.GetUseCustomSpacing())
            {
                if (!options.GetPlacementFamily().IsActive)
                {
                    options.GetPlacementFamily().Activate();
                    doc.Regenerate();
                }
                var tempInstance = doc.Create.NewFamilyInstance(XYZ.Zero, options.GetPlacementFamily(), (Level)null, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                doc.Regenerate();
                activeViewElement = tempInstance.get_BoundingBox(null);
                doc.Delete(tempInstance.Id);
            }
            else
            {
                if (options.GetTargetElement() is FamilyInstance tempElement)
                {
                    activeViewElement = tempElement.get_BoundingBox(null);
                }
            }
            if (activeViewElement is null)
            {
                options.Randomizing = 0;
                rotation = 0;
            }
            else
            {
                var center = new XYZ((activeViewElement.Max.X + activeViewElement.Min.X) / 2, (activeViewElement.Max.Y + activeViewElement.Min.Y) / 2, 0);
                var distance = center.DistanceTo(new XYZ(activeViewElement.Min.X, center.Y, 0)) * options.Randomizing / 12d;
                rotation = distance;
            }
        }
        return rotation;
    }
    private Point CreateTransform(Point pt, double TransformRotAngle)
    {
        if (TransformRotAngle.Equals(0))
        {
            return pt;
        }
        return new Point(pt.x + GetRandomRotation(TransformRotAngle), pt.y + GetRandomRotation(TransformRotAngle));
    }
    private double GetRandomRotation(double transformRotAngle)
    {
        const int multiplier = 10000000;
        // random.Next gives an integer in [-10^7, 10^7), so the factor lies in [-1, 1). Each axis
        // draws separately, so a point moves within a square.
        return (random.Next(-multiplier, multiplier) / (double)multiplier) * (transformRotAngle);
    }
    /// <summary>
    /// Keeps the grid points that lie in the areas and gives each the family it places: the placement
    /// family, or with a family mix one drawn by the mix's amounts.
    /// </summary>
    private List<PlacementPoint> RemoveInvalidPointsFromList(List<XYZ> points)
    {
        var polygons = polygonSets.SelectMany(s => s.GetPolygons()).ToList();
        // A point is kept if any polygon of any set contains its plan position; Z is ignored.
        var inside = points.Where(p => polygons.Any(g => g.Contains(new Point(p.X, p.Y)))).ToList();
        var mix = options.IsMultipleFamilies
            ? options.GetMultipleFamiliesElements().Where(e => e.FamilySymbolId.IsValidWithoutEmpty() && e.Amount > 0).ToList()
            : new List<MultipleFamiliesElement>();
        if (!mix.Any())
            return inside.Select(p => new PlacementPoint(p, options.GetPlacementFamily().Id)).ToList();
        return inside.Select(p =>
        {
            double draw = random.NextDouble() * mix.Sum(e => e.Amount);
            // Amounts act as weights: with amounts 2 and 3, a draw of 3.4 leaves 1.4 after the
            // first and -1.6 after the second, so the second is chosen. Last() covers a draw left
            // above zero by rounding.
            var element = mix.FirstOrDefault(e => (draw -= e.Amount) <= 0) ?? mix.Last();
            return new PlacementPoint(p, element.FamilySymbolId);
        }).ToList();
    }

    private bool IsFirstFamilySymbol(ElementId id)
    {
        return id.Equals(options.GetMultipleFamiliesElements().First().FamilySymbolId);
    }
}
