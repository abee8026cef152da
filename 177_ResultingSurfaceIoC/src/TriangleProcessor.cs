/*
 * Rebuilds a triangle surface by passing it through the Revit model. Inside a transaction it
 * creates a mesh shape from the triangles and regenerates, exports that shape under the given id's
 * text, loads faces back from the export, triangulates and refines them, and validates the result
 * against the input triangles. It then rolls back so the created shape is not kept. Filter stores
 * the document in a field that every helper reads, so it must be set before processing.
 */
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TopElementCleanerNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using View = Autodesk.Revit.DB.View;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TriangleProcessor : ITriangleFilter
{
    private readonly ITopElementCleaner topElementCleaner;
    private readonly IEntityFactory entityFactory;
    private readonly ITriangulator triangulator;
    private readonly TriangleFilter2 triangleFilter;
    private readonly ITriangleRefiner triangleRefiner;
    private readonly IEnvTransformer transformer;
    private Document document;

    public TriangleProcessor(ITopElementCleaner topElementCleaner, IEntityFactory entityFactory, ITriangulator triangulator, TriangleFilter2 triangleFilter, ITriangleRefiner triangleRefiner, IEnvTransformer transformer)
    {
        this.topElementCleaner = topElementCleaner;
        this.entityFactory = entityFactory;
        this.triangulator = triangulator;
        this.triangleFilter = triangleFilter;
        this.triangleRefiner = triangleRefiner;
        this.transformer = transformer;
    }

    public IList<ITriangle> Filter(Document document, IList<ITriangle> triangles, ElementId elementId)
    {
        SetDocument(document);

        using (Transaction transaction = new Transaction(document))
        {
            // Revit accepts model changes only inside a started transaction, and CreateElement
            // changes the model.
            transaction.Start(ResourceStrings.bct(81270182));

            IList<ITriangle> result = ProcessTriangles(triangles, elementId);

            // The rollback removes the temporary mesh shape; the computed triangles are already
            // held in result.
            transaction.RollBack();

            // An empty result, including the early return for no faces, calls OnNoTriangles, whose
            // body is empty.
            if (!result.Any())
            {
                OnNoTriangles(elementId);
            }

            return result;
        }
    }

    /// <summary>
    /// The same run for triangles of no element: the export is named by the invalid id.
    /// </summary>
    public IList<ITriangle> Filter(Document document, IList<ITriangle> triangles, bool flag) =>
        Filter(document, triangles, ElementId.InvalidElementId);

    private void OnNoTriangles(ElementId elementId)
    {

    }

    private void SetDocument(Document document) => this.document = document;

    private IList<ITriangle> ProcessTriangles(IList<ITriangle> triangles, ElementId elementId)
    {
        // With factor 1, ScaleTriangles returns the input list without calling the transformer.
        IList<ITriangle> scaledTriangles = ScaleTriangles(triangles, 1);

        ElementId createdId = CreateElement(scaledTriangles);

        // The export receives only the new shape's id and is named by the caller's element id as
        // text.
        string exported = ExportElement(createdId, elementId);

        IList<SurfaceLoop> faces = LoadFaces(exported);

        if (!faces.Any())
        {
            return new List<ITriangle>();
        }

        IList<SurfaceLoop> scaledFaces = ScaleFaces(faces, 1);

        IList<ITriangle> faceTriangles = TriangulateFaces(scaledFaces);

        IList<ITriangle> refinedTriangles = RefineTriangles(faceTriangles);

        // Validation compares against the caller's original triangles, not the refined ones.
        return FilterTriangles(refinedTriangles, triangles);
    }

    private IList<SurfaceLoop> ScaleFaces(IList<SurfaceLoop> faces, double factor)
    {
        // The tolerance treats a factor such as 1.000001 as 1, and the same list is returned.
        if (Math.Abs(factor - 1) < 0.00001) return faces;
        return faces.Select(face => face).ToList();
    }

    private IList<ITriangle> ScaleTriangles(IList<ITriangle> triangles, double factor)
    {
        if (Math.Abs(factor - 1) < 0.00001) return triangles;
        return transformer.Scale(triangles, factor);
    }

    private IList<ITriangle> FilterTriangles(IList<ITriangle> triangles, IList<ITriangle> originalTriangles)
    {
        List<ITriangle> originals = originalTriangles.Select(triangle => triangle).ToList();

        return triangleFilter.BuildValidatedSurface(document, triangles, originals);
    }

    private IList<ITriangle> RefineTriangles(IList<ITriangle> triangles) => triangleRefiner.Refine(triangles, 0.00001, true);

    /// <summary>
    /// Each face is triangulated on its own, and the results are joined in face order.
    /// </summary>
    private IList<ITriangle> TriangulateFaces(IList<SurfaceLoop> faces) => faces.SelectMany(TriangulateFace).ToList();

    private IEnumerable<ITriangle> TriangulateFace(SurfaceLoop face) => triangulator.Triangulate(document, face);

    private IList<SurfaceLoop> LoadFaces(string exported) => entityFactory.CreateEntities(document, exported);

    private string ExportElement(ElementId createdId, ElementId elementId) => topElementCleaner.ExportIds(document, new List<ElementId>() { createdId }, null, elementId.ToString());

    private ElementId CreateElement(IList<ITriangle> triangles)
    {
        // Regenerating the document updates it with the new shape before the shape is exported.
        ElementId createdId = new GeometryHelpers().CreateMeshShape(document, triangles);
        document.Regenerate();
        return createdId;
    }
}
