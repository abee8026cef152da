/*
 * Writes each SurfaceLoop into the document as a DirectShape. It first tries a tessellated face in
 * the Generic Model category and, if that yields nothing, falls back to the first line element
 * built from the loop's lines. Each shape that is created is named after the loop's material id
 * and gets a point at both ends of every loop line. SetVisibility stores the document before
 * creating anything, because the creation helpers read it from the field.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class DirectShapeWriter : IVisibilityController
{
    private readonly ISpatialIndexBuilder spatialIndexBuilder;
    /// <summary>
    /// SetVisibility sets this on every call; CreateShape and its helpers read it, so they work
    /// only after that assignment.
    /// </summary>
    private Document document;

    public DirectShapeWriter(ISpatialIndexBuilder spatialIndexBuilder)
    {
        this.spatialIndexBuilder = spatialIndexBuilder;
    }

    public void SetVisibility(Document document, IList<SurfaceLoop> faces, bool refresh = false)
    {
        SetDocument(document);
        foreach (SurfaceLoop face in faces)
        {
            // The result is null when both the tessellated and the line attempts fail, and such a
            // loop is skipped without a name or points.
            var shape = CreateShape(face) as DirectShape;
            if (shape != null)
            {
                shape.Name = face.GetMaterialId().ToString();
                // A loop of 4 lines yields 8 points; a corner shared by two lines appears twice.
                List<GeometryObject> points = face.GetLines()
                    .SelectMany(line => new[] { line.GetEndPoint(0), line.GetEndPoint(1) })
                    .Select(point => point.ToXYZ())
                    .Select(xyz => Point.Create(xyz))
                    .Cast<GeometryObject>()
                    .ToList();
                shape.AppendShape(points);
            }
        }
    }

    private Element CreateShape(SurfaceLoop face)
    {
        // The line fallback runs only when the tessellated attempt returns null, which includes
        // the case where it threw.
        return CreateTessellatedShape(face) ?? CreateLineShape(face);
    }

    private Element CreateLineShape(SurfaceLoop face)
    {
        // Only the first element the helper returns is used, and only if it is a DirectShape.
        return new GeometryHelpers()
            .CreateLineElements(document, face.GetLines().Cast<IRevitLine>().ToList(), false)
            .FirstOrDefault() as DirectShape;
    }

    private Element CreateTessellatedShape(SurfaceLoop face)
    {
        // Any exception from conversion, geometry building or shape creation becomes null, so the
        // line fallback takes over.
        try
        {
            TessellatedFace tessellatedFace = face.ToTessellatedFace();
            if (tessellatedFace == null)
            {
                return null;
            }

            GeometryObject geometry = new GeometryHelpers().BuildTessellatedGeometry(
                new List<TessellatedFace> { tessellatedFace }, ElementId.InvalidElementId);
            if (geometry == null)
            {
                return null;
            }

            // No transaction is opened in this class, so the caller must already have one running
            // for this model change.
            DirectShape shape = DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_GenericModel));
            shape.SetShape(new List<GeometryObject> { geometry });
            return shape;
        }
        catch
        {
            return null;
        }
    }

    private void SetDocument(Document document)
    {
        this.document = document;
    }
}
