/*
 * Collects faces, or faces and meshes paired with their placement transforms, from the geometry
 * behind a picked Reference. FindFaces resolves the reference to its element, following a Revit
 * link into the linked document when the reference points at a RevitLinkInstance. It reads that
 * element's geometry with references computed, moves it into host coordinates with the link's
 * total transform, and flattens it through TryDownCastToFaces. The two transform-returning walkers
 * keep symbol geometry in its own coordinates and return the accumulated instance transform beside
 * each face or mesh. _document is set at the start of FindFaces and read by the private helpers,
 * so they work only inside that call.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class GeometryFaceCollector : IFaceFinder
{
    private Document _document;

    public IList<Face> FindFaces(Reference nativeReference, Document document)
    {
        _document = document;
        var element = GetElement(nativeReference);
        var elementTransform = GetElementTransform(nativeReference);
        var options = new Options {ComputeReferences = true};
        // For a non-link element the identity transform leaves coordinates unchanged; for a link
        // it maps linked-model coordinates into the host model.
        var elementGeometry = element.get_Geometry(options)
            .GetTransformed(elementTransform);
        return TryDownCastToFaces(elementGeometry);
    }

    private Element GetElement(Reference nativeReference)
    {
        var element = _document.GetElement(nativeReference);
        if (!(element is RevitLinkInstance linkInstance))
            return element;


        var linkDocument = linkInstance.GetLinkDocument();
        return linkDocument.GetElement(nativeReference.LinkedElementId);
    }

    private Transform GetElementTransform(Reference nativeReference)
    {
        // The host element is fetched again here because GetElement returns the linked element,
        // not the link instance that carries the transform.
        if (!(_document.GetElement(nativeReference) is RevitLinkInstance linkInstance))
            return Transform.Identity;

        return linkInstance.GetTotalTransform();
    }

    /// <summary>
    /// Recurses into GeometryElement and into GeometryInstance through its instance geometry, which
    /// is already placed, and expands a Solid into its faces; any other object, such as a curve or
    /// mesh, yields an empty list.
    /// </summary>
    public IList<Face> TryDownCastToFaces(GeometryObject geometry)
    {
        switch (geometry)
        {
            case Face face:
                return new List<Face> {face};
            case GeometryElement geometryElement:
                return geometryElement.SelectMany(TryDownCastToFaces).ToList();
            case GeometryInstance geometryInstance:
                return geometryInstance.GetInstanceGeometry().SelectMany(TryDownCastToFaces).ToList();
            case Solid solid:
                return solid.Faces.Cast<Face>().ToList();
        }


        return new List<Face>();
    }

    public IList<(Face Face, Transform Transform)> TryDownCastToFaceTransform(GeometryObject geometry)
    {
        switch (geometry)
        {
            case Face face:
                return new List<(Face Face, Transform Transform)> {(face, Transform.Identity)};
            case GeometryElement geometryElement:
                return geometryElement.SelectMany(TryDownCastToFaceTransform).ToList();
            case GeometryInstance geometryInstance:
                var transform = geometryInstance.Transform;
                // Transforms are composed inner first: the enclosing instance transform is multiplied
                // by the nested transform on the way back up.
                return geometryInstance.GetSymbolGeometry().SelectMany(TryDownCastToFaceTransform)
                    .Select(i => (i.Face, transform.Multiply(i.Transform)))
                    .ToList();
            case Solid solid:
                return solid.Faces.Cast<Face>().Select(i => (i, Transform.Identity)).ToList();
        }


        return new List<(Face Face, Transform Transform)>();
    }

    /// <summary>
    /// Same walk as TryDownCastToFaceTransform, but only Mesh objects are kept; faces and solids
    /// give an empty list.
    /// </summary>
    public IList<(Mesh Mesh, Transform Transform)> TryDownCastToMeshTransform(GeometryObject geometry)
    {
        switch (geometry)
        {
            case GeometryElement geometryElement:
                return geometryElement.SelectMany(TryDownCastToMeshTransform).ToList();
            case GeometryInstance geometryInstance:
                var transform = geometryInstance.Transform;
                return geometryInstance.GetSymbolGeometry().SelectMany(TryDownCastToMeshTransform)
                    .Select(i => (i.Mesh, transform.Multiply(i.Transform)))
                    .ToList();
            case Mesh mesh:
                return new List<(Mesh Mesh, Transform Transform)> {(mesh, Transform.Identity)};
        }


        return new List<(Mesh Mesh, Transform Transform)>();
    }
}
