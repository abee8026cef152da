/*
 * An export context for Revit's CustomExporter that walks a view and collects a Reference for each
 * element passing the given filter, including elements inside linked models. Start must run first,
 * since it creates the list that OnElementBegin fills and GetReferences returns. Link handling
 * relies on callback order: the RevitLinkInstance is seen in OnElementBegin and stored, then
 * OnLinkBegin sets the flag. Until OnLinkEnd clears it, elements are looked up in the link's
 * document and turned into link references. No callback cancels, so the whole view is traversed.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;


namespace DisperseElementsNew.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS
{
    public abstract class ExporterInstance : IExportContext
    {
        /// <summary>
        /// Null until Start runs; Start replaces it, so each export begins with an empty list.
        /// </summary>
        private IList<Reference> _references;

        private readonly ElementFilter _elementFilter;
        private readonly Document _doc;

        private bool _isLink;
        private RevitLinkInstance _linkInstance;

        protected ExporterInstance(Document doc, ElementFilter elementFilter)
        {
            _doc = doc;
            _elementFilter = elementFilter;
            _isLink = false;
        }

        public bool Start()
        {
            _references = new List<Reference>();
            return true;
        }

        public void Finish()
        { }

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
            var doc = GetDoc();
            var element = doc.GetElement(elementId);

            // Ids that don't resolve to a valid element are skipped, but traversal still proceeds
            // into them.
            if (!(element?.IsValidObject ?? false))
                return RenderNodeAction.Proceed;

            // The link instance itself is never added; it is only remembered for the linked
            // document's elements that follow.
            if (element is RevitLinkInstance link)
            {
                _linkInstance = link;
                return RenderNodeAction.Proceed;
            }

            var needToSave = NeedToSave(element);
            if (!needToSave)
                return RenderNodeAction.Proceed;

            var reference = GetReference(element);
            _references.Add(reference);

            return RenderNodeAction.Proceed;
        }

        private Reference GetReference(Element element)
        {
            var reference = new Reference(element);
            if (!_isLink)
                return reference;
            // Inside a link, the reference to the linked element is converted so it points through
            // the stored link instance from the host.
            return reference.CreateLinkReference(_linkInstance);
        }

        private bool NeedToSave(Element element)
        {
            var canBeAdded = _elementFilter.PassesFilter(element);
            return canBeAdded;
        }

        private Document GetDoc()
        {
            var doc = _isLink ? _linkInstance.GetLinkDocument() : _doc;
            return doc;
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
            _isLink = true;
            return RenderNodeAction.Proceed;
        }

        public void OnLinkEnd(LinkNode node)
        {
            _isLink = false;
        }

        #region Окружение 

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
        /// Repeats aren't removed here; RevitExporterHostElementCollector removes them with
        /// ReferenceComparer.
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
}
