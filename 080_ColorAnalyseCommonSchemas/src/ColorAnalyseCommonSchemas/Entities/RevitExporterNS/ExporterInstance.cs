/*
 * Collects References to the elements a Revit CustomExporter visits, keeping only those that pass
 * the optional ElementFilter, including elements inside linked models. Start creates the list,
 * OnElementBegin adds to it, and GetReferences hands it out afterwards. Link handling relies on
 * shared state: OnLinkBegin and OnLinkEnd toggle _includeLinks, and OnElementAction keeps the last
 * RevitLinkInstance it saw in _currentLink. The link instance must therefore be visited before the
 * elements of its linked document arrive. The remaining callbacks do nothing or return Proceed.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ColorAnalyseCommonSchemas.Entities.RevitExporterNS
{
    public abstract class ExporterInstance : IExportContext
    {
        private IList<Reference> m_references;
        private readonly ElementFilter _elementFilter;
        private readonly Document _document;
        private bool _includeLinks;
        private RevitLinkInstance _currentLink;

        protected ExporterInstance(Document doc, ElementFilter elementFilter)
        {
            _document = doc;
            _elementFilter = elementFilter;
            _includeLinks = false;
        }

        public bool Start()
        {
            // Resets the result, so GetReferences returns null before the first Start and holds
            // only the latest export's references after it.
            m_references = new List<Reference>();
            return true;
        }

        public void Finish()
        {
        }

        public bool IsCanceled()
        {
            // The export never cancels itself.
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
            // Inside a link the element id belongs to the linked document, so GetDocument looks it
            // up there rather than in the host.
            Element element = GetDocument().GetElement(elementId);
            if (element == null || !element.IsValidObject)
                return RenderNodeAction.Proceed;
            // A link instance is only remembered for building later link references. It is never
            // added to the result, whether or not it passes the filter.
            if (element is RevitLinkInstance link)
            {
                _currentLink = link;
                return RenderNodeAction.Proceed;
            }
            if (!PassesFilter(element))
                return RenderNodeAction.Proceed;
            // Elements within a link get a link reference built through _currentLink; host
            // elements get a plain reference.
            Reference reference = CreateElementReference(element);
            m_references.Add(reference);
            return RenderNodeAction.Proceed;
        }

        private Reference CreateElementReference(Element element)
        {
            Reference eleRef = new Reference(element);
            if (!_includeLinks)
                return eleRef;
            return eleRef.CreateLinkReference(_currentLink);
        }

        private bool PassesFilter(Element element)
        {
            // With no filter, every valid element is collected.
            if (_elementFilter == null)
                return true;
            return _elementFilter.PassesFilter(element);
        }

        private Document GetDocument()
        {
            if (!_includeLinks)
                return _document;
            return _currentLink.GetLinkDocument();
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
            // Set before the linked document's elements are visited and cleared by OnLinkEnd, so
            // it is true only while the export is inside a link.
            _includeLinks = true;
            return RenderNodeAction.Proceed;
        }

        public void OnLinkEnd(LinkNode node)
        {
            _includeLinks = false;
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

        public IList<Reference> GetReferences()
        {
            return m_references;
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
    }
}
