/*
 * Turns a picked Revit reference into lists of connected curves. BuildChains first unwraps a link:
 * when the reference hits a RevitLinkInstance, it works in the linked document with a
 * link-relative reference, then moves every result back by the link's total transform. Inside that
 * document, two sources are merged: boundary loops taken from a property line or from the faces
 * beside a picked edge, and chains from a reader that the injected resolver picks for the document
 * and reference.
 */
using CurveDrawerNS.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveSetExtractor : ICurveChainBuilder
{
    /// <summary>
    /// Chooses, for each document and reference, the reader that supplies the second set of chains.
    /// </summary>
    private readonly ICurveChainResolver _resolver;

    public CurveSetExtractor(ICurveChainResolver resolver)
    {
        _resolver = resolver;
    }

    public IList<IList<Curve>> BuildChains(Document doc, Reference refer, bool clearUp)
    {
        // Each of these three helpers looks the element up again; for a non-link element they give
        // identity, the same reference and the same document, so the rest runs unchanged.
        Transform transform = GetTransform(doc, refer);
        Reference innerRef = GetInnerReference(doc, refer);
        Document linkDoc = GetLinkDoc(doc, refer);
        IList<IList<Curve>> finalCurves = CollectCurvesLoops(linkDoc, innerRef, clearUp);
        // Identity skips the copy; otherwise each curve is rebuilt with CreateTransformed, e.g. a
        // link moved 10 along X turns a line from (0,0,0) to (1,0,0) into one from (10,0,0) to
        // (11,0,0).
        return transform.IsIdentity
            ? finalCurves
            : finalCurves.Select<IList<Curve>, IList<Curve>>(x => x.Select(ell => ell.CreateTransformed(transform)).ToList()).ToList();
    }


    #region Private Methods

    private IList<IList<Curve>> CollectCurvesLoops(Document doc, Reference refer, bool clearUp)
    {
        IList<IList<Curve>> result = GetCurvesLoops(doc, refer);
        IList<IList<Curve>> loops = ReadCurvesLoops(doc, refer, clearUp);
        // Geometric loops come first and reader chains after; an empty list from either source is
        // filtered out, so callers get no empty chain.
        return result.Concat(loops).Where(c => c.Any()).ToList();
    }

    private IList<IList<Curve>> ReadCurvesLoops(Document doc, Reference refer, bool clearUp)
    {
        ICurveChainReader reader = _resolver.ResolveChains(doc, refer);
        var curves = reader.ReadChains(doc, refer, clearUp);
        return curves;
    }

    private IList<IList<Curve>> GetCurvesLoops(Document doc, Reference refer)
    {
        // A property line is read from its own curve geometry; anything else must resolve to an
        // Edge, or no loops are returned.
        Element elm = doc.GetElement(refer);
        var propLine = elm as PropertyLine;
        if (propLine != null)
        {
            return GetCurvesLoops(propLine);
        }
        var edge = elm.GetGeometryObjectFromReference(refer) as Edge;
        if (edge == null)
            return new List<IList<Curve>>();

        // Family instances get their total transform and some direct shapes the transform of their
        // first geometry instance; other elements keep identity.
        Transform transform = GetInstanceTransform(doc, refer);
        // GetFace(0) and GetFace(1) are the two faces that meet at the edge, so loops from both
        // sides are returned, each moved by the instance transform.
        return Enumerable.Range(0, 2).Select(edge.GetFace)
            .SelectMany(x => GetCurvesLoops(x, doc, refer))
            .Select<IList<Curve>, IList<Curve>>(x => x.Select(e => e.CreateTransformed(transform)).ToList()).ToList();
    }

    private IList<IList<Curve>> GetCurvesLoops(PropertyLine propLine)
    {
        // Only the curve members of the line's geometry are kept, then handed to the helper to be
        // grouped into connected sets.
        var curves = propLine.get_Geometry(new Options()).OfType<Curve>().ToList();
        IList<IList<Curve>> connectedSets = CurveDrawerNS.Utils.GeomUtils.CollectConnectedSets(curves);
        return connectedSets;
    }

    private Transform GetInstanceTransform(Document doc, Reference refer)
    {
        Element elm = doc.GetElement(refer);
        if (elm is DirectShape directShape)
            return GetDirectShapeTransform(doc, refer, directShape);
        if (elm is FamilyInstance familyInstance)
            return familyInstance.GetTotalTransform();

        return Transform.Identity;
    }

    private Transform GetDirectShapeTransform(Document doc, Reference refer, DirectShape directShape)
    {
        // The instance transform is used only when the reference's stable representation contains
        // the cached marker string; otherwise identity is returned.
        if (!refer.ConvertToStableRepresentation(doc).Contains(StringCache.Get(1629212375)))
            return Transform.Identity;

        // Only the first GeometryInstance counts; a shape without one keeps identity.
        var instance = directShape.get_Geometry(new Options())
            .FirstOrDefault(x => x is GeometryInstance) as GeometryInstance;
        if (instance == null)
            return Transform.Identity;

        return instance.Transform;
    }

    private IList<IList<Curve>> GetCurvesLoops(Face face, Document doc, Reference refer)
    {
        Element elm = doc.GetElement(refer);
        var edge = elm.GetGeometryObjectFromReference(refer) as Edge;
        if (edge is null)
            return GetCurvesLoops(face);
        var hostObj = elm as HostObject;
        if (hostObj is null)
            return GetCurvesLoops(face);
        // Only floors, roofs and ceilings get the merged top or bottom treatment; other hosts fall
        // back to the single face's own loops.
        if (!(elm is Floor || elm is RoofBase || elm is Ceiling))
            return GetCurvesLoops(face);
        var faceRefs = HostObjectUtils.GetTopFaces(hostObj);
        var faces = faceRefs.Select(fRef => hostObj.GetGeometryObjectFromReference(fRef)).OfType<Face>().ToList();

        // if face is top face of host obj
        bool found = faces.Contains(face);
        // When the picked face is a top face, all top faces are merged, so a top split into
        // several faces yields one outline.
        if (found)
            return GetCurvesLoops(faces);

        var botFaceRefs = HostObjectUtils.GetBottomFaces(hostObj);
        var botFaces = botFaceRefs.Select(fRef => hostObj.GetGeometryObjectFromReference(fRef))
            .OfType<Face>().ToList();

        // if face is bottom face of host obj
        found = botFaces.Contains(face);
        if (found)
            return GetCurvesLoops(botFaces);

        return GetCurvesLoops(face);
    }

    private IList<IList<Curve>> GetCurvesLoops(IList<Face> faces)
    {
        var edges = faces.SelectMany(x => x.EdgeLoops.OfType<EdgeArray>())
            .SelectMany(x => x.OfType<Edge>());
        // Edges are grouped by default equality and only those seen once are kept: an edge shared
        // by two of the faces appears twice and drops out as an inner seam, leaving the outer
        // boundary; e.g. two rectangular faces sharing one edge give eight edges in and six out.
        var curves = edges.GroupBy(x => x)
            .Where(x => x.Count() == 1)
            .Select(x => x.First())
            .Select(x => x.AsCurve()).ToList();

        // The loose boundary curves are handed to the helper to be put in order and split into
        // chains.
        var orderedCurves = CurveDrawerNS.Utils.GeomUtils.OrderCurves(curves);
        return orderedCurves;
    }

    private IList<IList<Curve>> GetCurvesLoops(Face face)
    {
        // Each CurveLoop of the face becomes one list, in the loop's own curve order.
        IList<IList<Curve>> list = face.GetEdgesAsCurveLoops().Select<CurveLoop, IList<Curve>>(x => x.ToList()).ToList();
        return list;
    }

    private Document GetLinkDoc(Document doc, Reference refer)
    {
        var elm = doc.GetElement(refer);
        // A non-link element stays in the host document; for a link, the linked document is read,
        // where the inner reference is valid.
        if (!(elm is RevitLinkInstance link))
            return doc;
        var linkDoc = link.GetLinkDocument();
        return linkDoc;
    }

    private Reference GetInnerReference(Document doc, Reference refer)
    {
        var elm = doc.GetElement(refer);
        // CreateReferenceInLink turns the host-side reference into one valid inside the linked
        // document.
        return elm is RevitLinkInstance ? refer.CreateReferenceInLink() : refer;
    }

    private Transform GetTransform(Document doc, Reference refer)
    {
        Element linkElm = doc.GetElement(refer);
        if (!(linkElm is RevitLinkInstance linkInstance))
            return Transform.Identity;

        return linkInstance.GetTotalTransform();
    }

    #endregion
}
