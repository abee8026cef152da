/*
 * Walks a Revit custom export and records, for each element that passes the filter, a reference to
 * it together with references to the graphics styles of the curves and polylines drawn for it.
 * Start clears the result list, OnElementBegin opens an entry, and OnCurve or OnPolyline add style
 * references to it until OnElementEnd closes it. Inside a link, elements and styles are looked up
 * in the link's document, and their references are turned into link references through the last
 * link instance seen. The other callbacks only let the export proceed.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal abstract class ReferenceExportContext
    : IExportContext
{
    private readonly ElementFilter _filter;
    private readonly Document _activeDocument;
    private bool _isLinkProcessing;
    private RevitLinkInstance _linkedModel;
    /// <summary>
    /// Holds one entry per recorded element: its own reference and the style references gathered
    /// while it was open. The field is null until Start runs.
    /// </summary>
    private IList<(Reference, IList<Reference>)> _faces;
    /// <summary>
    /// Style references of the element currently being visited; null outside a recorded element.
    /// </summary>
    private IList<Reference> _currentReferences;

    protected ReferenceExportContext(
        Document activeDocument,
        ElementFilter filter)
    {
        _activeDocument = activeDocument;
        _filter = filter;

        _isLinkProcessing = false;
    }

    public IList<(Reference, IList<Reference>)> GetReferences()
    {
        return _faces;
    }


    public bool Start()
    {
        _faces = new List<(Reference, IList<Reference>)>();
        return true;
    }


    public void Finish()
    {
    }


    /// <summary>
    /// Always returns false, so the export is never cancelled from here.
    /// </summary>
    public bool IsCanceled()
    {
        var result = false;

        return result;
    }


    public RenderNodeAction OnViewBegin(
        ViewNode node)
    {
        return RenderNodeAction.Proceed;
    }


    public void OnViewEnd(ElementId elementId)
    {
    }


    public RenderNodeAction OnElementBegin(
        ElementId elementId)
    {
        return ProcessElement(
            elementId);
    }


    protected RenderNodeAction ProcessElement(
        ElementId elementId)
    {
        // Document switches to the linked document while a link is being processed, so ids resolve
        // against the model they came from.
        var element = Document.GetElement(elementId);

        if (!(element?.IsValidObject == true))
        {
            return RenderNodeAction.Proceed;
        }

        // Keeping the link instance lets Document and GetReference reach the link once OnLinkBegin
        // turns link processing on.
        if (element is RevitLinkInstance revitLink)
        {
            _linkedModel = revitLink;
            return RenderNodeAction.Proceed;
        }

        // Skip stops the export from descending into an element that fails the filter, so none of
        // its curves are seen.
        if (!HasSatisfiedFilter(element))
        {
            return RenderNodeAction.Skip;
        }

        var reference = GetReference(element);
        _currentReferences = new List<Reference>();
        _faces.Add(new(reference, _currentReferences));

        return RenderNodeAction.Proceed;
    }

    private Reference GetReference(Element element)
    {
        var result = new Reference(element);

        if (!_isLinkProcessing)
        {
            return result;
        }

        // Inside a link, the reference is converted through the stored link instance so that it
        // refers to the linked element from the host document.
        return result.CreateLinkReference(_linkedModel);
    }

    private bool HasSatisfiedFilter(Element element)
    {
        return _filter.PassesFilter(element);
    }

    private Document Document
    {
        get
        {
            if (!_isLinkProcessing)
            {
                return _activeDocument;
            }

            return _linkedModel.GetLinkDocument();
        }
    }


    public void OnElementEnd(ElementId elementId)
    {
        _currentReferences = null;
    }


    public RenderNodeAction OnInstanceBegin(
        InstanceNode node)
    {
        return RenderNodeAction.Proceed;
    }


    public void OnInstanceEnd(InstanceNode node)
    {
    }

    public RenderNodeAction OnLinkBegin(LinkNode node)
    {
        _isLinkProcessing = true;
        return RenderNodeAction.Proceed;
    }

    public void OnLinkEnd(LinkNode node)
    {
        _isLinkProcessing = false;
    }

    public RenderNodeAction OnFaceBegin(
        FaceNode node)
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


    public void OnPolymesh(
        PolymeshTopology polymesh)
    {
    }


    public RenderNodeAction OnCurve(
        CurveNode node)
    {
        var curve = node.GetCurve().Clone();

        // Only the curve's graphics style is used; its geometry is not kept.
        var styleId = curve.GraphicsStyleId;

        ProcessFace(styleId);

        return RenderNodeAction.Proceed;
    }

    private void ProcessFace(
        ElementId graphicsStyleId)
    {
        if (_currentReferences == null)
        {
            return;
        }

        // Style ids that do not resolve in the current document add nothing.
        var linkedElement = Document.GetElement(graphicsStyleId);

        if (linkedElement == null)
        {
            return;
        }

        var linkedReference = GetReference(linkedElement);

        // Assigned to the element currently being visited; curves outside a recorded element are
        // passed over.
        _currentReferences.Add(linkedReference);
    }


    public RenderNodeAction OnPolyline(PolylineNode node)
    {
        var curve = node.GetPolyline().Clone();

        var styleId = curve.GraphicsStyleId;

        ProcessFace(styleId);

        return RenderNodeAction.Proceed;
    }


    public void OnLineSegment(LineSegment node)
    {
    }


    public void OnPolylineSegments(PolylineSegments node)
    {
    }


    public void OnText(TextNode node)
    {
    }
}
