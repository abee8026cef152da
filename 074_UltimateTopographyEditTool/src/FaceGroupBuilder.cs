/*
 * Breaks a host element into groups of faces that share an orientation and wraps each group for
 * later geometry matching. Faces are first grouped by the sign of their normal's Z component. The
 * injected face group builder then splits each of those groups further. Each final subgroup
 * becomes one ElementGroup of TriangulatedFaceSolid items, all built with the same document and
 * transform.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FaceGroupBuilder : IElementGeometryReader, IPartCollector
{
    private readonly IFaceFinder _faceFinder;
    private readonly IFaceGroupBuilder _faceGroupBuilder;

    public FaceGroupBuilder(
        IFaceFinder faceFinder,
        IFaceGroupBuilder faceGroupBuilder
        )
    {
        _faceFinder = faceFinder;
        _faceGroupBuilder = faceGroupBuilder;
    }

    public IList<ElementGroup> CollectParts(Document doc, Element element, Transform trans)
    {
        // A null element yields an empty list rather than an exception.
        if (element == null)
        {
            return new List<ElementGroup>();
        }

        // Anything that is not a HostObject also yields an empty list, so only host elements ever
        // reach the geometry read.
        if (!(element is HostObject))
        {
            return new List<ElementGroup>();
        }
        IList<Face> faces = _faceFinder.FindFaces(element.get_Geometry(new Options()));
        IList<IGrouping<NormalDirection, Face>> groupedFaces = GroupFaces(faces);
        List<ElementGroup> res = new List<ElementGroup>();
        foreach (IGrouping<NormalDirection, Face> kit in groupedFaces)
        {
            IList<List<Face>> restictedFaces = RestictMixedNormalFaces(kit.ToList());
            foreach (List<Face> match in restictedFaces)
            {
                ElementGroup items = CombineToKit(doc, match, trans);
                res.Add(items);
            }
        }

        return res;
    }

    private ElementGroup CombineToKit(Document doc, IList<Face> items, Transform transform)
    {
        List<IGeometryMatcher> lres = items.Select(s => new TriangulatedFaceSolid(doc, s, transform)).Cast<IGeometryMatcher>().ToList();
        return new ElementGroup(doc, lres);
    }

    private IList<IGrouping<NormalDirection, Face>> GroupFaces(IList<Face> face)
    {
        // The GroupBy keeps faces in their original order inside each group.
        return face.GroupBy(GetNormalDirection).ToList();
    }

    private NormalDirection GetNormalDirection(Face face)
    {
        // The normal is sampled only at the UV origin, so a curved face is classed by that single
        // point.
        return SignHelper.ToSign(face.ComputeNormal(UV.Zero).Z);
    }

    private IList<List<Face>> RestictMixedNormalFaces(IList<Face> face)
    {
        return _faceGroupBuilder.GroupFaces(face);
    }
}
