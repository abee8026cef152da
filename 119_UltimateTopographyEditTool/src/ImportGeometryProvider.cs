/*
 * Supplies curve geometry from an import instance, either in the active document or inside a
 * linked model, grouped by graphics style. Initialize must run first because it sets the document
 * and the cache. Each reference is read and flattened once, and later requests for an equal
 * reference reuse the cached lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ImportGeometryProvider : IGeometryProvider
{
    private Document document;
    private IList<GeometryLookup> lookups;
    public ImportGeometryProvider()
    {
    }

    public void Initialize(Autodesk.Revit.UI.UIApplication application)
    {
        document = application.ActiveUIDocument.Document;
        lookups = new List<GeometryLookup>();
    }

    public IList<GeometryObject> GetTransformedGeometry(
      Reference reference,
      ElementId styleId        )
    {
        // When the reference does not resolve to an import instance there is no lookup, and the
        // caller gets a new empty list instead of null.
        return GetOrCreateLookup(reference)?.GetGeometry(styleId) ?? new List<GeometryObject>();
    }

    private GeometryLookup GetOrCreateLookup(Reference reference)
    {
        return FindLookup(reference) ?? CreateLookup(reference);
    }

    private GeometryLookup CreateLookup(Reference reference)
    {
        var importInstance = GetImportInstance(reference);
        // A null result is not cached, so every later request for the same reference repeats the
        // element search.
        if (importInstance == null)
            return default;

        // Geometry is read with default Options and an identity transform. Nested elements and
        // instances are then flattened so each leaf curve can be grouped by its GraphicsStyleId.
        Dictionary<ElementId, List<GeometryObject>> geometryByStyle = importInstance.get_Geometry(new Options())
                  .GetTransformed(Transform.Identity)
                  .SelectMany(a => FlattenGeometry(a))
                  .GroupBy(a => a.GraphicsStyleId)
                  .ToDictionary(a => a.Key, a => a.ToList());

        GeometryLookup lookup = new GeometryLookup(reference, geometryByStyle);
        lookups.Add(lookup);

        return lookup;
    }

    private IList<GeometryObject> FlattenGeometry(GeometryObject geometry)
    {
        switch (geometry)
        {
            case Arc:
                return new List<GeometryObject> { geometry };

            case Autodesk.Revit.DB.Ellipse:
                return new List<GeometryObject> { geometry };

            case HermiteSpline:
                return new List<GeometryObject> { geometry };

            case Autodesk.Revit.DB.Line:
                return new List<GeometryObject> { geometry };

            case NurbSpline:
                return new List<GeometryObject> { geometry };

            case Autodesk.Revit.DB.Curve:
                return new List<GeometryObject> { geometry };

            case GeometryElement geo:
                return geo.SelectMany(node => FlattenGeometry(node)).ToList();

            // GetInstanceGeometry applies the instance's transform, so nested curves come out in
            // the enclosing coordinates.
            case GeometryInstance instance:
                {
                    var geom = instance
                        .GetInstanceGeometry() // returns GeometryElement (IEnumerable<GeometryObject>)
                        .SelectMany(node => FlattenGeometry(node))
                        .ToList();
                    return geom;
                }


            case PolyLine:
                return new List<GeometryObject> { geometry };

            // Solids, meshes, points and any other type are dropped, so only curves and polylines
            // reach the style groups.
            default:
                return new List<GeometryObject>();
        }
    }

    private ImportInstance GetImportInstance(Reference reference)
    {
        Element element = document.GetElement(reference);

        // For a link, the element is looked up in the linked document by LinkedElementId, because
        // the reference's own element is the link instance.
        return element is RevitLinkInstance link
            ? link.GetLinkDocument().GetElement(reference.LinkedElementId) as ImportInstance
            : element as ImportInstance;
    }

    private GeometryLookup FindLookup(Reference reference)
    {
        var comparer = new ReferenceEqualityComparer();
        // Linear search over all cached lookups, using the comparer's notion of equal references.
        return lookups.FirstOrDefault(lookup => comparer.Equals(lookup.GetReference(), reference));
    }
}
