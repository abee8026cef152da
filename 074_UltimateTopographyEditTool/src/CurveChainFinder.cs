/*
 * Finds the chain of curves around a picked point and returns it as reference groups.
 * BuildFaceGroups maps every curve of the filtered non-type elements to a Reference of its
 * element. It then hands the picked point to GetCurves, which takes the nearest curve, and
 * FindConnectedCurves walks outward from that curve through curves whose padded boxes overlap.
 * Both steps rebuild the shared curveRtree field before GetCurveRtees queries it.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveChainFinder : ISubFaceGroups
{
    readonly IEditorContext _editorContext;
    readonly IFilterFactory _filterFactory;

    /// <summary>
    /// Set on each BuildFaceGroups call; GetElements reads it, so it must be set before elements
    /// are collected.
    /// </summary>
    Document _document;

    public CurveChainFinder(IEditorContext editorContext,
        IFilterFactory filterFactory)
    {
        _editorContext = editorContext;
        _filterFactory = filterFactory;
    }

    public IList<List<Reference>> BuildFaceGroups(Reference reference)
    {
        _document = _editorContext.Document;
        // The first group always holds just the picked reference.
        List<List<Reference>> objectsList = new List<List<Reference>> { new List<Reference> { reference } };

        Dictionary<Curve, Reference> curvesDictionary = GetCurveRefDictionary();
        IList<Curve> curves = curvesDictionary.Select(x => x.Key).ToList();

        XYZ xYZ = reference.GlobalPoint;
        IList<Curve> selectedCurves = GetCurves(curves, xYZ);

        if (selectedCurves.Count > 1) // there are more than 1 item to be highlighted, add the list.
        {
            // An element's curves share one Reference, so this list can repeat the same reference.
            objectsList.Add(selectedCurves.Select(x => curvesDictionary[x]).ToList());
        }

        return objectsList.Select(x => x.ToList()).ToList();
    }

    IList<Curve> GetCurves(IList<Curve> curves, XYZ point)
    {
        if (!curves.Any())
        {
            return new List<Curve>();
        }

        List<Curve> config = new List<Curve>(curves);
        // A box padded by 0.1 on each axis around the picked point acts as the pick tolerance.
        RTree.Rectangle selectedRectangle = GetRectangle(new List<XYZ> { point });

        curveRtree = GetCurveRstreeDictionary(curves.ToList());

        // get curve by point
        Curve selectedCurve = curveRtree.Intersects(selectedRectangle).Union(curveRtree.Contains(selectedRectangle))
            .ToList().OrderBy(x => x.Distance(point)).FirstOrDefault();

        if (selectedCurve == null)
        {
            return new List<Curve>();
        }

        // The picked curve is left out of the index that FindConnectedCurves builds, so it is
        // never found as its own neighbour.
        List<Curve> restCurves = config.Except(new List<Curve> { selectedCurve}).ToList();

        // find other curves connected to the curve and add;            
        return FindConnectedCurves(selectedCurve, restCurves).ToList();
    }

    IList<Curve> FindConnectedCurves(Curve selectedCurve, IList<Curve> restCurves)
    {
        // Curves are marked done only when popped, so a curve can be pushed more than once before
        // then; the set keeps the result free of repeats.
        HashSet<Curve> doneCurves = new HashSet<Curve>();
        Stack<Curve> curveStack = new Stack<Curve>();

        // Replaces the index built by GetCurves, so from here on queries see only the remaining
        // curves.
        curveRtree = GetCurveRstreeDictionary(restCurves.ToList());

        // push the selectedCurve and right after that, the loop below picks it up:
        curveStack.Push(selectedCurve);
        doneCurves.Add(selectedCurve);

        while (curveStack.Count > 0)
        {
            Curve currentCurve = curveStack.Pop();

            // An unbound curve is not expanded and, unless it is the start curve, is not added to
            // the result.
            if (!currentCurve.IsBound)
            {
                continue;
            }

            doneCurves.Add(currentCurve);

            // Neighbours come from box overlap, not shared endpoints: any curve whose padded box
            // meets the padded box of this curve's tessellated points counts as connected.
            IList<XYZ> points = currentCurve.Tessellate();
            RTree.Rectangle selectedRectangle = GetRectangle(points);
            IList<Curve> selectedCurves = GetCurveRtees(selectedRectangle);
            IList<Curve> filteredCurves = selectedCurves.ToList().Except(new List<Curve> { currentCurve }).ToList();

            foreach (Curve curve in filteredCurves.Where(x => !doneCurves.Contains(x)))
            {
                curveStack.Push(curve);
            }
        }

        // Holds the start curve and every bound curve reached from it, in set order.
        return doneCurves.ToList();
    }
    
    IList<Curve> GetCurveRtees(RTree.Rectangle rectangle)
    {
        IList<Curve> selectedCurves = curveRtree.Intersects(rectangle).ToList();
        return selectedCurves;
    }

    RTree.Rectangle GetCurveRect(Curve curve)
    {
        IList<XYZ> points = curve.Tessellate();
        RTree.Rectangle rectangle = GetRectangle(points);
        return rectangle;
    }

    RTree.RTree<Curve> curveRtree;

    RTree.RTree<Curve> GetCurveRstreeDictionary(IList<Curve> selectedCurves)
    {
        RTree.RTree<Curve> curveRtree = new RTree.RTree<Curve>();

        foreach (Curve curve in selectedCurves)
        {
            RTree.Rectangle curveRect = GetCurveRect(curve);
            curveRtree.Add(curveRect, curve);
        }

        return curveRtree;
    }
    
    /// <summary>
    /// Pads the bounds of the points by 0.1 per side and narrows them to float; points (0,0,0) and
    /// (2,1,0) give x -0.1..2.1, y -0.1..1.1 and z -0.1..0.1. An empty list makes Min throw.
    /// </summary>
    RTree.Rectangle GetRectangle(IList<XYZ> points)
    {
        double xmin = points.Min(p => p.X) - 0.1;
        double xmax = points.Max(p => p.X) + 0.1;
        double ymin = points.Min(p => p.Y) - 0.1;
        double ymax = points.Max(p => p.Y) + 0.1;
        double zmin = points.Min(p => p.Z) - 0.1;
        double zmax = points.Max(p => p.Z) + 0.1;
        return new RTree.Rectangle((float)xmin, (float)ymin, (float)xmax, (float)ymax, (float)zmin, (float)zmax);
    }

    Dictionary<Curve, Reference> GetCurveRefDictionary()
    {
        IList<Element> elements = GetElements();
        return GetCurveRefDictionary(elements);
    }

    Dictionary<Curve, Reference> GetCurveRefDictionary(IList<Element> elements)
    {
        // ToDictionary throws if two curves compare equal as keys.
        return elements.SelectMany(TupleCurves).ToDictionary(x => x.Item1, x => x.Item2);
    }

    IList<(Curve, Reference)> TupleCurveRef(Element element)
    {
        // Takes only curves at the top level of the element's geometry, read with default options.
        List<Curve> ls = element.get_Geometry(new Options()).OfType<Curve>().ToList();
        Reference Ref = new Reference(element);
        return ls.Select(lsi => (lsi, Ref)).ToList();            
    }

    IList<Element> GetElements()
    {
        ElementFilter elementFilter = _filterFactory.CreateElementFilter();
        return new FilteredElementCollector(_document).WhereElementIsNotElementType().WherePasses(elementFilter).ToElements();
    }

    IEnumerable<( Curve ,  Reference )> TupleCurves(Element element)
    {
        return TupleCurveRef(element);
    }
}
