/*
 * Highlights an element of the host document by making the original 95% transparent in each given
 * view. It then lays a DirectShape copy over the element, with colour overrides and, depending on
 * the mode, painted faces. Highlite stores each view's original overrides before changing them,
 * and Unhighlite puts those back and deletes the copy, so the two are called as a pair over the
 * same views. Elements without a small mesh go through the topography simplifier first.
 * GetConnectedElementReferences returns a parent topography's sub-regions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlignToSurface;
using AlignToSurface.Entities.Common;
using AlignToSurface.Entities.SelectedElement;
using AlignToSurface.Entities.TopoSimplifierNS;
using AlignToSurface.Tools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

internal sealed class SelectedElementHighlighter2 : ISelectedElement
{
    private ElementId elementId;

    private ElementId directShapeId;

    private Document document;

    /// <summary>
    /// The element's overrides as they were before dimming, keyed by view id; Unhighlite looks each
    /// view up here.
    /// </summary>
    private Dictionary<ElementId, OverrideGraphicSettings> originalOverrides;

    private readonly Reference reference;

    public SelectedElementHighlighter2(Document document, Reference reference)
    {
        this.elementId = reference.ElementId;
        this.document = document;
        this.originalOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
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
        this.MakeOriginalTransparent(options);
        this.CreateHighlightShape();
        this.ApplyHighlightMode(options);
    }

    private void MakeOriginalTransparent(HighliteOptions options)
    {
        foreach (View view in options.ViewList)
        {
            // Add throws on a duplicate key, so a view listed twice, or a second Highlite on the
            // same instance, fails at this point.
            this.originalOverrides.Add(view.Id, view.GetElementOverrides(this.elementId));
            // A second read is the one modified and written back; the first read is what gets
            // stored for restoring.
            OverrideGraphicSettings elementOverrides = view.GetElementOverrides(this.elementId);
            elementOverrides.SetSurfaceTransparency(95);
            view.SetElementOverrides(this.elementId, elementOverrides);
        }
    }

    private void CreateHighlightShape()
    {
        // Small meshes keep their full geometry, and the identity transform is used because the
        // element is in this document. Larger ones are simplified with the same 3000 cap.
        if (this.IsSmallMesh())
        {
            List<GeometryObject> geometry = GeomUtils.GetGeometryObjectWithModifyToSolid(this.document.GetElement(this.elementId), Transform.Identity);
            DirectShape directShape2 = GeomUtils.CreateDirectShape(geometry, this.document, true);
            this.directShapeId = directShape2.Id;
            return;
        }
        IList<GeometryObject> simplified = new AlignToSurface.Entities.TopoSimplifierNS.TopoSimplifier().Simplify(this.document.GetElement(this.elementId) as TopographySurface, 3000);
        DirectShape directShape = GeomUtils.CreateDirectShape(this.ToSolids(simplified).Cast<GeometryObject>().ToList<GeometryObject>(), this.document, true);
        this.directShapeId = directShape.Id;
    }

    private IList<Solid> ToSolids(IList<GeometryObject> geometryObjects)
    {
        return geometryObjects.SelectMany(new Func<GeometryObject, IEnumerable<Solid>>(this.ToSolids)).ToList<Solid>();
    }

    private IEnumerable<Solid> ToSolids(GeometryObject geometryObject)
    {
        // Solids pass through unchanged, meshes are extruded into solids, and other geometry
        // objects are dropped.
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

    private void ApplyHighlightMode(HighliteOptions options)
    {
        // StandardAndRealistic applies the overrides before painting; an undefined mode throws
        // ArgumentOutOfRangeException after the shape has already been created.
        switch (options.HighlightMode)
        {
            case HighliteMode.StandardOnly:
                this.ApplyStandardOverrides(options);
                return;

            case HighliteMode.RealisticOnly:
                this.PaintRealistic();
                return;

            case HighliteMode.StandardAndRealistic:
                this.ApplyStandardOverrides(options);
                this.PaintRealistic();
                return;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void PaintRealistic()
    {
        MaterialManager.PaintFaces(this.document.GetElement(this.directShapeId));
    }

    private bool IsSmallMesh()
    {
        // Uses the first Mesh in the element's geometry; with no mesh the element is not small.
        Mesh mesh = this.document.GetElement(this.elementId).get_Geometry(new Options()).FirstOrDefault((GeometryObject g) => g is Mesh) as Mesh;
        return mesh != null && mesh.Vertices.Count < 3000;
    }

    private void ApplyStandardOverrides(HighliteOptions options)
    {
        foreach (View view in options.ViewList)
        {
            OverrideGraphicSettings elementOverrides = view.GetElementOverrides(this.directShapeId);
            // An InvalidElementId pattern leaves the existing surface and cut patterns, while the
            // colours are still set.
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
            // Projection lines are drawn in the highlight colour with the given line pattern at
            // weight 8.
            elementOverrides.SetProjectionLineColor(options.Color);
            elementOverrides.SetProjectionLinePatternId(options.SolidLinePatternId);
            elementOverrides.SetProjectionLineWeight(8);
            if (options.IsSemiTransparent)
            {
                elementOverrides.SetSurfaceTransparency(50);
            }
            view.SetElementOverrides(this.directShapeId, elementOverrides);
        }
    }

    public void Unhighlite(HighliteOptions options)
    {
        foreach (View view in options.ViewList)
        {
            // Restores each view from the stored overrides; a view that Highlite never saw throws
            // KeyNotFoundException.
            view.SetElementOverrides(this.elementId, this.originalOverrides[view.Id]);
        }
        this.document.Delete(this.directShapeId);
    }

    public IList<Reference> GetConnectedElementReferences()
    {
        TopographySurface topographySurface = this.document.GetElement(this.elementId) as TopographySurface;
        if (topographySurface == null)
        {
            return new List<Reference>();
        }
        bool flag = topographySurface.IsSiteSubRegion || topographySurface.IsAssociatedWithBuildingPad;
        if (flag)
        {
            return new List<Reference>();
        }
        IList<ElementId> hostedSubRegionIds = topographySurface.GetHostedSubRegionIds();
        IEnumerable<Element> enumerable = hostedSubRegionIds.Select(new Func<ElementId, Element>(this.document.GetElement));
        // Sub-regions are in this document, so plain element references are returned with no link
        // conversion.
        return enumerable.Select((Element e) => new Reference(e)).ToList<Reference>();
    }
}
