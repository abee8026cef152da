/*
 * Finds the face in transformed geometry that corresponds to a given face. When placement times
 * inverse is the identity, the face is returned unchanged. Otherwise the geometry is transformed
 * by placement, and the first face is returned whose edges, mapped back through inverse, match the
 * given face's edges according to the curve matcher. Null is returned when no face matches.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TransformedFaceFinder : IFaceTransformer
{
    private readonly IFaceFinder faceFinder;

    private readonly ICurveSetMatcher curveMatcher;

    public TransformedFaceFinder(IFaceFinder faceFinder, ICurveSetMatcher curveMatcher)
    {
        this.faceFinder = faceFinder;
        this.curveMatcher = curveMatcher;
    }

    public Face TransformFace(Face face, Transform placement, Transform inverse, GeometryElement geometry)
    {
        if ((placement * inverse).IsIdentity)
        {
            // The two transforms cancel out, so no geometry is rebuilt.
            return face;
        }

        var gem = TransformGeometry(geometry, placement);
        return FindFaces(gem).FirstOrDefault(p => IsSameFace(face, p, inverse));
    }

    private bool IsSameFace(Face face, Face candidate, Transform inverse)
    {
        return HaveMatchingEdges(face, candidate, inverse);
    }

    private bool HaveMatchingEdges(Face face, Face candidate, Transform inverse)
    {
        // Edges from all loops are flattened into one list. A differing count rejects the
        // candidate before the matcher runs.
        var list = face.GetEdgesAsCurveLoops().SelectMany((CurveLoop p) => p).ToList();
        var list2 = (from p in candidate.GetEdgesAsCurveLoops().SelectMany((CurveLoop p) => p)
            select p.CreateTransformed(inverse)).ToList();
        if (list.Count != list2.Count)
        {
            return false;
        }

        return curveMatcher.AreCurvesMatching(list, list2);
    }

    private IList<Face> FindFaces(GeometryElement geometry)
    {
        return faceFinder.FindFaces(geometry);
    }

    private GeometryElement TransformGeometry(GeometryElement geometry, Transform transform)
    {
        return geometry.GetTransformed(transform);
    }
}
