/*
 * Given a picked reference on an imported CAD instance, collects the curves connected to the
 * picked curve so they can be selected together. BuildFaceGroups extracts the instance's curves,
 * maps the picked point into the instance's local coordinates, takes the nearest curve inside a
 * padded box around that point, then walks outward through an R-tree of the other curves whose
 * padded bounding boxes overlap. The rTree field is rebuilt at each stage and read by the
 * rectangle query, so the walk builds its own tree before it queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.GeometryCalculationNS.CurveCollectorNS;
using UltimateTopographyEditTool.Entities.HelpersNS.ConvertersNS.CurveToPolygoneConverterNS;
using RTree;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ImportCurveResolver : ISubFaceGroups
{
    private readonly IEditorContext editorContext;
    private readonly ICurveExtractor curveCollector;
    private Document document;
    private RTree<Curve> rTree;

    public ImportCurveResolver(IEditorContext editorContext, ICurveExtractor curveCollector)
    {
        this.editorContext = editorContext;
        this.curveCollector = curveCollector;
    }
    public IList<List<Reference>> BuildFaceGroups(Reference reference)
    {
        document = editorContext.Document;
        // Anything other than an import instance yields no groups at all, not even the picked
        // reference.
        if (!(document.GetElement(reference) is ImportInstance importInstance))return new List<List<Reference>>();
        List<List<Reference>> references=new List<List<Reference>>{new List<Reference>{reference}};
        
        IList<Curve> curves = GetCurves(importInstance);
        XYZ pickedPoint = GetSourceXYZ(importInstance, reference);
        IList<Curve> filteredCurves = GetCurves(curves, pickedPoint);
        // The picked reference always forms the first group; because the chain always includes its
        // starting curve, a count above one means at least one neighbour was reached, and an
        // isolated curve adds no second group.
        if (filteredCurves.Count > 1)
        {
            references.Add(filteredCurves.Select(item=>item.Reference).ToList());
        }

        return references.Select(item=>item.ToList()).ToList();
    }

    private XYZ GetSourceXYZ(ImportInstance importInstance, Reference reference)
    {
           // Inverting the instance's total transform expresses the picked model point in the
           // instance's own coordinates.
           return importInstance.GetTotalTransform().Inverse.OfPoint(reference.GlobalPoint);
    }

    private IList<Curve> GetCurves(ImportInstance importInstance)
    {
        // ComputeReferences is set so the extracted curves carry the Reference values that
        // BuildFaceGroups collects.
        Options options = new Options {View = document.ActiveView, ComputeReferences = true};
        GeometryElement geometryElement = importInstance.get_Geometry(options);
        return new HashSet<Curve>(curveCollector.ExtractCurves(geometryElement)).ToList();

    }
    private IList<Curve> GetCurves(IList<Curve> curves, XYZ pointToCheck)
    {
       
        if(!curves.Any())return new List<Curve>();
        List<Curve> checkingCurves=new List<Curve>(curves);
        // A single point gives a box 0.2 wide on every axis, so only curves whose padded boxes
        // reach into it become candidates; none found means an empty result.
        Rectangle rectangle = GetRectangle(new List<XYZ>{pointToCheck});
        rTree = GetRTree(curves.ToList());

        Curve nearCurve = rTree.Intersects(rectangle).Union(rTree.Contains(rectangle)).ToList().OrderBy(item => item.Distance(pointToCheck)).FirstOrDefault();

        if (nearCurve == null) return new List<Curve>();
        IList<Curve> notCheckingCurves = checkingCurves.Except(new List<Curve>{nearCurve}).ToList();

        return GetCurves(nearCurve, notCheckingCurves).ToList();
    }   
    private IList<Curve> GetCurves(Curve startingCurve, IList<Curve> notCheckingCurves)
    {
        HashSet<Curve> checkedCurve=new HashSet<Curve>();
        Stack<Curve> stack=new Stack<Curve>();
        rTree=GetRTree(notCheckingCurves.ToList());
        stack.Push(startingCurve);
        // Marking the start before the loop keeps it in the result even when it is unbound.
        checkedCurve.Add(startingCurve);
        while (stack.Count > 0)
        {
            Curve currentCurve = stack.Pop();

            // Unbound curves are not expanded and, apart from the start, never added to the
            // result.
            if (!currentCurve.IsBound) continue;
            checkedCurve.Add(currentCurve);
            IList<XYZ> currentCurvePoints = currentCurve.Tessellate();
            Rectangle rectangle = GetRectangle(currentCurvePoints);
            // Neighbours are curves whose padded box overlaps the current curve's padded box and
            // for which IsOut(currentCurve) holds.
            IEnumerable<Curve> rTreeCurve = GetCurves(rectangle).Except(new List<Curve> {currentCurve}).ToList().Where(item => item.IsOut(currentCurve));
            foreach (Curve curve in rTreeCurve.Where(item => !checkedCurve.Contains(item)).ToList()) stack.Push(curve);
        }
        return checkedCurve.ToList();
    }

    private RTree<Curve> GetRTree(IList<Curve> curves)
    {
        RTree<Curve> rTree=new RTree<Curve>();
        foreach (Curve curve in curves)
        {
            Rectangle rectangle = GetRectangle(curve);
            rTree.Add(rectangle,curve);
        }

        return rTree;
    }

    private Rectangle GetRectangle(Curve curve)
    {
        IList<XYZ> xyzs = curve.Tessellate();
        return GetRectangle(xyzs);
    }

    private IList<Curve> GetCurves(Rectangle rectangle)
    {
        return rTree.Intersects(rectangle).ToList();
    }


    private  Rectangle GetRectangle(IList<XYZ> xyzs)
    {
        // Each axis is padded by 0.1: points (0,0,0) and (2,1,0) give X from -0.1 to 2.1, Y from
        // -0.1 to 1.1 and Z from -0.1 to 0.1. An empty point list makes Min throw.
        double minX = xyzs.Min(item => item.X) - 0.1;
        double maxX = xyzs.Max(item => item.X) + 0.1;
        double minY = xyzs.Min(item => item.Y) - 0.1;
        double maxY = xyzs.Max(item => item.Y) + 0.1;
        double minZ = xyzs.Min(item => item.Z) - 0.1;
        double maxZ = xyzs.Max(item => item.Z) + 0.1;

        return new Rectangle((float)minX,(float)minY,(float)maxX,(float)maxY,(float)minZ,(float)maxZ);
    }
}
