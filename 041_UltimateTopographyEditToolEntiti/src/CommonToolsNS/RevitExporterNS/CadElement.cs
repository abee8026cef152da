/*
 * Wraps one imported CAD instance, found in the host document or through a Revit link, and splits
 * its geometry into one CadLayerGroup per layer. Each constructor resolves the document that owns
 * the instance and the transform to apply, then passes each layer's items to CadLayerGroup.
 * CreateBoxOnEveryView builds, for each view, a transparent generic-model DirectShape around that
 * view's layer geometry and hides it in the other views. ChangeLayersSelection sets which layers
 * are selected, and RehideElements and HideAllElements act on that selection.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Classes.Utils;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.Model;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.ViewModel;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS;

internal class CadElement
{
    private readonly Document _hostDoc;

    public Reference Reference { get; }
    public IList<CadLayerGroup> Layers { get; }
    /// <summary>
    /// Only the first constructor initializes this list; after the second constructor it stays null
    /// until CreateBoxOnEveryView assigns it.
    /// </summary>
    public List<ElementId> DirectcShapesIds { get; set; }

    public CadElement(Document hostDoc, IGrouping<Reference, CadGeomElement> group)
    {
        Reference = group.Key;
        _hostDoc = hostDoc;
        // The link transform is applied after the instance transform, so instance coordinates map
        // into the link document first and then into the host.
        Transform transform = GetLinkTransform() * GetInstanceTransform();

        Document instanceDoc = GetInstanceDoc();
        // One CadLayerGroup is made per distinct LayerId, in the order each layer first appears in
        // the group.
        Layers = group.ToList()
            .GroupBy(x => x.LayerId).Select(s => new CadLayerGroup(s, instanceDoc, _hostDoc, transform)).ToList();

        DirectcShapesIds = new List<ElementId>();
    } 

    public CadElement(Document hostDoc, IGrouping<Reference, VisibilityResult> group)
    {
        Reference = group.Key;
        _hostDoc = hostDoc;
        Transform linkTransform = GetLinkTransform();

        Document instanceDoc = GetInstanceDoc();
        // Layers are keyed by graphic style reference, compared with ReferenceComparer. Only the
        // link transform is passed, together with this element's Reference.
        Layers = group.ToList().GroupBy(x => x.GraphicStylereference, new ReferenceComparer())
                .Select(s => new CadLayerGroup(s, instanceDoc, _hostDoc, linkTransform, Reference))
                .ToList();
    }

    /// <summary>
    /// Returns the total transform of an import instance placed in the host, or of the import
    /// instance inside the linked document reached by LinkedElementId. Returns null when the
    /// reference resolves to neither.
    /// </summary>
    private Transform GetInstanceTransform()
    {
        Element host = _hostDoc.GetElement(Reference);
        if (host is ImportInstance instance)
            return instance.GetTotalTransform();

        if (host is not RevitLinkInstance link)
            return null;

        if (link.GetLinkDocument().GetElement(Reference.LinkedElementId) is not ImportInstance link2)
            return null;

        return link2.GetTotalTransform();
    }

    /// <summary>
    /// For a linked reference the geometry lives in the link document; otherwise it lives in the
    /// host.
    /// </summary>
    private Document GetInstanceDoc()
    {
        if (_hostDoc.GetElement(Reference) is not RevitLinkInstance link)
            return _hostDoc;

        return link.GetLinkDocument();
    }

    /// <summary>
    /// Non-link references need no link placement, so identity leaves the instance transform
    /// unchanged.
    /// </summary>
    private Transform GetLinkTransform()
    {
        if (_hostDoc.GetElement(Reference) is not RevitLinkInstance link)
            return Transform.Identity;

        return link.GetTotalTransform();
    }

    /// <summary>
    /// Views with no usable geometry are skipped, so the result can hold fewer ids than there are
    /// views. DirectcShapesIds is replaced, not extended. Creating shapes and hiding elements
    /// changes the host document, so a transaction must be open.
    /// </summary>
    public IList<ElementId> CreateBoxOnEveryView(IList<View> views)
    {
        DirectShape boundingBox = null;
        List<ElementId> ids = new List<ElementId>();
        
        foreach (var view in views)
        {
            boundingBox = CreateBBOnView(view);
            if (boundingBox is null)
                continue;

            // Hiding each box in every other listed view leaves exactly one box visible per view.
            HideOnViews(boundingBox, views.Where(x => x != view).ToList());
            SetTransparency(boundingBox, view);
            
            ids.Add(boundingBox.Id);
        }

        DirectcShapesIds = ids;
        
        return ids;
    }

    private void SetTransparency(DirectShape directShape, View view)
    {
        if (!view.AreGraphicsOverridesAllowed())
            return;

        OverrideGraphicSettings graphicSettings = view.GetElementOverrides(directShape.Id);
        if (graphicSettings is null)
            return;
        
        // A value of 100 makes the box surfaces fully transparent, so the CAD lines stay visible
        // through it.
        graphicSettings.SetSurfaceTransparency(100);
        
        view.SetElementOverrides(directShape.Id, graphicSettings);
    }
    
    private void HideOnViews(DirectShape directShape, List<View> views)
    {
        foreach (var view in views)
        {
            // Views where the shape cannot be hidden, or is already hidden, are not passed to
            // HideElements.
            if (!directShape.CanBeHidden(view) || directShape.IsHidden(view))
                continue;
            
            view.HideElements(new List<ElementId> {directShape.Id});
        }
    }
    
    private DirectShape CreateBBOnView(View view)
    {
        List<GeometryObject> geomObjects = Layers
            .SelectMany(s => s.CollectGeomObjectByView(view)).ToList();

        BoundingBoxXYZ bbox = GetBBox(geomObjects);
        if (bbox is null)
            return null;

        Solid solid = CreateSolidFromBB(bbox);
        if (solid is null)
            return null;

        DirectShape directShape =
            DirectShape.CreateElement(_hostDoc, new ElementId(BuiltInCategory.OST_GenericModel));
        
        directShape.SetShape(new List<GeometryObject> {solid});

        return directShape;
    }
    
    private BoundingBoxXYZ GetBBox(IList<GeometryObject> geomObjects)
    {
        var points = TesselateGeomObjects(geomObjects);
        if (!points.Any())
            return null;

        // 5 / 304.8 is 5 mm in feet, Revit's internal length unit. For points with X from 0 to 10
        // ft, minX is about -0.0164 and maxX about 10.0164.
        const double offset = 5 / 304.8;

        double minX = points.Min(s => s.X) - offset;
        double maxX = points.Max(s => s.X) + offset;
        double minY = points.Min(s => s.Y) - offset;
        double maxY = points.Max(s => s.Y) + offset;
        double minZ = points.Min(s => s.Z) - offset;
        double maxZ = points.Max(s => s.Z) + offset;
        
        XYZ min = new XYZ(minX, minY, minZ);
        XYZ max = new XYZ(maxX, maxY, maxZ);

        BoundingBoxXYZ result = new BoundingBoxXYZ
        {
            Min = min,
            Max = max,
        };
        
        return result;
    }
    
    private Solid CreateSolidFromBB(BoundingBoxXYZ bbox)
    {
        try
        {
            // The base rectangle lies at Min.Z and is extruded upward along Z.
            XYZ p0 = new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z);
            XYZ p1 = new XYZ(bbox.Max.X, bbox.Min.Y, bbox.Min.Z);
            XYZ p2 = new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Min.Z);
            XYZ p3 = new XYZ(bbox.Min.X, bbox.Max.Y, bbox.Min.Z);

            Line l0 = Line.CreateBound(p0, p1);
            Line l1 = Line.CreateBound(p1, p2);
            Line l2 = Line.CreateBound(p2, p3);
            Line l3 = Line.CreateBound(p3, p0);

            List<Curve> curves = new List<Curve>
            {
                l0, l1, l2, l3
            };
            
            const double offset = 10 / 304.8;
            // The height adds 10 mm on top of the padded Z span. For flat geometry at Z = 0 the
            // span is about 0.0328 ft and the height about 0.0656 ft, so the solid still has
            // thickness.
            double height = (bbox.Max.Z - bbox.Min.Z) + offset;
            
            CurveLoop curveLoop = CurveLoop.Create(curves);
            Solid solid = SolidUtils.CreateTransformed(
                GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> {curveLoop}, XYZ.BasisZ, height), bbox.Transform);

            return solid;
        }
        catch (Exception)
        {
            return null;
        }
    }

    private IList<XYZ> TesselateGeomObjects(IList<GeometryObject> geomObjects)
    {
        var points = geomObjects.SelectMany(TesselateGeomObject).ToList();
        return points;
    }

    /// <summary>
    /// Only curves and polylines add points; solids, meshes and other geometry add none.
    /// </summary>
    private IList<XYZ> TesselateGeomObject(GeometryObject geometryObject)
    {
        if (geometryObject is Curve c)
            return c.Tessellate();
        
        if (geometryObject is PolyLine poly)
            return poly.GetCoordinates();
            
        return new List<XYZ>();
    }

    /// <summary>
    /// Returns one ListViewElement per layer, in the same order as Layers.
    /// </summary>
    public IList<ListViewElement> CollectListViewElements()
    {
        return Layers
            .Select(s => new ListViewElement(s))
            .ToList();
    }

    /// <summary>
    /// A layer whose LayerId is missing from the list becomes deselected.
    /// </summary>
    public void ChangeLayersSelection(IList<ElementId> selectedLayerIds)
    {
        foreach (CadLayerGroup layerGroup in Layers)
        {
            layerGroup.IsSelected = selectedLayerIds.Contains(layerGroup.LayerId);
        }
    }

    /// <summary>
    /// Selected layers get their elements created and all other layers are hidden.
    /// </summary>
    public void RehideElements()
    {
        foreach (CadLayerGroup layerGroup in Layers)
        {
            if (layerGroup.IsSelected)
                layerGroup.CreateElements();
            else
                layerGroup.HideElements();
        }
    }

    /// <summary>
    /// Only selected layers are hidden here; unselected layers are left as they are.
    /// </summary>
    public void HideAllElements()
    {
        foreach (CadLayerGroup layerGroup in Layers)
        {
            if (layerGroup.IsSelected)
                layerGroup.HideElements();
        }
    }
}
