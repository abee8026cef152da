/*
 * Builds the move preview for a selection. It wraps the selected elements or edit commands in a
 * padded box, flattens that box into its outline as seen along the active view, and shows the
 * outline as two preview elements: one in place and one shifted 500 units along X. MoveCommands
 * must run first, because it stores the document, the view, the shifted curves and both preview
 * ids. MoveBy then redraws only the shifted copy, and DeleteShapes removes whichever previews
 * still exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.BoundingBoxExtensionsNS;
using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ShapeBuilder : IElementMover
{
    /// <summary>
    /// Receives the view direction and projection base point each time an outline is built.
    /// </summary>
    private readonly IPlaneCutter surfacePointsIntersectionManager;
    private Document revitDoc;
    private View activeView;
    private ElementId referenceRectangleId;
    private ElementId curvesForSplitId;
    /// <summary>
    /// MoveBy always transforms this stored list, never the redrawn shape, so each offset is
    /// measured from where MoveCommands put the copy and does not accumulate.
    /// </summary>
    private IList<Curve> curvesForSplit;

    public ShapeBuilder(IPlaneCutter surfacePointsIntersectionManager)
    {
        this.surfacePointsIntersectionManager = surfacePointsIntersectionManager;
    }

    /// <summary>
    /// Element overload: the box comes from the document's common box of the elements instead of
    /// from point positions. A second call replaces both ids, so DeleteShapes then reaches only the
    /// newest pair.
    /// </summary>
    public void MoveCommands(Document doc, IList<Element> elements)
    {
        setupEnvironment(doc);
        BoundingBoxXYZ externalBox = getCommonBox(elements);

        IList<Curve> curves = get12LinesOfBox(externalBox);
        setModelLinesStyle(curves);
        List<GeometryObject> geom = curves.Cast<GeometryObject>().ToList();
        referenceRectangleId = ServiceContainer.GetGeometryHost().GetNewPreviewElement(geom);

        // For example, a line from (0,0,0) to (10,0,0) becomes (500,0,0) to (510,0,0).
        curvesForSplit = curves.Select(a => a.CreateTransformed(Transform.CreateTranslation(XYZ.BasisX * 500))).ToList();
        List<GeometryObject> geom2 = curvesForSplit.Cast<GeometryObject>().ToList();
        curvesForSplitId = ServiceContainer.GetGeometryHost().GetNewPreviewElement(geom2);
    }

    /// <summary>
    /// Example: start (0,0,0) and end (3,4,0) draw the copy 3 along X and 4 along Y from its
    /// MoveCommands position, whatever earlier calls did. If the id no longer resolves to a
    /// DirectShape, nothing is drawn.
    /// </summary>
    public void MoveBy(XYZ startPoint, XYZ endPoint)
    {
        XYZ offset = endPoint - startPoint;
        Transform rigidTransform = Transform.CreateTranslation(offset);
        List<Curve> selectedCurvesForPreview = curvesForSplit.Select(a => a.CreateTransformed(rigidTransform)).ToList();
        ElementId id = curvesForSplitId;
        DirectShape element = revitDoc.GetElement(id) as DirectShape;
        element?.SetShape(selectedCurvesForPreview.Cast<GeometryObject>().ToList());
    }

    /// <summary>
    /// Each id is checked on its own, so one missing preview does not keep the other from being
    /// deleted.
    /// </summary>
    public void DeleteShapes()
    {
        if (isValidElement(referenceRectangleId))
        {
            revitDoc.Delete(referenceRectangleId);
        }
        if (isValidElement(curvesForSplitId))
        {
            revitDoc.Delete(curvesForSplitId);
        }
    }

    /// <summary>
    /// Both ids are null until MoveCommands has run.
    /// </summary>
    public IList<ElementId> GetPreviewers()
    {
        return new List<ElementId>
        {
            referenceRectangleId,
            curvesForSplitId
        };
    }

    public void MoveCommands(Document doc, IList<IEditCommand> commands)
    {
        setupEnvironment(doc);
        BoundingBoxXYZ externalBox = getCommonBox(commands);

        IList<Curve> curves = get12LinesOfBox(externalBox);
        setModelLinesStyle(curves);
        List<GeometryObject> geom = curves.Cast<GeometryObject>().ToList();
        referenceRectangleId = ServiceContainer.GetGeometryHost().GetNewPreviewElement(geom);

        curvesForSplit = curves.Select(a => a.CreateTransformed(Transform.CreateTranslation(XYZ.BasisX * 500))).ToList();
        List<GeometryObject> geom2 = curvesForSplit.Cast<GeometryObject>().ToList();
        curvesForSplitId = ServiceContainer.GetGeometryHost().GetNewPreviewElement(geom2);
    }

    /// <summary>
    /// Pads the min and max of all point positions by 0.001 so a flat or single-point set still has
    /// extent. It needs at least one point, because Min and Max throw InvalidOperationException on
    /// an empty list.
    /// </summary>
    private BoundingBoxXYZ getCommonBox(IList<IEditCommand> commands)
    {
        List<XYZ> points = commands
            .SelectMany(a => a.GetPoints())
            .Select(a => a.GetPosition())
            .ToList();
        double minX = points.Min(a => a.X) - 0.001;
        double minY = points.Min(a => a.Y) - 0.001;
        double minZ = points.Min(a => a.Z) - 0.001;
        double maxX = points.Max(a => a.X) + 0.001;
        double maxY = points.Max(a => a.Y) + 0.001;
        double maxZ = points.Max(a => a.Z) + 0.001;
        return new BoundingBoxXYZ
        {
            Min = new XYZ(minX, minY, minZ),
            Max = new XYZ(maxX, maxY, maxZ)
        };
    }

    private void setModelLinesStyle(IList<Curve> curves)
    {
        ServiceContainer.GetInterfaceManager().SetLineStyle(curves, InnerLineStyle.Move);
    }

    #region show box
    /// <summary>
    /// Must run before getViewDirection, which reads activeView.
    /// </summary>
    private void setupEnvironment(Document doc)
    {
        revitDoc = doc;
        activeView = doc.ActiveView;
    }

    private BoundingBoxXYZ getCommonBox(IList<Element> elements)
    {
        return revitDoc.GetElementsCommonBox(elements);
    }

    /// <summary>
    /// Grows the box by 1 on every side and extrudes its bottom rectangle up. Example: Min (0,0,0)
    /// and Max (10,5,2) give a base from (-1,-1,-1) to (11,6,-1) with height 4, reaching Z 3.
    /// </summary>
    private Solid createSolid(BoundingBoxXYZ box)
    {
        XYZ p1 = new XYZ(box.Min.X - 1, box.Min.Y - 1, box.Min.Z - 1);
        XYZ p2 = new XYZ(box.Max.X + 1, box.Min.Y - 1, box.Min.Z - 1);
        XYZ p3 = new XYZ(box.Max.X + 1, box.Max.Y + 1, box.Min.Z - 1);
        XYZ p4 = new XYZ(box.Min.X - 1, box.Max.Y + 1, box.Min.Z - 1);
        Line l1 = Line.CreateBound(p1, p2);
        Line l2 = Line.CreateBound(p2, p3);
        Line l3 = Line.CreateBound(p3, p4);
        Line l4 = Line.CreateBound(p4, p1);

        List<Curve> loop1 = new List<Curve>();
        loop1.Add(l1);
        loop1.Add(l2);
        loop1.Add(l3);
        loop1.Add(l4);
        double height = box.Max.Z - box.Min.Z + 2;
        CurveLoop curveLoop = CurveLoop.Create(loop1);
        List<CurveLoop> curveLoops = new List<CurveLoop> { curveLoop };
        Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, XYZ.BasisZ, height);
        Solid newSolid = SolidUtils.CreateTransformed(solid, box.Transform);
        return newSolid;
    }

    /// <summary>
    /// The base point depends on the view direction, and the cutter and the extrusion analysis both
    /// get the plane built from the two.
    /// </summary>
    private IList<Curve> get12LinesOfBox(BoundingBoxXYZ box)
    {
        Solid solid = createSolid(box);
        XYZ ViewDirectionVector = getViewDirection();
        XYZ basePoint = getProjectionPoint(solid, ViewDirectionVector);
        Plane plane = getProjectionPlane(ViewDirectionVector, basePoint);
        surfacePointsIntersectionManager.SetCutPlaneDrawings(ViewDirectionVector, basePoint);
        IList<Curve> elementCurvesViewProj = getEdgesDirectedOnSomePoint(solid, plane);
        return elementCurvesViewProj;
    }

    private IList<Curve> getEdgesDirectedOnSomePoint(Solid solid, Plane plane)
    {
        // ExtrusionAnalyzer finds the solid's outline along the plane normal; the edges of every
        // loop of its base face are merged into one list.
        List<CurveLoop> profiles = ExtrusionAnalyzer
            .Create(solid, plane, plane.Normal)
            .GetExtrusionBase()
            .GetEdgesAsCurveLoops()
            .ToList();
        return profiles.SelectMany(a => a).ToList();
    }

    private Plane getProjectionPlane(XYZ ViewDirectionVector, XYZ basePoint)
    {
        return Plane.CreateByNormalAndOrigin(ViewDirectionVector, basePoint);
    }

    /// <summary>
    /// Expresses each distinct vertex, where points within 1E-05 count as one, in a frame whose Z
    /// axis is the view direction. It returns the vertex with the smallest local X + Y.
    /// </summary>
    private XYZ getProjectionPoint(Solid solid, XYZ ViewDirectionVector)
    {
        List<XYZ> vertices =
            solid.Edges
            .Cast<Edge>()
            .SelectMany(a => a.Tessellate())
            .Distinct(new XYZComparer(1E-05))
            .ToList();
        Plane plane = Plane
            .CreateByNormalAndOrigin(
            ViewDirectionVector,
            XYZ.Zero);
        Transform eigenValueTransform = Transform.Identity;
        eigenValueTransform.Origin = plane.Origin;
        eigenValueTransform.BasisX = plane.XVec;
        eigenValueTransform.BasisY = plane.YVec;
        eigenValueTransform.BasisZ = plane.Normal;
        return
            (from a in
                 (from a
                      in vertices
                  select new ValueTuple<XYZ, XYZ>(a, eigenValueTransform.Inverse.OfPoint(a)))
             orderby
                 a.Item2.X + a.Item2.Y
             select a).FirstOrDefault().Item1;
    }

    private XYZ getViewDirection()
    {
        XYZ ViewDirectionVector = activeView.ViewDirection;
        // A view that looks noticeably up or down is treated as looking along +Z. For example, an
        // isometric direction (0.577, 0.577, 0.577) counts as a plan view, while near-horizontal
        // elevations keep their own direction.
        if (Math.Abs(ViewDirectionVector.Z) > 0.1)
        {
            ViewDirectionVector = XYZ.BasisZ;
        }
        return ViewDirectionVector;
    }

    /// <summary>
    /// Returns false for a null id, the invalid id, an id with no element, or an element that is no
    /// longer valid, so Delete only reaches live previews.
    /// </summary>
    private bool isValidElement(ElementId id)
    {
        if ((id != null) && (!id.Equals(ElementId.InvalidElementId)))
        {
            return revitDoc.GetElement(id)?.IsValidObject ?? false;
        }
        return false;
    }
    #endregion
}
