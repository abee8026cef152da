/*
 * Builds the sampling data used to place walls along one path. The constructor gathers the
 * selected walls and picks a 3D view. It then runs a fixed sequence: build one path curve on Z =
 * 0, orient it, collect target references, sample projections along the path, and fill gaps in
 * their start and end parameters. Each step reads fields set by the one before, so OffsetDistance
 * must be known before layer curves are built, and References must exist before projections are
 * gathered. An early return leaves later fields at their defaults, for example an empty
 * Projections list, or a null PathCurve and Intersector when no 3D view is found.
 */
using ArrangeWalls.BL;
using ArrangeWalls.Common;
using ArrangeWalls.Common.CurvesUtils;
using ArrangeWalls.UI.Views;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal sealed partial class WallArranger2
{
    private Document document;

    public Curve PathCurve;

    public Curve FirstCurve;

    public Curve SecondCurve;

    /// <summary>
    /// Set to true whenever OrientPathCurve flips PathCurve; nothing here sets it back to false.
    /// </summary>
    public bool IsReversed;

    /// <summary>
    /// Sideways distance from the path to each layer curve and layer point.
    /// </summary>
    public double OffsetDistance;

    /// <summary>
    /// Widest wall width times searchFactor; divided by the path length it becomes the largest
    /// normalized gap across which a projection borrows a neighbour's parameters.
    /// </summary>
    public double SearchDistance;

    /// <summary>
    /// Starts at 0 and only moves down. It ends at the lowest wall bottom, or at 0 if every wall is
    /// above it, less one UnitScale.
    /// </summary>
    public double MinElevation;

    public ReferenceIntersector Intersector;

    public List<Reference> References;

    /// <summary>
    /// After CollectProjections this is sorted by normalized Parameter, with one entry per distinct
    /// value.
    /// </summary>
    public List<Projection> Projections;

    public WallReferenceFinder ArrangeProcessor;

    private UIDocument uiDocument;

    private ArrangeData arrangeData;

    private List<Wall> walls;

    /// <summary>
    /// Fraction of a straight layer curve's length used as the sampling step; 0.05 gives about 20
    /// intervals.
    /// </summary>
    private double sampleRatio;

    private double searchFactor;

    public WallArranger2(IEnumerable<Wall> selectedWalls, ArrangeData data)
    {
        this.IsReversed = false;
        this.OffsetDistance = 0.0;
        this.SearchDistance = 0.0;
        this.MinElevation = 0.0;
        this.References = new List<Reference>();
        this.Projections = new List<Projection>();
        this.walls = new List<Wall>();
        this.sampleRatio = 0.05;
        this.searchFactor = 1.5;
        // First() throws on an empty selection, so at least one wall is required.
        this.document = selectedWalls.First().Document;
        this.uiDocument = new UIDocument(this.document);
        this.walls = selectedWalls.ToList();
        this.arrangeData = data;
        int index;
        View3D view = null;
        if (this.uiDocument.ActiveGraphicalView is View3D)
        {
            view = this.uiDocument.ActiveGraphicalView as View3D;
        }
        else
        {
            // Falls back to the first open UI view whose element is a 3D view.
            view = this.uiDocument.GetOpenUIViews().Select<UIView, Element>(new Func<UIView, Element>(this.GetViewElement)).OfType<View3D>().FirstOrDefault();
        }
        if (!((view?.IsValidObject) ?? false))
        {
            // Last resort: any 3D view in the document, open or not.
            view = new FilteredElementCollector(this.document).OfClass(typeof(View3D)).Cast<View3D>().FirstOrDefault();
        }
        // Without a valid 3D view nothing past this point runs, and Intersector, PathCurve and the
        // lists keep their defaults.
        if (!((view?.IsValidObject) ?? false))
        {
        }
        else
        {
            // Chains one element-id rule per selected wall with OR, so the intersector reports
            // hits only on those walls.
            ElementFilter filter = new ElementParameterFilter(ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(BuiltInParameter.ID_PARAM), this.walls.First().Id));
            foreach (Wall otherWall in this.walls.Skip(1))
            {
                filter = new LogicalOrFilter(filter, new ElementParameterFilter(ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(BuiltInParameter.ID_PARAM), otherWall.Id)));
            }
            this.Intersector = new ReferenceIntersector(filter, FindReferenceTarget.All, view);
            foreach (Wall wall in this.walls)
            {
                BoundingBoxXYZ box = wall.get_BoundingBox(null);
                // The box corner is mapped through the box transform before its Z is read.
                double bottom = box.Transform.OfPoint(box.Min).Z;
                if (bottom < this.MinElevation)
                {
                    this.MinElevation = bottom;
                }
            }
            this.MinElevation -= UnitConversion.UnitScale;
            // Example: DistanceToReference 1.0 and a widest wall of 0.8 give 1.0 + 0.4 plus
            // MetricTolerance, so layer points clear half of the thickest wall.
            this.OffsetDistance = this.arrangeData.DistanceToReference + this.walls.Max((Wall m) => m.Width) / 2.0 + UnitConversion.MetricTolerance;
            this.ArrangeProcessor = new WallReferenceFinder(view, this.arrangeData);
            // PathCurve must exist and be oriented before SearchDistance and the projections are
            // computed, since both use its length and direction.
            this.PathCurve = this.CreatePathCurve();
            this.OrientPathCurve();
            this.SearchDistance = this.walls.Max((Wall m) => m.Width) * this.searchFactor;
            this.CollectReferences();
            // With no references there is nothing to project onto, so the projection list stays
            // empty.
            if (!CollectionHelper.HasItems(this.References))
            {
                return;
            }
            this.CollectProjections();
            foreach (Projection projection in this.Projections)
            {
                this.ArrangeProcessor?.ComputeHeightRange(projection);
            }
            this.Projections = this.Projections.Where((Projection m) => true).ToList();
            // At least two samples are needed to describe a span; with fewer the constructor stops
            // here.
            if (this.Projections.Count < 2)
            {
                return;
            }
            this.ArrangeProcessor?.RestoreCategoryVisibility();
            // When every projection already has a StartParameter, no gap filling is needed.
            if (!this.Projections.Any((Projection m) => !m.StartParameter.HasValue))
            {
                return;
            }
            // Normalized gap limit: SearchDistance 1.2 on a path of length 24 gives 0.05, so only
            // neighbours within 5% of the path length are borrowed from.
            double maxGap = this.SearchDistance / this.PathCurve.Length;
            for (index = 0; index < this.Projections.Count; index++)
            {
                if (!this.Projections[index].StartParameter.HasValue)
                {
                    // The nearest earlier projection with a start wins. Entries filled earlier in
                    // this same loop count, so one found start can spread forward along a run of
                    // missing ones.
                    Projection neighbour = this.Projections.Take(index).Reverse().FirstOrDefault((Projection m) => m.StartParameter.HasValue);
                    if (neighbour == null)
                    {
                        // Otherwise the nearest later one is used; Skip(index) includes the
                        // current entry, but it has no start, so it is never chosen.
                        neighbour = this.Projections.Skip(index).FirstOrDefault((Projection m) => m.StartParameter.HasValue);
                    }
                    if (neighbour == null)
                    {
                        // With no neighbour, or one too far away, the projection collapses to its
                        // own end, giving a zero-length range.
                        this.Projections[index].StartParameter = this.Projections[index].EndParameter;
                    }
                    else if (Math.Abs(this.Projections[index].Parameter - neighbour.Parameter) >= maxGap)
                    {
                        this.Projections[index].StartParameter = this.Projections[index].EndParameter;
                    }
                    else
                    {
                        // Example: own end 0.40 and a neighbour spanning 0.30 to 0.42 give toEnd
                        // 0.02 < toStart 0.10, so the start becomes 0.30 and the end stays 0.40.
                        // With an own end of 0.31, toStart 0.01 is smaller and the range becomes
                        // 0.31 to 0.42.
                        double toEnd = Math.Abs(this.Projections[index].EndParameter.Value - neighbour.EndParameter.Value);
                        double toStart = Math.Abs(this.Projections[index].EndParameter.Value - neighbour.StartParameter.Value);
                        if (toEnd < toStart)
                        {
                            this.Projections[index].StartParameter = neighbour.StartParameter;
                        }
                        else
                        {
                            this.Projections[index].StartParameter = this.Projections[index].EndParameter;
                            this.Projections[index].EndParameter = neighbour.EndParameter;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gives PathCurve a repeatable direction. Lines run toward increasing X, or toward increasing
    /// Y when both ends share an X. Arcs and ellipses are reversed unless
    /// GeometryExtensions.IsDownward reports them so, and other curve types are left as they are.
    /// </summary>
    private void OrientPathCurve()
    {
        Line line = this.PathCurve as Line;
        if (line != null)
        {
            XYZ start = line.GetEndPoint(0);
            XYZ end = line.GetEndPoint(1);
            // The axis origin sits one UnitScale left of both ends, so the projection parameters
            // keep the X order. Example: start (10,0) and end (2,0) give the larger parameter to
            // the start, so the line is reversed.
            double origin = Math.Min(start.X, end.X) - UnitConversion.UnitScale;
            Line axis = Line.CreateUnbound(new XYZ(origin, 0.0, start.Z), XYZ.BasisX);
            double startParameter = axis.Project(start).Parameter;
            double endParameter = axis.Project(end).Parameter;
            // Rounding to 9 decimals treats ends with practically equal X as a line parallel to Y,
            // which is then ordered along Y instead.
            if (System.Math.Round(startParameter, 9).Equals(System.Math.Round(endParameter, 9)))
            {
                origin = Math.Min(start.Y, end.Y) - UnitConversion.UnitScale;
                axis = Line.CreateUnbound(new XYZ(0.0, origin, start.Z), XYZ.BasisY);
                startParameter = axis.Project(start).Parameter;
                endParameter = axis.Project(end).Parameter;
            }
            if (startParameter > endParameter)
            {
                this.PathCurve = this.PathCurve.CreateReversed();
                this.IsReversed = true;
            }
        }
        else
        {
            Arc arc = this.PathCurve as Arc;
            if (arc != null)
            {
                if (!GeometryExtensions.IsDownward(arc))
                {
                    this.PathCurve = this.PathCurve.CreateReversed();
                    this.IsReversed = true;
                }
            }
            else
            {
                Ellipse ellipse = this.PathCurve as Ellipse;
                if (ellipse != null)
                {
                    if (!GeometryExtensions.IsDownward(ellipse))
                    {
                        this.PathCurve = this.PathCurve.CreateReversed();
                        this.IsReversed = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gathers candidate points from each layer curve and from the reference projections, snaps
    /// each one onto PathCurve, and stores one Projection per distinct normalized parameter with a
    /// point offset to each side.
    /// </summary>
    private void CollectProjections()
    {
        BoundingBoxXYZ wallBounds = this.walls == null ? null : GeometryExtensions.UnionBounds(this.walls);
        // A ConcurrentBag is used because the reference points are added from Parallel.ForEach.
        ConcurrentBag<XYZ> points = new ConcurrentBag<XYZ>();
        foreach (ShellLayerType layer in Enum.GetValues(typeof(ShellLayerType)).Cast<ShellLayerType>())
        {
            Curve offsetCurve = this.CreateLayerCurve(layer);
            if (offsetCurve != null)
            {
                List<XYZ> samples = new List<XYZ>();
                if (offsetCurve is Line)
                {
                    double step = offsetCurve.Length * this.sampleRatio;
                    samples = GeometryExtensions.SampleCurve(offsetCurve, step).ToList();
                    // Index m * Count - m is 0 for m = 0 and Count - 1 for m = 1, so the first and
                    // last tessellation points are added after the step samples.
                    samples.AddRange(Enumerable.Range(0, 2).Select<int, XYZ>((int m) => offsetCurve.Tessellate()[m * offsetCurve.Tessellate().Count - m]));
                }
                else
                {
                    // A layer curve that is not a line contributes the path's own tessellation
                    // rather than points of the offset curve.
                    samples = this.PathCurve.Tessellate().ToList();
                }
                foreach (XYZ sample in samples)
                {
                    points.Add(sample);
                }
                // The flag is true only for the Exterior pass.
                IEnumerable<ProjectionLine> projectionLines = this.ArrangeProcessor.ProjectReferences(this.References, this.Projections, layer.Equals(ShellLayerType.Exterior), wallBounds, null);
                Parallel.ForEach<ProjectionLine>(projectionLines, delegate (ProjectionLine projectionLine)
                {
                    points.Add(projectionLine.XYZPoint);
                });
            }
        }
        foreach (XYZ point in points)
        {
            IntersectionResult result = this.PathCurve.Project(point);
            if (result != null)
            {
                double parameter = this.PathCurve.ComputeNormalizedParameter(result.Parameter);
                // The normalized parameter is clamped to 0..1, so points beyond either end stack
                // at the path's ends.
                if (parameter < 0.0)
                {
                    parameter = 0.0;
                }
                else if (parameter > 1.0)
                {
                    parameter = 1.0;
                }
                XYZ direction = GeometryExtensions.ProjectPoint(this.PathCurve, result.XYZPoint);
                List<XYZ> layerPoints = new List<XYZ>();
                foreach (object layerValue in Enum.GetValues(typeof(ShellLayerType)))
                {
                    // Exterior uses +Z and every other layer -Z. Crossing each with the same
                    // direction vector puts the points on opposite sides at OffsetDistance, added
                    // in enum order.
                    XYZ normal = layerValue.Equals(ShellLayerType.Exterior) ? XYZ.BasisZ : XYZ.BasisZ.Negate();
                    XYZ side = normal.CrossProduct(direction);
                    layerPoints.Add(result.XYZPoint + side * this.OffsetDistance);
                }
                Projection projection = new Projection(result.XYZPoint)
                {
                    Parameter = parameter,
                    LayerPoints = layerPoints
                };
                this.Projections.Add(projection);
            }
        }
        // Sorts by parameter and keeps the first of each exactly equal parameter; bag enumeration
        // order is unspecified, so which of two equal-parameter points survives is not fixed.
        this.Projections = this.Projections.OrderBy((Projection m) => m.Parameter).GroupBy((Projection m) => m.Parameter).Select((IGrouping<double, Projection> group) => group.First()).ToList();
    }

    /// <summary>
    /// Offsets PathCurve by OffsetDistance, using a +Z normal for Interior and -Z otherwise. If
    /// CreateOffset throws or returns null, a HermiteSpline is built through tessellation points
    /// moved sideways the same way. If that also fails the result is null and CollectProjections
    /// skips the layer.
    /// </summary>
    private Curve CreateLayerCurve(ShellLayerType layer)
    {
        XYZ normal = layer.Equals(ShellLayerType.Interior) ? XYZ.BasisZ : XYZ.BasisZ.Negate();
        Curve offsetCurve = null;
        try
        {
            offsetCurve = this.PathCurve?.CreateOffset(this.OffsetDistance, normal);
        }
        catch
        {
        }
        finally
        {
            if (offsetCurve == null)
            {
                try
                {
                    List<XYZ> offsetPoints = new List<XYZ>();
                    foreach (XYZ point in this.PathCurve.Tessellate())
                    {
                        XYZ direction = GeometryExtensions.ProjectPoint(this.PathCurve, point);
                        XYZ side = normal.CrossProduct(direction);
                        offsetPoints.Add(point.Add(side * this.OffsetDistance));
                    }
                    // Duplicate points are removed before the spline is built, with 6 passed as
                    // the precision argument.
                    offsetCurve = HermiteSpline.Create(GeometryExtensions.RemoveDuplicatePoints(offsetPoints, 6).ToList(), false);
                }
                catch
                {
                }
            }
        }
        return offsetCurve;
    }

    /// <summary>
    /// In manual mode, builds references from the chosen (link, element) pairs; otherwise the list
    /// is replaced by the references ArrangeProcessor finds for the selected walls.
    /// </summary>
    private void CollectReferences()
    {
        if (this.arrangeData.IsManualSelection)
        {
            foreach ((ElementId linkId, ElementId elementId) in this.arrangeData.TargetElements)
            {
                // An invalid link id marks an element in the host document.
                if (linkId.Equals(ElementId.InvalidElementId))
                {
                    this.References.Add(new Reference(this.document.GetElement(elementId)));
                }
                else
                {
                    RevitLinkInstance linkInstance = this.document.GetElement(linkId) as RevitLinkInstance;
                    Document linkDocument = linkInstance?.GetLinkDocument();
                    if (linkDocument == null)
                    {
                        // Links whose document is not loaded are skipped rather than failing the
                        // whole collection.
                        continue;
                    }
                    Element linkedElement = linkDocument.GetElement(elementId);
                    Reference reference = new Reference(linkedElement);
                    // The reference to the linked element is turned into one usable in the host
                    // through the link instance.
                    reference = reference.CreateLinkReference(linkInstance);
                    this.References.Add(reference);
                }
            }
        }
        else
        {
            this.References = this.ArrangeProcessor.FindWallReferences(this.walls);
        }
        this.References = this.References.Where((Reference reference) => true).ToList();
        CollectionHelper.HasItems(this.References);
    }

    /// <summary>
    /// One curve along all the walls on the plane Z = 0: for lines, the line between the two
    /// extreme end points; for arcs, the arc from the chain's first start to its last end through
    /// the point where the first curve ends (or its middle); any other curve as it is.
    /// </summary>
    private Curve CreatePathCurve()
    {
        // Walls without a curve location are dropped, and each remaining curve is moved onto Z =
        // 0.
        List<Curve> curves = this.walls
            .Select(wall => (wall.Location as LocationCurve)?.Curve)
            .Where(curve => curve != null)
            .Select(curve => GeometryExtensions.TranslateToLevel(curve, 0d))
            .ToList();
        if (!curves.Any())
        {
            return null;
        }

        // Only the first curve's type chooses this branch, and its start point and direction
        // define the axis.
        Line first = curves.First() as Line;
        if (first != null)
        {
            Line axis = Line.CreateUnbound(first.GetEndPoint(0), first.Direction);
            List<XYZ> ends = curves.SelectMany(curve => new[] { curve.GetEndPoint(0), curve.GetEndPoint(1) }).ToList();
            // All end points are ordered by their parameter on that axis and the extremes are
            // projected onto it; walls along X from 0 to 5 and 5 to 12 give a line from (0,0,0) to
            // (12,0,0).
            XYZ start = ends.OrderBy(point => axis.Project(point).Parameter).First();
            XYZ end = ends.OrderBy(point => axis.Project(point).Parameter).Last();
            return Line.CreateBound(axis.Project(start).XYZPoint, axis.Project(end).XYZPoint);
        }

        List<Curve> chain = CurveGeometry.ChainCurves(curves);
        if (chain.Count > 1 && chain.All(curve => curve is Arc))
        {
            // The first curve's end is the point the new arc passes through.
            return Arc.Create(chain.First().GetEndPoint(0), chain.Last().GetEndPoint(1), chain.First().GetEndPoint(1));
        }

        return chain.First();
    }

    /// <summary>
    /// Used by the constructor to turn each open UI view into its view element.
    /// </summary>
    private Element GetViewElement(UIView uiView)
    {
        return this.document.GetElement(uiView.ViewId);
    }
}
