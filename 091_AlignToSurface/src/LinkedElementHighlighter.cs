/*
 * Highlights an element that lives inside a linked Revit model by building a DirectShape copy of
 * its geometry in the host document and overriding that copy's graphics in each given view.
 * Highlite creates the shape first, storing its id, and then applies per-view overrides and paints
 * its faces. Unhighlite deletes that shape, so it depends on Highlite having run. Large topography
 * surfaces are simplified before being turned into solids, and GetConnectedElementReferences
 * reports a parent topography's sub-regions as link references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlignToSurface.Entities.SelectedElement;
using AlignToSurface.Entities.TopoSimplifierNS;
using AlignToSurface.Tools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

internal sealed class LinkedElementHighlighter : ISelectedElement
{
    /// <summary>
    /// Reference picked through a link: its ElementId names the RevitLinkInstance in the host, and
    /// LinkedElementId names the element inside the linked document.
    /// </summary>
    private Reference reference;

    /// <summary>
    /// Id of the DirectShape built by Highlite; ApplyOverrides and Unhighlite both act on this id.
    /// </summary>
    private ElementId directShapeId;

    private Document document;

    public LinkedElementHighlighter(Document document, Reference reference)
    {
        this.document = document;
        this.reference = reference;
    }

    public Reference Reference
    {
        get
        {
            return this.reference;
        }
    }

    public void Highlite(HighliteOptions options)
    {
        this.CreateHighlightShape();
        this.ApplyOverrides(options);
    }

    private void CreateHighlightShape()
    {
        RevitLinkInstance revitLinkInstance = this.document.GetElement(this.reference) as RevitLinkInstance;
        // The total transform maps linked-model coordinates into host coordinates, so the copied
        // geometry sits where the linked element is displayed.
        Transform totalTransform = revitLinkInstance.GetTotalTransform();
        Element element = revitLinkInstance.GetLinkDocument().GetElement(this.reference.LinkedElementId);
        DirectShape directShape = GeomUtils.CreateDirectShape(this.GetHighlightGeometry(element, totalTransform), this.document, true);
        this.directShapeId = directShape.Id;
    }

    private List<GeometryObject> GetHighlightGeometry(Element element, Transform transform)
    {
        TopographySurface topoSurf = element as TopographySurface;
        // A topography whose first mesh has 3000 or more vertices, or that has no mesh, goes
        // through the simplifier. Other elements and small surfaces take the generic conversion
        // path.
        bool flag = topoSurf != null && !this.IsSmallMesh(topoSurf);
        if (flag)
        {
            IList<GeometryObject> geometryObjects = new AlignToSurface.Entities.TopoSimplifierNS.TopoSimplifier().Simplify(topoSurf, 3000);
            // Simplifier output is in link coordinates, so each solid is transformed after
            // conversion; the 3000 cap is the same figure as the IsSmallMesh threshold.
            return this.ToSolids(geometryObjects).Select((Solid solid) => SolidUtils.CreateTransformed(solid, transform)).Cast<GeometryObject>().ToList<GeometryObject>();
        }
        // The generic path is handed the link transform and receives the geometry without further
        // transformation here.
        return GeomUtils.GetGeometryObjectWithModifyToSolid(element, transform);
    }

    private IList<Solid> ToSolids(IList<GeometryObject> geometryObjects)
    {
        return geometryObjects.SelectMany(new Func<GeometryObject, IEnumerable<Solid>>(this.ToSolids)).ToList<Solid>();
    }

    private IEnumerable<Solid> ToSolids(GeometryObject geometryObject)
    {
        // Solids pass through unchanged, meshes are extruded into solids by GeomUtils, and any
        // other geometry object is dropped as an empty list.
        Solid solid = geometryObject as Solid;
        if (solid != null)
        {
            return new List<Solid>
            {
                solid
            };
        }
        Mesh mesh = geometryObject as Mesh;
        if (mesh != null)
        {
            return GeomUtils.ExtrudeMesh(mesh);
        }
        return new List<Solid>();
    }

    private void ApplyOverrides(HighliteOptions options)
    {
        foreach (View view in options.ViewList)
        {
            // Starts from the shape's current overrides in that view, so any settings not touched
            // below are kept.
            OverrideGraphicSettings elementOverrides = view.GetElementOverrides(this.directShapeId);
            // An InvalidElementId pattern leaves the existing surface and cut patterns as they
            // are, while the colours are still applied.
            if (!options.SolidFillPaternId.Equals(ElementId.InvalidElementId))
            {
                elementOverrides.SetSurfaceForegroundPatternId(options.SolidFillPaternId);
            }
            elementOverrides.SetSurfaceForegroundPatternColor(options.Color);
            if (!options.SolidFillPaternId.Equals(ElementId.InvalidElementId))
            {
                elementOverrides.SetCutForegroundPatternId(options.SolidFillPaternId);
            }
            elementOverrides.SetCutForegroundPatternColor(options.Color);
            if (options.IsSemiTransparent)
            {
                // 50 is the surface transparency percentage used when the options ask for
                // semi-transparency.
                elementOverrides.SetSurfaceTransparency(50);
            }
            view.SetElementOverrides(this.directShapeId, elementOverrides);
        }
        // Faces are painted once, on the shape element itself, after all views have been
        // overridden.
        MaterialManager.PaintFaces(this.document.GetElement(this.directShapeId));
    }

    public void Unhighlite(HighliteOptions options)
    {
        // Only the copy is removed; the linked element itself was never overridden, so nothing
        // needs restoring.
        this.document.Delete(this.directShapeId);
    }

    public IList<Reference> GetConnectedElementReferences()
    {
        RevitLinkInstance revitLinkInstance = this.document.GetElement(this.reference) as RevitLinkInstance;
        Document linkDocument = revitLinkInstance.GetLinkDocument();
        TopographySurface topographySurface = linkDocument.GetElement(this.reference.LinkedElementId) as TopographySurface;
        if (topographySurface == null)
        {
            return new List<Reference>();
        }
        // Sub-regions and building-pad surfaces yield an empty list; only a parent topography
        // reports its hosted sub-regions.
        bool flag = topographySurface.IsSiteSubRegion || topographySurface.IsAssociatedWithBuildingPad;
        if (flag)
        {
            return new List<Reference>();
        }
        IList<ElementId> hostedSubRegionIds = topographySurface.GetHostedSubRegionIds();
        IEnumerable<Element> enumerable = hostedSubRegionIds.Select(new Func<ElementId, Element>(linkDocument.GetElement));
        IEnumerable<Reference> enumerable2 = enumerable.Select((Element e) => new Reference(e));
        // References built in the linked document go through CreateLinkReference with the same
        // link instance, so they can be used from the host.
        return enumerable2.Select((Reference r) => r.CreateLinkReference(revitLinkInstance)).ToList<Reference>();
    }

    private bool IsSmallMesh(Element element)
    {
        // Takes the first Mesh from the element's geometry with default options; when there is no
        // mesh the element does not count as small.
        Mesh mesh = element.get_Geometry(new Options()).FirstOrDefault((GeometryObject g) => g is Mesh) as Mesh;
        return mesh != null && mesh.Vertices.Count < 3000;
    }
}
