/*
 * Records, while a Revit custom export walks a view, each element that passes the filter as a
 * reference paired with the graphics styles of the curves and polylines drawn for it.
 * OnElementBegin opens an entry, OnCurve and OnPolyline append styles to it, and OnElementEnd
 * closes it. Between OnLinkBegin and OnLinkEnd, lookups use the remembered link's document and
 * results become link references. Start must run first because it creates the result list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS
{
  internal abstract class ExporterInstance : IExportContext
  {
    private readonly ElementFilter _filter;
    private readonly Document _hostDoc;
    /// <summary>
    /// True only between OnLinkBegin and OnLinkEnd. It switches lookups to the link document and
    /// references to link references.
    /// </summary>
    private bool _isLink;
    /// <summary>
    /// Set when the walk meets a link instance in the host, before OnLinkBegin. It is not cleared,
    /// so it always holds the most recent link seen.
    /// </summary>
    private RevitLinkInstance? _revitLinkInstance;

    /// <summary>
    /// A style is added once per curve or polyline, so the same style can appear several times in
    /// one element's list.
    /// </summary>
    private IList<(Reference SurfaceReference, IList<Reference> LayerReferences)>? _referenceToVisibleLayers;
    /// <summary>
    /// Null outside a recorded element.
    /// </summary>
    private IList<Reference>? _currentLayerReferences;
    /// <summary>
    /// Null until Start has run.
    /// </summary>
    public IList<(Reference SurfaceReference, IList<Reference> LayerReferences)> ReferenceToVisibleLayers => _referenceToVisibleLayers!;

    protected ExporterInstance(Document doc, ElementFilter elementFilter)
    {
      _hostDoc = doc;
      _filter = elementFilter;
      _isLink = false;
    }

    public bool Start()
    {
      // Each export run starts from an empty result.
      _referenceToVisibleLayers = new List<(Reference SurfaceReference, IList<Reference> VisibleTopolayers)>();
      return true;
    }

    public void Finish()
    {
    }

    public bool IsCanceled()
    {
      return false;
    }

    public RenderNodeAction OnViewBegin(ViewNode node)
    {
      return RenderNodeAction.Proceed;
    }

    public void OnViewEnd(ElementId elementId)
    {
    }

    public RenderNodeAction OnElementBegin(ElementId elementId)
    {
      return OnElementAction(elementId);
    }

    protected RenderNodeAction OnElementAction(ElementId elementId)
    {
      var element = GetCurrentDoc().GetElement(elementId);
      if (element is null || element.IsValidObject == false)
      {
        return RenderNodeAction.Proceed;
      }
      // Proceeding lets the walk descend into the link, whose elements then resolve through this
      // instance.
      if (element is RevitLinkInstance revitLinkInstance)
      {
        _revitLinkInstance = revitLinkInstance;
        return RenderNodeAction.Proceed;
      }
      // Skip stops the walk below this element, so none of its curves are recorded.
      if (!DoesPassFilter(element))
        return RenderNodeAction.Skip;

      var surfaceReference = CreateReference(element);
      // Opens a new entry; the curve callbacks that follow append their styles to it until the
      // element ends.
      _currentLayerReferences = new List<Reference>();
      _referenceToVisibleLayers!.Add((surfaceReference, _currentLayerReferences));
      return RenderNodeAction.Proceed;
    }

    private Reference CreateReference(Element element)
    {
      var surfaceReference = new Reference(element);
      if (!_isLink)
      {
        return surfaceReference;
      }
      // Wraps the linked element's reference so it can be used from the host document.
      var linkedReference = surfaceReference.CreateLinkReference(_revitLinkInstance);
      return linkedReference;
    }

    private bool DoesPassFilter(Element element)
    {
      return _filter.PassesFilter(element);
    }

    private Document GetCurrentDoc()
    {
      return _isLink
        ? _revitLinkInstance!.GetLinkDocument()
        : _hostDoc;
    }

    public void OnElementEnd(ElementId elementId)
    {
      // Curves that arrive after this point are ignored until the next recorded element.
      _currentLayerReferences = null;
    }

    public RenderNodeAction OnInstanceBegin(InstanceNode node)
    {
      return RenderNodeAction.Proceed;
    }

    public void OnInstanceEnd(InstanceNode node)
    {
    }

    public RenderNodeAction OnLinkBegin(LinkNode node)
    {
      _isLink = true;
      return RenderNodeAction.Proceed;
    }

    public void OnLinkEnd(LinkNode node)
    {
      _isLink = false;
    }

    public RenderNodeAction OnFaceBegin(FaceNode node)
    {
      return RenderNodeAction.Proceed;
    }

    public void OnFaceEnd(FaceNode node)
    {
    }

    public void OnRPC(RPCNode node)
    {
    }

    public void OnLight(LightNode node)
    {
    }

    public void OnMaterial(MaterialNode node)
    {
    }

    public void OnPolymesh(PolymeshTopology node)
    {
    }

    public RenderNodeAction OnCurve(CurveNode node)
    {
      // Only the curve's style is kept, not its geometry.
      var graphicsStyleId = node.GetCurve().Clone().GraphicsStyleId;
      AddGraphicStyleIdToCuurentSet(graphicsStyleId);
      return RenderNodeAction.Proceed;
    }

    private void AddGraphicStyleIdToCuurentSet(ElementId graphicsStyleId)
    {
      Reference reference;
      var element = GetCurrentDoc().GetElement(graphicsStyleId);
      // Curves outside a recorded element, or with a style that is not found, are passed over.
      if (_currentLayerReferences is null || element is null)
        return;
      reference = CreateReference(element);
      _currentLayerReferences.Add(reference);
    }

    public RenderNodeAction OnPolyline(PolylineNode node)
    {
      PolyLine polyline = node.GetPolyline().Clone();
      AddGraphicStyleIdToCuurentSet(polyline.GraphicsStyleId);
      return RenderNodeAction.Proceed;
    }

    public void OnLineSegment(LineSegment segment)
    {
    }

    public void OnPolylineSegments(PolylineSegments segments)
    {
    }

    public void OnText(TextNode node)
    {
    }
  }
}
