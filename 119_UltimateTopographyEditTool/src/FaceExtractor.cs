/*
 * Pulls faces or meshes out of Revit geometry trees by recursing through geometry elements,
 * instances and solids. FindFaces with a reference first resolves the element, reaching into the
 * link document for a link instance. It then reads geometry with references computed and moves it
 * by the link's total transform before flattening. The other two methods return each leaf with the
 * product of the instance transforms above it.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FaceExtractor : IFaceFinder
{
    /// <summary>
    /// Shared with GetElement and GetLinkTransform, so FindFaces must set it before calling them.
    /// </summary>
    private Document document;

    public IList<Face> FindFaces(
        Reference reference, Document document)
    {
        this.document = document;
        var element = GetElement(reference);
        var transform = GetLinkTransform(reference);

        var geometryElement = element
            .get_Geometry(new Options
            {
                ComputeReferences = true
            })
            .GetTransformed(transform);

        // For a non-link element the transform is Identity, so the geometry keeps its own
        // coordinates.
        return FindFaces(geometryElement);
    }

    private Element GetElement(Reference reference)
    {
        var element = document.GetElement(reference);

        // For a link the reference's LinkedElementId names the element inside the link document.
        return element is RevitLinkInstance instance ? instance.GetLinkDocument().GetElement(reference.LinkedElementId) : element;
    }

    private Transform GetLinkTransform(Reference reference)
    {
        var element = document.GetElement(reference);

        return element is not RevitLinkInstance instance ? Transform.Identity : instance.GetTotalTransform();
    }

    public IList<Face> FindFaces(GeometryObject geometryObject)
    {
        switch (geometryObject)
        {
            // Face and Solid are leaves; any other geometry kind gives an empty list.
            case Face faceObject:
                return new List<Face> { faceObject };
            case GeometryElement geometryElement:
                return geometryElement
                    .SelectMany(FindFaces)
                    .ToList();
            case GeometryInstance geometryInstance:
                // Instance geometry is already placed in the instance's coordinates, so no
                // transform is carried here.
                return geometryInstance.GetInstanceGeometry()
                    .SelectMany(FindFaces)
                    .ToList();
            case Solid solidObject:
                return solidObject.Faces
                    .Cast<Face>()
                    .ToList();
            default:
                return new List<Face>();
        }
    }

    public IList<(Face, Transform)> GetFacesWithTransforms(GeometryObject geometryObject)
    {
        switch (geometryObject)
        {
            case Face faceObject:
                // A leaf starts with Identity and picks up transforms on the way back up.
                return new List<(Face, Transform)> { (faceObject, Transform.Identity) };
            case GeometryElement geometryElement:
                return geometryElement
                    .SelectMany(GetFacesWithTransforms)
                    .ToList();
            case GeometryInstance geometryInstance:
                // Symbol geometry is in the symbol's own coordinates, so the outer transform
                // multiplies each inner one. Example: an instance moving by (10,0,0) holding an
                // instance moving by (0,5,0) pairs its faces with a transform moving by (10,5,0).
                var transform = geometryInstance.Transform;

                return geometryInstance.GetSymbolGeometry()
                    .SelectMany(GetFacesWithTransforms)
                    .Select(_ => (_.Item1, transform * _.Item2))
                    .ToList();
            case Solid solidObject:
                return solidObject.Faces
                    .Cast<Face>()
                    .Select(faceObject => (faceObject, Transform.Identity))
                    .ToList();
        }

        // Other kinds, curves and points among them, give an empty list.
        return new List<(Face, Transform)>();
    }

    /// <summary>
    /// Walks the same tree as GetFacesWithTransforms but keeps only Mesh leaves; solids and faces
    /// are dropped.
    /// </summary>
    public IList<(Mesh, Transform)> GetMeshesWithTransforms(GeometryObject geometryObject)
    {
        switch (geometryObject)
        {
            case GeometryElement geometryElement:
                return geometryElement
                    .SelectMany(GetMeshesWithTransforms)
                    .ToList();
            case GeometryInstance geometryInstance:
                var transformOfInstance = geometryInstance.Transform;

                return geometryInstance.GetSymbolGeometry()
                    .SelectMany(GetMeshesWithTransforms)
                    .Select(_ => (_.Item1, transformOfInstance * _.Item2))
                    .ToList();

            case Mesh meshObject:
                return new List<(Mesh, Transform)> { (meshObject, Transform.Identity) };
        }

        return new List<(Mesh, Transform)>();
    }
}
