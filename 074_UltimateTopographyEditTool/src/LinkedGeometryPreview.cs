/*
 * Turns a picked reference, which may point into a linked model, into host-space curves. It also
 * manages a temporary preview element built from those curves, plus a list of topography points
 * taken from ekk. The constructor resolves the element, reads the referenced geometry, turns an
 * edge into a curve, applies the link and import transforms, and splits polylines into lines.
 * ActivateSelection and StopConsumer create or reuse the preview element; StartConsumer deletes it
 * along with its points, and ResetConsumer rebuilds only the points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSimplifierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class LinkedGeometryPreview : IConsumerActions
{
    /// <summary>
    /// Host-space curves, computed once in the constructor. The list is empty when the referenced
    /// geometry is not a curve, an edge or a polyline.
    /// </summary>
    private IList<Curve> curves;
    /// <summary>
    /// Id of the preview element, or InvalidElementId before one exists. After StartConsumer
    /// deletes the element the id is kept, but IsPreviewValid then returns false for it.
    /// </summary>
    private ElementId previewElementId;
    private Document document;
    /// <summary>
    /// Replaced by ActivateSelection and ResetConsumer. GetPreviewPoints returns this same list
    /// object.
    /// </summary>
    private IList<ITopoPoint> previewPoints;
    private bool isActive;
    private readonly Reference sourceReference;
    /// <summary>
    /// Geometry is read in the linked document's own coordinates and only then moved by the
    /// combined transform, so the stored curves are in host coordinates.
    /// </summary>
    public LinkedGeometryPreview(Reference reference)
    {
        this.sourceReference = reference;
        this.document = ServiceLocator.ent().Document;
        Element element = this.GetSourceElement();
        GeometryObject gObj = this.GetGeometryObject(element);
        GeometryObject geoObj = this.EdgeToCurve(gObj);
        Transform transform = this.GetTotalTransform();
        GeometryObject geometryObject = this.TransformGeometry(geoObj, transform);
        this.curves = this.ToCurves(geometryObject);
        this.previewElementId = ElementId.InvalidElementId;
        this.previewPoints = new List<ITopoPoint>();
    }
    private IList<Curve> ToCurves(GeometryObject geometry)
    {
        Curve curve = geometry as Curve;
        if (curve != null)
        {
            return new List<Curve>
            {
                curve
            };
        }
        PolyLine polyLine = geometry as PolyLine;
        if (polyLine != null)
        {
            return this.ToCurves(polyLine);
        }
        // Any other geometry, such as a face, yields no curves, so the later preview creation
        // receives an empty list.
        return new List<Curve>();
    }
    /// <summary>
    /// Makes one straight line per consecutive pair of coordinates, so four coordinates give at
    /// most three lines. A pair closer than maxError adds no line, so repeated points drop out.
    /// </summary>
    private IList<Curve> ToCurves(PolyLine polyLine)
    {
        double maxError;
        List<Curve> curves;
        IList<XYZ> coordinates;
        XYZ item;
        XYZ item1;
        maxError = 0.0032808398950131233;
        curves = new List<Curve>();
        coordinates = polyLine.GetCoordinates();
        for (int j = 0; j < coordinates.Count - 1; j++)
        {
            item = coordinates[j];
            item1 = coordinates[j + 1];
            if (item.DistanceTo(item1) >= maxError)
            {
                curves.Add(Line.CreateBound(item, item1));
            }
        }
        return curves;
    }
    private GeometryObject GetGeometryObject(Element element)
    {
        // A set LinkedElementId means the reference was taken through a link.
        // CreateReferenceInLink gives the matching reference inside the linked document, where
        // GetSourceElement found the element.
        Reference reference = (this.SourceReference
            .LinkedElementId.Equals(ElementId.InvalidElementId) == false)
            ? this.SourceReference.CreateReferenceInLink()
            : this.SourceReference;
        return element.GetGeometryObjectFromReference(reference);
    }
    private Element GetSourceElement()
    {
        Element element = this.document.GetElement(this.SourceReference);
        RevitLinkInstance revitLinkInstance = element as RevitLinkInstance;
        if (revitLinkInstance == null)
        {
            return element;
        }
        // For a link instance, the element is looked up by LinkedElementId in the linked document
        // rather than the host.
        return revitLinkInstance.GetLinkDocument().GetElement(this.SourceReference.LinkedElementId);
    }
    private GeometryObject EdgeToCurve(GeometryObject geometry)
    {
        Edge edge = geometry as Edge;
        if (edge != null)
        {
            return edge.AsCurve();
        }
        return geometry;
    }
    private GeometryObject TransformGeometry(GeometryObject geometry, Transform transform)
    {
        PolyLine polyLine = geometry as PolyLine;
        if (polyLine != null)
        {
            return polyLine.GetTransformed(transform);
        }
        Curve curve = geometry as Curve;
        if (curve == null)
        {
            return geometry;
        }
        return curve.CreateTransformed(transform);
    }
    private Transform GetTotalTransform()
    {
        Transform transform = this.GetLinkTransform();
        Element element = this.document.GetElement(this.SourceReference);
        Transform transform1 = this.GetElementTransform(element);
        // Revit applies the right-hand transform first: the element or import transform, then the
        // link transform. For an import instance in the host, the link part is Identity.
        return transform * transform1;
    }
    /// <summary>
    /// Only import instances contribute a transform. For a link instance the method recurses into
    /// the linked element, so an import inside a link still counts; every other element gives
    /// Identity.
    /// </summary>
    private Transform GetElementTransform(Element element)
    {
        ImportInstance importInstance = element as ImportInstance;
        if (importInstance != null)
        {
            return importInstance.GetTotalTransform();
        }
        RevitLinkInstance revitLinkInstance = element as RevitLinkInstance;
        if (revitLinkInstance == null)
        {
            return Transform.Identity;
        }
        Element linkedElement = revitLinkInstance.GetLinkDocument().GetElement(this.SourceReference.
            LinkedElementId);
        return this.GetElementTransform(linkedElement);
    }
    private Transform GetLinkTransform()
    {
        RevitLinkInstance revitLinkInstance = this.document.GetElement(this.SourceReference) as RevitLinkInstance;
        if (revitLinkInstance == null)
        {
            return Transform.Identity;
        }
        return revitLinkInstance.GetTotalTransform();
    }
    /// <summary>
    /// If GetOrCreatePreviewElement returns InvalidElementId, nothing else runs and IsActive keeps
    /// its old value.
    /// </summary>
    public void ActivateSelection()
    {
        this.previewElementId = this.GetOrCreatePreviewElement();
        if (this.previewElementId.Equals(ElementId.InvalidElementId))
        {
            return;
        }
        ServiceLocator.enr().Set(ServiceLocator.ent().Document.GetElement(this.previewElementId));
        ServiceLocator.enp().SetHighlightingSettings(this.previewElementId);
        // The move is relative, so each call on a reused element lifts it another 0.01 along Z.
        ElementTransformUtils.MoveElement(ServiceLocator.ent().Document, this.previewElementId, XYZ.BasisZ * 0.01);
        // Points are fetched only after the element is set and moved, and then each point's own
        // method runs.
        this.previewPoints = ekk();
        MovePreviewPoints();
        SetActive(true);
    }

    private void MovePreviewPoints()
    {
        foreach (ITopoPoint preElems in this.previewPoints)
        {
            preElems.__n92aa77eb7c706471323250e4();
        }
    }
    private void DeletePoints(List<ITopoPoint> points)
    {
        var ids = points
            .Select<ITopoPoint, ElementId>(SelectionFuncCache.Instance.ekr)
            .ToList<ElementId>();
        if (CollectionHelper.bhg<ElementId>(ids))
        {
            ServiceLocator.ent().Document.Delete(ids);
        }
    }

    /// <summary>
    /// Reuses the element while it still exists; otherwise enq builds one from the stored curves.
    /// The result may be InvalidElementId, which callers check.
    /// </summary>
    private ElementId GetOrCreatePreviewElement()
    {
        if (!this.IsPreviewValid())
        {
            return ServiceLocator.enq().ResolveElement(this.curves.Cast<GeometryObject>().ToList<GeometryObject>());
        }
        return this.previewElementId;
    }
    private bool IsPreviewValid()
    {
        // GetElement gives null for a deleted element, and the null-conditional turns that case
        // into false instead of throwing.
        return !this.previewElementId.Equals(ElementId.InvalidElementId)
            && ServiceLocator.ent().Document.GetElement(this.previewElementId)?.IsValidObject == true;
    }
    /// <summary>
    /// With no valid preview this does nothing, so the points and IsActive are left as they were.
    /// </summary>
    public void StartConsumer()
    {
        if (this.IsPreviewValid() == false)
        {
            return;
        }
        ServiceLocator.ent().Document.Delete(this.previewElementId);
        this.DeletePreviewPoints();
        this.SetActive(false);
    }
    private void DeletePreviewPoints()
    {
        // Ids come from apm and are filtered by apl. Delete runs only when CollectionHelper.bhg
        // accepts the list.
        var ids = this.previewPoints
            .Select<ITopoPoint, ElementId>(SelectionFuncCache.Instance.apm)
            .Where<ElementId>(SelectionFuncCache.Instance.apl)
            .ToList<ElementId>();
        if (CollectionHelper.bhg<ElementId>(ids))
        {
            ServiceLocator.ent().Document.Delete(ids);
        }
    }
    public double? GetTolerance()
    {
        return 0;
    }
    public ElementId GetSelectedElementId()
    {
        return this.previewElementId;
    }
    public bool IsActive
    {
        get
        {
            return this.isActive;
        }
    }
    private void SetActive(bool active)
    {
        this.isActive = active;
    }
    public Reference SourceReference
    {
        get
        {
            return this.sourceReference;
        }
    }
    /// <summary>
    /// Works like ActivateSelection, but uses pre-highlight overrides, does not fetch or move
    /// points, and leaves IsActive unchanged.
    /// </summary>
    public void StopConsumer()
    {
        this.previewElementId = this.GetOrCreatePreviewElement();
        if (this.previewElementId.Equals(ElementId.InvalidElementId))
        {
            return;
        }
        ServiceLocator.enp().SetPreHighlightOverrides(this.previewElementId);
        ServiceLocator.enr().Set(ServiceLocator.ent().Document.GetElement(this.previewElementId));
        ElementTransformUtils.MoveElement(ServiceLocator.ent().Document, this.previewElementId, XYZ.BasisZ * 0.01);
    }
    /// <summary>
    /// Old points are deleted before ekk supplies new ones, so the document never holds both sets.
    /// The preview element itself is untouched.
    /// </summary>
    public void ResetConsumer()
    {
        this.DeletePreviewPoints();
        this.previewPoints = this.ekk();
    }
    public IList<ITopoPoint> GetPreviewPoints()
    {
        return this.previewPoints;
    }

    [Serializable]
    private sealed partial class SelectionFuncCache
    {
        public static readonly LinkedGeometryPreview.SelectionFuncCache Instance;
        public static Func<ITopoPoint, XYZ> XYZSelector;
        public static Func<ITopoPoint, ITopoPoint> TxIdentity;
        public static Func<KeyValuePair<XYZ, ITopoPoint>, XYZ> KeyValueXYZSelector;
        public static Func<ITopoPoint, ElementId> PointElementIdSelector;
        public static Func<ITopoPoint, ElementId> PreviewElementIdSelector;
        public static Func<ElementId, bool> ElementIdFilter;
        static SelectionFuncCache()
        {
            SelectionFuncCache.Instance = new SelectionFuncCache();
        }

        public SelectionFuncCache()
        {
        }
    }
}
