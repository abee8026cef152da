/*
 * Turns the line geometry of one imported or linked topography reference into per-view DirectShape
 * boxes, and exposes its grouped geometry for marking and toggling. Both constructors resolve the
 * document that holds the geometry and a transform into the current model, then bucket the entries
 * into GraphicsStyleGroup items. ExportTopoPointCircles uses those groups for each view. It bounds
 * their points, extrudes a padded box, hides each box in the other views and records the new ids.
 * The marking methods then drive the same groups through their marked flag.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS;
using CurveDrawerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class LinkedElementGeometry
{
    public LinkedElementGeometry(Document document, IGrouping<Reference, GeometryEntry> topoGroup)
    {
        _document = document;
        // The reference must be set before the helper calls below, because each of them reads it
        // through GetReference.
        _topoReference = topoGroup.Key;

        Document exportTopoDocument = GetExportTopoDocument();
        Transform instanceTransform = GetInstanceTransform();
        Transform bimToTopoConvertTransform = GetCurrentToTopoConvertTransform();
        // The instance transform is applied first and the link transform second. This maps
        // geometry inside a linked import into host coordinates; for a host-level import the link
        // part is identity.
        Transform linkTransform = bimToTopoConvertTransform * instanceTransform;
        // Entries are grouped by their element id, so each distinct element becomes one
        // GraphicsStyleGroup.
        _topoPointGroupList = topoGroup.ToList()
            .GroupBy(t => t.Element.Id)
            .Select(g => new GraphicsStyleGroup(exportTopoDocument, g, linkTransform)).ToList();
        // Starts with an empty id list. Objects built by the other constructor keep a null list
        // until SetElementIds or ExportTopoPointCircles runs.
        SetElementIds(new List<ElementId>());
    }
    public LinkedElementGeometry(Document document, IGrouping<Reference, SelectionContext> convertTopoGroup)
    {
        _topoReference = convertTopoGroup.Key;
        _document = document;
        Document exportTopoDocument = GetExportTopoDocument();
        Transform bimTransform = GetCurrentToTopoConvertTransform();
        // Only the link transform is used here, and entries are grouped by reference using
        // ReferenceComparer rather than by element id.
        _topoPointGroupList = convertTopoGroup.ToList()
            .GroupBy(t => t.Reference, new ReferenceComparer()).Select(g => new GraphicsStyleGroup(exportTopoDocument, g, bimTransform)).ToList();
    }

    public Reference GetReference()
    {
        return _topoReference;
    }
    public IList<GraphicsStyleGroup> GetItems()
    {
        return _topoPointGroupList;
    }
    public List<ElementId> GetElementIds()
    {
        return _exportTopoReferences;
    }
    public void SetElementIds(List<ElementId> perfectTopoDirectShapeIdList)
    {
        _exportTopoReferences = perfectTopoDirectShapeIdList;
    }
    private Transform GetInstanceTransform()
    {
        // For a linked import, the reference points at the RevitLinkInstance in the host. The
        // import itself is then found in the link document through LinkedElementId.
        Element topoElement = _document.GetElement(GetReference());
        if (topoElement is ImportInstance importInstance)
        {
            return importInstance.GetTotalTransform();
        }
        else if (topoElement is RevitLinkInstance revitLinkInstance)
        {
            Element importInstanceInLink = revitLinkInstance.GetLinkDocument().GetElement(GetReference().LinkedElementId);
            // Returns null when the linked element is not an ImportInstance. Any element that is
            // neither kind also gives null.
            return (importInstanceInLink as ImportInstance)?.GetTotalTransform();
        }
        return null;
    }
    private Document GetExportTopoDocument()
    {
        Element topoElement = _document.GetElement(GetReference());
        if (topoElement is RevitLinkInstance revitLinkInstance)
        {
            // Geometry for a linked reference lives in the link document, so the groups are built
            // against it rather than the host.
            return revitLinkInstance.GetLinkDocument();
        }
        return _document;
    }
    private Transform GetCurrentToTopoConvertTransform()
    {
        Element topoElement = _document.GetElement(GetReference());
        if (topoElement is RevitLinkInstance revitLinkInstance)
        {
            return revitLinkInstance.GetTotalTransform();
        }
        else
        {
            // Identity when the reference is not a link, so host geometry is left unchanged.
            return Transform.Identity;
        }
    }
    /// <summary>
    /// 在各个视图创建DirectShape格式的拓扑
    /// </summary>
    /// <param name="listView"></param>
    /// <returns></returns>
    public IList<ElementId> ExportTopoPointCircles(IList<View> listView)
    {
        // Views whose groups give no points produce no DirectShape, so the returned list can be
        // shorter than listView.
        List<ElementId> perfectTopoElementIdList = new List<ElementId>();
        foreach (View view in listView)
        {
            DirectShape perfectTopoDirectShape = RevitToBeDeletedPointsDirectShape(view);
            if (perfectTopoDirectShape != null)
            {
                // Each box should show only in the view it was built from, so it is hidden in
                // every other view of the list.
                HideDirectShapeInOtherView(perfectTopoDirectShape, listView.Where(v => v != view).ToList());
                ChangeDirectShapeTransparency(perfectTopoDirectShape, view);
                perfectTopoElementIdList.Add(perfectTopoDirectShape.Id);
            }
        }

        // Replaces any previously stored ids with the ids from this run.
        SetElementIds(perfectTopoElementIdList);
        return perfectTopoElementIdList;
    }

    private void ChangeDirectShapeTransparency(DirectShape perfectTopoDirectShape, View view)
    {
        // Views that refuse overrides, such as some templates or schedules, are skipped without
        // error.
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }
        OverrideGraphicSettings elementGraphicSetting = view.GetElementOverrides(perfectTopoDirectShape.Id);
        if (elementGraphicSetting == null)
        {
            return;
        }
        // Sets surface transparency to 1 on the override's 0–100 scale, then writes the override
        // back to the view.
        elementGraphicSetting.SetSurfaceTransparency(1);
        view.SetElementOverrides(perfectTopoDirectShape.Id, elementGraphicSetting);
    }

    private void HideDirectShapeInOtherView(DirectShape perfectTopoDirectShape, List<View> views)
    {
        foreach (View view in views)
        {
            // The element is only hidden where Revit allows it and where it is not already hidden.
            if (perfectTopoDirectShape.CanBeHidden(view) && !perfectTopoDirectShape.IsHidden(view))
            {
                view.HideElements(new List<ElementId>() { perfectTopoDirectShape.Id });
            }
        }
    }

    private DirectShape RevitToBeDeletedPointsDirectShape(View view)
    {
        // Collects geometry from every group for this view only, so each view gets its own box.
        List<GeometryObject> toDeleteViewObjects = GetItems().SelectMany(p => p.GetGeometryInView(view)).ToList();
        BoundingBoxXYZ pointBoundingBox = GetBoundingBox(toDeleteViewObjects);
        if (pointBoundingBox is null)
        {
            return null;
        }
        Solid solid = GetSolidFromBoundingBoxXYZ(pointBoundingBox);
        if (solid is null)
        {
            return null;
        }
        // The box is created in the current document as a Generic Model, even when the geometry
        // came from a link.
        DirectShape directShape = DirectShape.CreateElement(_document, new ElementId(BuiltInCategory.OST_GenericModel));
        directShape.SetShape(new List<GeometryObject>() { solid });
        return directShape;
    }
    private BoundingBoxXYZ GetBoundingBox(IList<GeometryObject> toDeleteViewObjects)
    {
        IList<XYZ> points = GetPoints(toDeleteViewObjects);
        if (!points.Any())
        {
            return null;
        }
        // Each bound is padded by 1 internal unit. For example, X values 10 to 20 give minX 9 and
        // maxX 21, so the box is never flat even for a single point.
        double minX = points.Min(p => p.X) - 1;
        double maxX = points.Max(p => p.X) + 1;
        double minY = points.Min(p => p.Y) - 1;
        double maxY = points.Max(p => p.Y) + 1;
        double minZ = points.Min(p => p.Z) - 1;
        double maxZ = points.Max(p => p.Z) + 1;

        XYZ bottomLeft = new XYZ(minX, minY, minZ);
        XYZ topRight = new XYZ(maxX, maxY, maxZ);
        return new BoundingBoxXYZ() { Min = bottomLeft, Max = topRight };
    }
    private Solid GetSolidFromBoundingBoxXYZ(BoundingBoxXYZ boundingBox)
    {
        try
        {
            // Create four corners of the base rectangle
            var corner0 = new XYZ(boundingBox.Min.X, boundingBox.Min.Y, boundingBox.Min.Z);
            var corner1 = new XYZ(boundingBox.Max.X, boundingBox.Min.Y, boundingBox.Min.Z);
            var corner2 = new XYZ(boundingBox.Max.X, boundingBox.Max.Y, boundingBox.Min.Z);
            var corner3 = new XYZ(boundingBox.Min.X, boundingBox.Max.Y, boundingBox.Min.Z);

            // Create curves (lines) between corners
            var line01 = Line.CreateBound(corner0, corner1);
            var line12 = Line.CreateBound(corner1, corner2);
            var line23 = Line.CreateBound(corner2, corner3);
            var line30 = Line.CreateBound(corner3, corner0);

            List<Curve> curveList = new List<Curve>();
            curveList.Add(line01);
            curveList.Add(line12);
            curveList.Add(line23);
            curveList.Add(line30);
            /*操作原BoundingBox
             * 如果高度太小，拉伸还没有拉出厚度，拉伸出来就是空了，
             */
            double height = boundingBox.Max.Z - boundingBox.Min.Z + 0.0032808398950131233;

            // Create a CurveLoop
            var curveLoop = CurveLoop.Create(curveList);
            Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { curveLoop }, XYZ.BasisZ, height);
            // A new BoundingBoxXYZ carries an identity Transform, so the solid keeps the
            // coordinates computed above.
            return SolidUtils.CreateTransformed(solid, boundingBox.Transform);
        }
        catch
        {
            // Any geometry exception yields null, and the caller then skips this view.
            return null;
        }
    }
    private IList<XYZ> GetPoints(IList<GeometryObject> geoObjects)
    {
        return geoObjects.SelectMany(p => GetPoints(p)).ToList();
    }
    /// <summary>
    /// 获取几何要素上的点
    /// </summary>
    /// <param name="geometry"></param>
    /// <returns></returns>
    private IList<XYZ> GetPoints(GeometryObject geometry)
    {
        // Curves are tessellated into points and polylines give their vertices. Every other
        // geometry kind contributes nothing to the bounding box.
        if (geometry is Curve curve)
        {
            return curve.Tessellate();
        }
        else if (geometry is PolyLine polyline)
        {
            return polyline.GetCoordinates();
        }
        else
        {
            return new List<XYZ>();
        }
    }
    public IList<CheckableElementItem> GetGeometryRecords()
    {
        return GetItems().Select(p => new CheckableElementItem(p)).ToList();
    }

    public void ChangeExportOtherTopoDirectShapeList(IList<ElementId> elements)
    {
        foreach (GraphicsStyleGroup topoPointGroup in GetItems())
        {
            // Each group is marked exactly when its graphics style id is in the given list, and
            // unmarked otherwise.
            topoPointGroup.SetMarked(elements.Contains(topoPointGroup.GetGraphicsStyleId()));
        }
    }
    public void ToggleItems()
    {
        foreach (GraphicsStyleGroup topoPointGroup in GetItems())
        {
            // Marked groups run ExecuteMembers and unmarked groups run ResetMembers, so every
            // group gets one of the two calls.
            if (topoPointGroup.IsMarked())
            {
                topoPointGroup.ExecuteMembers();
            }
            else
            {
                topoPointGroup.ResetMembers();
            }
        }
    }

    public void HideVisibleItems()
    {
        foreach (GraphicsStyleGroup topoPointGroup in GetItems())
        {
            // Only marked groups are reset, and unmarked groups are left untouched.
            if (topoPointGroup.IsMarked())
            {
                topoPointGroup.ResetMembers();
            }
        }
    }
    private readonly Document _document;
    private readonly Reference _topoReference;
    private readonly IList<GraphicsStyleGroup> _topoPointGroupList;
    private List<ElementId> _exportTopoReferences;
}
