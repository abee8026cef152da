/*
 * Sorts cached sloped faces into slope ranges, keyed by range element. Faces come from the shared
 * face cache for the given source, not from the triangles argument.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;

internal sealed class FaceGrouper : GroupingBase, IFaceGrouper
{
    private readonly ITemplateLifecycle faceCache;

    public FaceGrouper(ITemplateLifecycle faceCache)
    {
        this.faceCache = faceCache;
    }

    public override Dictionary<EnvRangeElementNew, IList<SlopedFace>> GroupFacesByElement(IList<MeshTriangle> triangles, IList<EnvRangeElementNew> elements, AnalysisSource source)
    {
        // Every range element gets an entry, even one that ends up with no faces. A duplicate
        // element in the list makes ToDictionary throw.
        var eachElementFaces = elements.ToDictionary(el => el, el => (IList<SlopedFace>)new List<SlopedFace>());

        foreach (var face in faceCache.GetFaces(source))
        {
            var angle = face.GetSlope();
            // The first range that contains the slope wins when ranges overlap. A face that fits
            // no range is left out of the result.
            var curEl = elements.FirstOrDefault(rngEl => rngEl.IsValueInside(angle));

            if (curEl != null)
            {
                eachElementFaces[curEl].Add(face);
            }
        }

        return eachElementFaces;
    }
}
