// The schedule's copy of the export context base that 103_ColorAnalyseCommonSchemas (and 041, 080, 089, 109) hold in their own namespaces.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS
{
    /// <summary>
    /// Render-context exporter that collects a Reference for every element the view draws,
    /// including elements inside linked models. Start must run before any element callback, because
    /// it creates the list that OnElementAction adds to.
    /// </summary>
    public abstract class ExporterInstance : IExportContext
    {
        private IList<Reference> references;
        private readonly ElementFilter elementFilter;
        private readonly Document mainDocument;
        /// <summary>
        /// True only between OnLinkBegin and OnLinkEnd. While it is set, element ids are looked up
        /// in the link document and references are wrapped as link references.
        /// </summary>
        private bool isLinkContext;
        /// <summary>
        /// The last RevitLinkInstance met in the host document. Link-context lookups rely on it
        /// being reached before that link's elements.
        /// </summary>
        private RevitLinkInstance linkInstance;

        protected ExporterInstance(Document doc, ElementFilter elementFilter)
        {
            mainDocument = doc;
            this.elementFilter = elementFilter;
            isLinkContext = false;
        }

        public bool Start()
        {
            references = new List<Reference>();
            return true;
        }

        public void Finish() { }

        public bool IsCanceled() => false;

        public RenderNodeAction OnViewBegin(ViewNode node) => RenderNodeAction.Proceed;

        public void OnViewEnd(ElementId elementId) { }

        public RenderNodeAction OnElementBegin(ElementId elementId)
        {
            return OnElementAction(elementId);
        }

        /// <summary>
        /// Always returns Proceed, so traversal never stops early. Elements that are missing,
        /// invalid or filtered out are simply not recorded.
        /// </summary>
        protected RenderNodeAction OnElementAction(ElementId elementId)
        {
            var element = GetContextDocument().GetElement(elementId);

            if (element?.IsValidObject != true)
                return RenderNodeAction.Proceed;

            // Obtiene el elemento de vínculo
            if(element is RevitLinkInstance instance)
            {
                linkInstance = instance;
                return RenderNodeAction.Proceed; 
            }

            // Si no pasa el filtro, continúa navegando
            if (!PassesElementFilter(element))
                return RenderNodeAction.Proceed;

            // Agrega la referencia a la lista
            Reference reference = CreateSafeReference(element);
            references.Add(reference);
            return RenderNodeAction.Proceed;
        }

        private Reference CreateSafeReference(Element element)
        {
            Reference reference = new Reference(element);

            if (!isLinkContext)
            {
                return reference;
            }

            // Inside a link, a plain reference would point into the link document. Wrapping it
            // ties it to the host-side instance.
            return reference.CreateLinkReference(linkInstance);
        }

        private bool PassesElementFilter(Element element)
        {
            // A null filter accepts every element.
            return elementFilter == null || elementFilter.PassesFilter(element);
        }

        private Document GetContextDocument()
        {
            // The same id means different elements in the host and in a link, so the lookup must
            // use the document of the current context.
            return isLinkContext ? linkInstance.GetLinkDocument() : mainDocument;
        }

        public void OnElementEnd(ElementId elementId) { }

        public RenderNodeAction OnInstanceBegin(InstanceNode node) => RenderNodeAction.Proceed;

        public void OnInstanceEnd(InstanceNode node) { }

        public RenderNodeAction OnLinkBegin(LinkNode node)
        {
            isLinkContext = true;
            return RenderNodeAction.Proceed;
        }

        public void OnLinkEnd(LinkNode node)
        {
            isLinkContext = false;
        }

        public RenderNodeAction OnFaceBegin(FaceNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnFaceEnd(FaceNode node) { }
        public void OnRPC(RPCNode node) { }
        public void OnLight(LightNode node) { }
        public void OnMaterial(MaterialNode node) { }

        public void OnPolymesh(PolymeshTopology node) { }

        /// <summary>
        /// Null before Start runs. Duplicates are possible when an element is drawn more than once.
        /// </summary>
        public IList<Reference> GetReferences() => references;

        public RenderNodeAction OnCurve(CurveNode node) => RenderNodeAction.Proceed;
        public RenderNodeAction OnPolyline(PolylineNode node) => RenderNodeAction.Proceed;
        public void OnLineSegment(LineSegment segment) { }
        public void OnPolylineSegments(PolylineSegments segments) { }
        public void OnText(TextNode node) { }
    }
}
