/*
 * Export context for a Revit CustomExporter that collects a Reference for every element in the
 * exported view that passes the supplied ElementFilter, including elements inside linked models.
 * Start creates the result list, so GetReferences returns references only after an export has
 * started. A RevitLinkInstance element is remembered. Between OnLinkBegin and OnLinkEnd, elements
 * are looked up in that link's document and turned into link references. Every callback returns
 * Proceed and IsCanceled is always false, so the traversal is never pruned or stopped.
 * ReferenceComparer counts two references as equal when both their element id and linked element
 * id match.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace LineScatterIoC.Entities.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS
{
  /// <summary>
  /// A custom exporter to find host element references
  /// which passes filters in the system.
  /// </summary>
  public abstract class ExporterInstance : IExportContext
  {
    #region Private fields

    private IList<Reference> _references;
    

    private readonly ElementFilter _elementFilter;
    private readonly Document _document;
    /// <summary>
    /// True only between OnLinkBegin and OnLinkEnd; it decides both which document is used for
    /// lookups and whether references are wrapped as link references.
    /// </summary>
    private bool _isLinkActive;
    /// <summary>
    /// Last RevitLinkInstance seen among the elements; OnLinkEnd does not clear it, so it stays
    /// until another instance is met.
    /// </summary>
    private RevitLinkInstance _linkInstance;

    #endregion


    #region Constructor

    /// <summary>
    /// Default constructor.
    /// </summary>
    protected ExporterInstance(Document doc, ElementFilter elementFilter)
    {
      // NOTE: this might be both -> link / host document.
      _document = doc;
      
      _elementFilter = elementFilter;
      _isLinkActive = false;
    }

    #endregion

    #region Transaction

    public bool Start()
    {
      // Note: the value which is returned from the IExportContext
      // ignored for the Exports that don't require transaction.
      _references = new List<Reference>();

      return true;
    }

    public void Finish()
    {
    }

    #endregion
    

    public bool IsCanceled()
    {
      return false;
    }

    #region IExportContext implementation

    public RenderNodeAction OnViewBegin(ViewNode node)
    {
      RenderNodeAction returnAction = RenderNodeAction.Proceed;

      return returnAction;
    }

    public void OnViewEnd(ElementId elementId)
    {
    }

    public RenderNodeAction OnElementBegin(ElementId elementId)
    {
      RenderNodeAction returnAction = OnElementAction(elementId);

      return returnAction;
    }

    /// <summary>
    /// Processing on each element. 
    /// Necessary for exporters which derive from IExportContext.
    /// As a sub-class of IExportContext it is only called from a
    /// customized exporter.
    /// </summary>
    protected RenderNodeAction OnElementAction(ElementId elementId)
    {
      var doc = GetDocument();

      Element element = doc.GetElement(elementId);

      // Ids that resolve to no element, or to an invalid one, are skipped, but the traversal still
      // continues.
      if (!(element?.IsValidObject ?? false))
      {
        return RenderNodeAction.Proceed;
      }

      var linkInstance = element as RevitLinkInstance;

      // The link instance itself is never added; it is stored so that the following OnLinkBegin
      // can resolve the linked document.
      if (linkInstance != null)
      {
        this._linkInstance = linkInstance;
        return RenderNodeAction.Proceed;
      }

      bool check = PassesFilter(element);

      if (!check)
      {
        return RenderNodeAction.Proceed;
      }

      var reference = CreateReference(element);

      _references.Add(reference);

      return RenderNodeAction.Proceed;
    }

    private Reference CreateReference(Element element)
    {
      var baseReference = new Reference(element);

      // Inside a link the plain reference points into the linked document, so it is wrapped
      // through the host's link instance to be usable from the host model.
      var linkReference = _isLinkActive 
        ? baseReference.CreateLinkReference(_linkInstance) 
        : baseReference;

      return linkReference;
    }
    

    /// <summary>
    /// Filtering algorithm.
    /// Subject to change for a custom filtering logic.
    /// </summary>
    private bool PassesFilter(Element element)
    {
      bool returnValue = _elementFilter.PassesFilter(element);

      return returnValue;
    }

    private Document GetDocument()
    {
      // Relies on _linkInstance already holding the instance whose LinkNode is active.
      return _isLinkActive 
        ? _linkInstance.GetLinkDocument() 
        : _document;
    }

    public void OnElementEnd(ElementId elementId)
    {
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
      _isLinkActive = true;

      RenderNodeAction returnAction = RenderNodeAction.Proceed;

      return returnAction;
    }

    public void OnLinkEnd(LinkNode node)
    {
      _isLinkActive = false;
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

    /// <summary>
    /// Retrieves element references.
    /// </summary>
    public IList<Reference> GetReferences()
    {
      return _references;
    }

    public RenderNodeAction OnCurve(CurveNode node)
    {
      return RenderNodeAction.Proceed;
    }

    public RenderNodeAction OnPolyline(PolylineNode node)
    {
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
    #endregion

    

  }

  public class ReferenceComparer: IEqualityComparer<Reference>
  {
    public bool Equals(Reference x, Reference y)
    {
      bool returnValue;

      if (x == null && y == null)
      {
        returnValue = true;
      }
      else if (x == null || y == null)
      {
        returnValue = false;
      }
      else
      {
        returnValue =
          x.ElementId.Equals(y.ElementId) &&
          x.LinkedElementId.Equals(y.LinkedElementId);
      }

      return returnValue;
    }

    public int GetHashCode(Reference reference)
    {
      // Sums both id values and truncates the result to int, so references that are equal under
      // Equals get the same hash. Example: ElementId 100 with an invalid LinkedElementId (-1)
      // hashes to 99.
      int returnValue = (int)(
        reference.ElementId.Value +
        reference.LinkedElementId.Value);

      return returnValue;
    }
  }
}
