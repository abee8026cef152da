/*
 * Finds the face in transformed geometry that corresponds to a given face. When the instance and
 * link transforms multiply to identity, the original face is returned unchanged. Otherwise the
 * geometry is transformed by the instance transform and its faces are collected. The first face
 * whose edges, once moved by the link transform, match the given face's edges is returned, or null
 * if none match.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FaceTransformMatcher : IFaceMapper
{
    private readonly IFaceFinder _faceFinder;
    private readonly ICurveMatcher _curveMatcher;

    public FaceTransformMatcher(IFaceFinder faceFinder,
        ICurveMatcher curveMatcher)
    {
        _faceFinder = faceFinder;
        _curveMatcher = curveMatcher;
    }

    public Face MapFace(Face f, Transform instanceTransform, Transform linkTransform, GeometryElement geom)
    {
        // For example, an instance transform that is a pure translation combined with an identity
        // link transform gives a non-identity product, so the search runs.
        if ((instanceTransform * linkTransform).IsIdentity)
        {
            return f;
        }

        GeometryElement transformedGeom = TransformElementGeometry(geom, instanceTransform);
        IList<Face> transformedFaces = CollectFacesFromGeomElement(transformedGeom);
        // The link transform is passed through to IfEquals under the parameter name
        // instanceTransform.
        return transformedFaces.FirstOrDefault(foundFace => CompareFaces(f, foundFace, linkTransform));
    }

    private bool CompareFaces(Face f, Face foundFace, Transform transorm)
    {
        return IfEquals(f, foundFace, transorm);
    }

    private bool IfEquals(Face f, Face foundFace, Transform instanceTransform)
    {
        // Edges from all loops are flattened into one list, so loop boundaries play no part in the
        // match.
        List<Curve> firstEdges = f.GetEdgesAsCurveLoops().SelectMany(e => e).ToList();
        List<Curve> secondFaceCurveLoopsList = foundFace.GetEdgesAsCurveLoops().SelectMany(e => e).Select(s => s.CreateTransformed(instanceTransform)).ToList();
        // A different edge count rejects the candidate before the more costly curve matching runs.
        if (firstEdges.Count != secondFaceCurveLoopsList.Count)
        {
            return false;
        }

        return _curveMatcher.MatchCurveElements(firstEdges, secondFaceCurveLoopsList);
    }

    private IList<Face> CollectFacesFromGeomElement(GeometryElement i)
    {
        return _faceFinder.FindFaces(i);
    }

    private GeometryElement TransformElementGeometry(GeometryElement i, Transform x)
    {
        return i.GetTransformed(x);
    }
}
