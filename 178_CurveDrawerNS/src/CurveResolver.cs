/*
 * Turns a picked reference, a list of curves or a single point into geometry on the sketch plane
 * of the active view. Resolve(UIApplication) must run first, because it fills the fields that
 * every other method reads. Curves are found from the reference, then projected onto the plane
 * with ICurveProjector, then passed through ICurveTransformer. Results for a reference are cached
 * by its stable string form, so picking the same reference again returns the stored list without
 * recomputing it. A reference into a linked model is resolved inside the link's document and then
 * moved by the link's total transform.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed partial class CurveResolver : ICurveResolver
{
    private UIApplication uiApplication;
    private Document document;
    /// <summary>
    /// Keyed by Reference.ConvertToStableRepresentation against the host document. It is replaced
    /// with an empty dictionary on each call to Resolve(UIApplication).
    /// </summary>
    private Dictionary<String, IList<Curve>> curveCache;
    private UIDocument uiDocument;
    /// <summary>
    /// Both services come from ServiceLocator in Resolve(UIApplication), so they are null until
    /// that call.
    /// </summary>
    private ICurveProjector curveProjector;
    private ICurveTransformer curveTransformer;
    public CurveResolver()
    {
    }
    /// <summary>
    /// Takes the application's active document and starts an empty cache.
    /// </summary>
    public void Resolve(UIApplication uiApplication)
    {
        this.uiApplication = uiApplication;
        uiDocument = uiApplication.ActiveUIDocument;
        document = uiDocument.Document;
        curveCache = new Dictionary<String, IList<Curve>>();
        curveProjector = ServiceLocator.Get<ICurveProjector>();
        curveTransformer = ServiceLocator.Get<ICurveTransformer>();
    }
    public IList<Curve> Resolve(Reference reference)
    {
        IList<Curve> curves = GetCurves(reference);
        return curves;
    }
    public IList<Curve> Resolve(IList<Curve> curves)
    {
        // An empty input returns a new empty list, and the projector and transformer are not
        // called.
        Boolean isEmpty=!curves.Any();
        IList<Curve> result;
        if (isEmpty)
        {
            result = new List<Curve>();
        }
        else
        {
            Plane plane = uiDocument.ActiveGraphicalView.SketchPlane.GetPlane();
            IList<Curve> projected = ProjectCurves(curves, plane);
            result = TransformCurves(projected);
        }
        return result;
    }
    public XYZ Resolve(XYZ point)
    {
        Boolean isMissing=point==null;
        XYZ result;
        if (isMissing)
        {
            result = null;
        }
        else
        {
            Plane plane = uiDocument.ActiveGraphicalView.SketchPlane.GetPlane();
            Double distance;
            // The distance from the point to the plane is discarded. Only the in-plane UV
            // coordinates are kept.
            plane.Project(point, out UV uv, out distance);
            // Rebuilds the 3D point from the UV coordinates. For example, with origin (0,0,5),
            // XVec (1,0,0), YVec (0,1,0) and point (2,3,9), uv is (2,3) and the result is (2,3,5).
            result = plane.Origin + (plane.XVec * uv.U) + (plane.YVec * uv.V);
        }
        return result;
    }
    private IList<Curve> GetCurves(Reference reference)
    {
        // GetCachedCurves returns null on a miss, and the null-coalescing operator turns that miss
        // into a resolve and a cache insert.
        IList<Curve> curves = GetCachedCurves(reference) ?? ResolveAndCache(document, reference);
        return curves;
    }
    private IList<Curve> ResolveAndCache(Document sourceDocument, Reference reference)
    {
        IList<Curve> curves = ResolveCurves(sourceDocument, reference);
        // Dictionary.Add throws on a duplicate key. It is reached only after GetCachedCurves found
        // no entry under the same key, because sourceDocument here is the host document.
        curveCache.Add(reference.ConvertToStableRepresentation(sourceDocument), curves);
        IList<Curve> result = curves;
        return result;
    }
    /// <summary>
    /// Recurses into the linked document for a link reference. Curves found there are already
    /// projected and transformed, and then have the link's total transform applied.
    /// </summary>
    private IList<Curve> ResolveCurves(Document sourceDocument, Reference reference)
    {
        RevitLinkInstance linkInstance;
        IList<Curve> result;
        Element element = sourceDocument.GetElement(reference);
        linkInstance = element as RevitLinkInstance;
        Boolean isLink=linkInstance!=null;
        if (isLink)
        {
            LinkTransformHolder holder = new LinkTransformHolder();
            Document linkDocument = linkInstance.GetLinkDocument();
            // The recursive call still reads the host's active view plane and this.document
            // through the fields, even though the elements come from the linked document.
            IList<Curve> linkCurves = ResolveCurves(linkDocument, reference.CreateReferenceInLink());
            // The transform is set only after the recursion returns, but it is always set before
            // Select calls TransformCurve.
            holder.Transform = linkInstance.GetTotalTransform();
            result = linkCurves.Select(holder.TransformCurve).ToList();
        }
        else
        {
            GeometryObject geometry = element.GetGeometryObjectFromReference(reference);
            Plane plane = uiDocument.ActiveGraphicalView.SketchPlane.GetPlane();
            IList<Curve> extracted = ExtractCurves(geometry, plane);
            // When nothing can be extracted, projection and transformation are skipped and a new
            // empty list is returned.
            Boolean isEmpty=!extracted.Any();
            if (isEmpty)
            {
                result = new List<Curve>();
            }
            else
            {
                IList<Curve> projected = ProjectCurves(extracted, plane);
                result = TransformCurves(projected);
            }
        }
        return result;
    }
    private IList<Curve> TransformCurves(IList<Curve> curves)
    {
        IList<Curve> result = curveTransformer.Transform(document, curves);
        return result;
    }
    private IList<Curve> ProjectCurves(IList<Curve> curves, Plane plane)
    {
        IList<Curve> result = curveProjector.ProjectCurves(curves, plane);
        return result;
    }
    private IList<Curve> ExtractCurves(GeometryObject geometry, Plane plane)
    {
        IList<Curve> result;
        Face face;
        Curve curve;
        Edge edge;
        // Checks the geometry in this order: a curve is used as it is, an edge becomes its curve,
        // and a face gives its edge loops. Any other kind of geometry gives an empty list.
        curve = geometry as Curve;
        if (curve == null)
        {
            edge = geometry as Edge;
            if (edge != null)
            {
                result = new List<Curve>() { edge.AsCurve() };
            }
            else
            {
                face = geometry as Face;
                if (face != null)
                {
                    IList<Curve> faceCurves;
                    // A face that does not face the plane contributes no curves, even though it
                    // has edges.
                    if (!IsFacing(face, plane.Normal))
                    {
                        IList<Curve> none = new List<Curve>();
                        faceCurves = none;
                    }
                    else
                    {
                        faceCurves = GetEdgeCurves(face);
                    }
                    result = faceCurves;
                }
                else
                {
                    result = new List<Curve>();
                }
            }
        }
        else
        {
            result = new List<Curve>() { curve };
        }
        return result;
    }
    private Boolean IsFacing(Face face, XYZ normal)
    {
        FacingFilter filter = new FacingFilter();
        filter.Normal = normal;
        // All returns true for a mesh with no triangles, so such a face counts as facing.
        Boolean result = GetTriangleNormals(face.Triangulate()).All(filter.Matches);
        return result;
    }
    private IList<XYZ> GetTriangleNormals(Mesh mesh)
    {
        IList<XYZ> normals = Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle).Select(GetNormal).ToList();
        return normals;
    }
    private XYZ GetNormal(MeshTriangle triangle)
    {
        // The normal's direction follows the triangle's winding. For example, vertices (0,0,0),
        // (1,0,0) and (0,1,0) give (1,0,0)×(0,1,0) = (0,0,1).
        XYZ firstEdge = triangle.get_Vertex(1) - triangle.get_Vertex(0);
        XYZ secondEdge = triangle.get_Vertex(2) - triangle.get_Vertex(0);
        XYZ normal = firstEdge.CrossProduct(secondEdge).Normalize();
        return normal;
    }
    private IList<Curve> GetEdgeCurves(Face face)
    {
        // Flattens every loop of the face, outer and inner, into one list. The selector delegate
        // is created on first use and kept in a static field.
        IList<Curve> curves = face.GetEdgesAsCurveLoops().SelectMany(SelectorCache.CurveLoopSelector ?? (SelectorCache.CurveLoopSelector = new Func<CurveLoop, IEnumerable<Curve>>(SelectorCache.Instance.GetCurves))).ToList();
        return curves;
    }
    private IList<Curve> GetCachedCurves(Reference reference)
    {
        String key = reference.ConvertToStableRepresentation(document);
        Boolean isMissing=!curveCache.ContainsKey(key);
        IList<Curve> result;
        if (isMissing)
        {
            result = null;
        }
        else
        {
            // Returns the stored list itself, so callers of Resolve(Reference) share the cached
            // instance.
            result = curveCache[key];
        }
        return result;
    }
    private sealed partial class FacingFilter
    {
        public XYZ Normal;
        public FacingFilter()
        {
        }
        /// <summary>
        /// A triangle faces the plane when its normal points the same way as the plane's (or is
        /// degenerate, a zero vector).
        /// </summary>
        public Boolean Matches(XYZ normal)
        {
            // The test uses >= 0, so a triangle perpendicular to the plane also matches. For
            // example, a triangle normal of (1,0,0) against a plane normal of (0,0,1) gives a dot
            // product of 0.
            return normal.IsZeroLength() || normal.DotProduct(Normal) >= 0;
        }
    }
    [Serializable]
    private sealed partial class SelectorCache
    {
        /// <summary>
        /// This static field is shared by all CurveResolver instances.
        /// </summary>
        public static Func<CurveLoop, IEnumerable<Curve>> CurveLoopSelector;
        public static readonly SelectorCache Instance = new SelectorCache();
        public SelectorCache()
        {
        }
        public IEnumerable<Curve> GetCurves(CurveLoop loop)
        {
            // A CurveLoop enumerates its own curves, so the loop is returned as the sequence.
            return loop;
        }
    }
    private sealed partial class LinkTransformHolder
    {
        /// <summary>
        /// This field must be set before TransformCurve is used as a Select delegate.
        /// </summary>
        public Transform Transform;
        public LinkTransformHolder()
        {
        }
        public Curve TransformCurve(Curve curve)
        {
            return curve.CreateTransformed(Transform);
        }
    }
}
