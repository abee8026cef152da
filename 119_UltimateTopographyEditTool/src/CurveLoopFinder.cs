/*
 * Finds, in an imported CAD instance, the chain of curves touching the picked point and returns it
 * as reference groups. GenerateDataLines collects the instance's curves and maps the picked point
 * into the instance's coordinates. It then picks the curve nearest that point and walks outward
 * through curves that really intersect. An R-tree of padded bounding boxes supplies the
 * candidates, and curvesStorage is rebuilt for each search and shared by the private helpers.
 */
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveLoopFinder : IReferenceGroup
{
    private readonly IToolContext toolContext;
    private readonly ICurveExtractor curveExtractor;

    private Document _document;
    private RTree<Curve> curvesStorage;

    public CurveLoopFinder(IToolContext toolContext, ICurveExtractor curveExtractor)
    {
        this.toolContext = toolContext;
        this.curveExtractor = curveExtractor;
    }

    /// <summary>
    /// Returns an empty list when the reference is not an import instance. Otherwise the first
    /// group is the picked reference alone, and a second group holds the connected curves'
    /// references when there is more than one.
    /// </summary>
    public IList<List<Reference>> GenerateDataLines(Reference subscriberReference)
    {
        this._document = toolContext.Document;
        var importInstance = _document.GetElement(subscriberReference) as ImportInstance;
        if (importInstance == null)
            return new List<List<Reference>>();

        var resultedSets = new List<List<Reference>>()
        {
            new List<Reference>{subscriberReference}
        };

        var importInstanceCurves = GenerateImportInstanceCurves(importInstance);

        // The picked point is carried through the inverse of the instance's total transform so it
        // can be compared with the instance's curves.
        var referencePoint = GenerateReferencePoint(importInstance, subscriberReference);

        var mostClosedCurveSet = GenerateMostClosedCurveSet(importInstanceCurves, referencePoint);

        // A lone curve, such as a closed one that is never expanded, adds no second group.
        if (mostClosedCurveSet.Count > 1)
            resultedSets.Add(mostClosedCurveSet
                .Select(x => x.Reference)
                .ToList());

        return resultedSets.Select(x => x.ToList()).ToList();
    }

    private List<Curve> GenerateImportInstanceCurves(ImportInstance importInstance)
    {
        Options opt = new Options();
        opt.View = _document.ActiveView;
        opt.ComputeReferences = true;

        GeometryElement geometryElement = importInstance.get_Geometry(opt);
        // The HashSet drops repeated curve objects before they go into the R-tree.
        return new HashSet<Curve>(curveExtractor.ExtractCurves(geometryElement)).ToList();
    }

    private XYZ GenerateReferencePoint(ImportInstance importInstance, Reference subscriberReference)
    {
        return importInstance.GetTotalTransform().Inverse.OfPoint(subscriberReference.GlobalPoint);
    }

    private IList<Curve> GenerateMostClosedCurveSet(IList<Curve> curves, XYZ referencePoint)
    {
        if (!curves.Any())
            return new List<Curve>();

        var originalCurves = new List<Curve>(curves);

        // Padded box around the point alone: for a point at (1, 2, 3) it spans 0.9..1.1, 1.9..2.1
        // and 2.9..3.1.
        var searchRectangle = GenerateRectangle(new List<XYZ> { referencePoint });

        this.curvesStorage = GenerateCurvesStorge(curves.ToList());

        // Curves whose boxes overlap or contain the search box are candidates, and the closest by
        // true distance to the point wins.
        var perfectMatch = this.curvesStorage
            .Intersects(searchRectangle)
            .Union(this.curvesStorage.Contains(searchRectangle))
            .ToList()
            .OrderBy(x => x.Distance(referencePoint))
            .FirstOrDefault();

        if (perfectMatch == null)
            return new List<Curve>();

        var notMatchedCurves = originalCurves.Except(new List<Curve> { perfectMatch }).ToList();

        return GenerateAdditionallyMatchedCurves(perfectMatch, notMatchedCurves).ToList();
    }

    private IList<Curve> GenerateAdditionallyMatchedCurves(Curve perfectMatch, IList<Curve> restCurves)
    {
        var resultedCurves = new HashSet<Curve>();

        var processingStack = new Stack<Curve>();

        // The tree is rebuilt without the starting curve, so the walk only finds the other curves.
        this.curvesStorage = GenerateCurvesStorge(restCurves
            .ToList());

        processingStack.Push(perfectMatch);
        resultedCurves.Add(perfectMatch);

        while (processingStack.Count > 0)
        {
            var curve = processingStack.Pop();

            // Unbound or closed curves are not expanded. The starting curve was already added
            // above, so it stays in the result even then.
            if (!curve.IsBound || curve.IsClosed)
                continue;

            resultedCurves.Add(curve);

            var tessellatedCurve = curve.Tessellate();

            var searchRectangle = GenerateRectangle(tessellatedCurve);
            var intersectedCurves = GetIntersectedCurves(searchRectangle)
                .Except(new List<Curve> { curve });

            // Box overlap is only a coarse filter, and Curve.Intersect keeps curves that really
            // touch or overlap this one. A curve can be pushed twice before it is popped, and the
            // HashSet absorbs the repeat.
            foreach (var relativeCurve in intersectedCurves
                .Where(x => x.IsBound)
                .Where(x => x.Intersect(curve) != SetComparisonResult.Disjoint)
                .Where(x => !resultedCurves.Contains(x)))
                    processingStack.Push(relativeCurve);
        }

        return resultedCurves.ToList();
    }

    private RTree<Curve> GenerateCurvesStorge(IList<Curve> curves)
    {
        RTree<Curve> result = new RTree<Curve>();

        foreach (var curve in curves)
        {
            var box = GenerateRectangle(curve);
            result.Add(box, curve);
        }
        return result;
    }

    private Rectangle GenerateRectangle(Curve curve)
    {
        var nodes = curve.Tessellate();

        return GenerateRectangle(nodes);
    }

    private IList<Curve> GetIntersectedCurves(Rectangle searchingRectangle)
    {
        return this.curvesStorage
            .Intersects(searchingRectangle)
            .ToList();
    }

    private Rectangle GenerateRectangle(IList<XYZ> nodes)
    {
        // Each bound is widened by 0.1 so that touching curves, and a lone point, yield
        // overlapping non-empty boxes. Values are cast to float for the R-tree.
        var leftBound = nodes.Min(x => x.X) - 0.1;
        var rightBound = nodes.Max(x => x.X) + 0.1;

        var downBound = nodes.Min(x => x.Y) - 0.1;
        var topBound = nodes.Max(x => x.Y) + 0.1;

        var backWardBound = nodes.Min(x => x.Z) - 0.1;
        var forwardBound = nodes.Max(x => x.Z) + 0.1;

        return new Rectangle((float)leftBound, (float)downBound, (float)rightBound,
                             (float)topBound, (float)backWardBound, (float)forwardBound);
    }
}
