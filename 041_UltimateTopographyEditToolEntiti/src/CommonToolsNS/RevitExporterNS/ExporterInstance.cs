/*
 * During a Revit custom export of a view, collects one entry for each element that passes the
 * filter: a reference to that element plus references to the graphics styles of the curves and
 * polylines drawn for it. Revit drives the callbacks. Start clears the list, OnElementBegin adds
 * an entry, and OnCurve and OnPolyline append style references to the latest entry. While a link
 * is walked, lookups go to the link document and references become link references. This needs the
 * RevitLinkInstance element to be seen before its link content.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS
{
    internal abstract class ExporterInstance : IExportContext
    {

        #region Fields

        readonly ElementFilter _filter;
        readonly Document _hostDoc;
        /// <summary>
        /// True between OnLinkBegin and OnLinkEnd. It makes GetCurrentDoc read the link document
        /// and CreateReference return link references.
        /// </summary>
        bool _isLink;
        /// <summary>
        /// The last RevitLinkInstance met as an element, read only while _isLink is set.
        /// </summary>
        RevitLinkInstance _revitLinkInstance;

        /// <summary>
        /// Each tuple pairs an element reference with the style references of the geometry drawn
        /// for it, in the order Revit visited them.
        /// </summary>
        IList<(Reference refLayer, IList<Reference> refsDesignLineAll)> _referenceToVisibleLayers;

        #endregion


        #region Properties

        public IList<(Reference refLayer, IList<Reference> refsDesignLineAll)> ReferenceToVisibleLayers =>
            _referenceToVisibleLayers;

        #endregion

        protected ExporterInstance(Document doc, ElementFilter elementFilter)
        {
            _hostDoc = doc;
            _isLink = false;
            _filter = elementFilter;
        }

        public bool Start()
        {
            // A fresh list for every export, so entries from an earlier run are not carried over.
            _referenceToVisibleLayers = new List<(Reference, IList<Reference>)>();
            return true;
        }
        public void Finish()
        {
        }
        public bool IsCanceled()
        {
            // Returning false means this context never stops the export itself.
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
            Element el = GetCurrentDoc().GetElement(elementId);
            // Missing or invalid elements add no entry, but the export still proceeds.
            if (el is null || !el.IsValidObject)
                return RenderNodeAction.Proceed;

            // Remembers the link instance so that lookups inside the following link content
            // resolve against its document; no entry is added for the link itself.
            if (el is RevitLinkInstance rvtLink)
            {
                _revitLinkInstance = rvtLink;
                return RenderNodeAction.Proceed;
            }

            // Skip stops Revit from sending this element's curves, so style references only ever
            // attach to entries of filtered elements.
            if (!DoesPassFilter(el))
                return RenderNodeAction.Skip;

            Reference refElement = CreateReference(el);
            _referenceToVisibleLayers.Add((refElement, new List<Reference>()));

            return RenderNodeAction.Proceed;
        }

        Reference CreateReference(Element element)
        {
            Reference refElement = new Reference(element);
            // Inside a link, the plain reference is converted to a link reference through the
            // stored instance.
            if (_isLink)
                return refElement.CreateLinkReference(_revitLinkInstance);

            return refElement;
        }

        bool DoesPassFilter(Element element)
        {
            return _filter.PassesFilter(element);
        }

        Document GetCurrentDoc()
        {
            if (_isLink)
                return _revitLinkInstance.GetLinkDocument();

            return _hostDoc;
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
            Curve curve = node.GetCurve().Clone();
            ElementId graphicStyleId = curve.GraphicsStyleId;
            AddGraphicStyleIdToCuurentSet(graphicStyleId);

            return RenderNodeAction.Proceed;
        }

        void AddGraphicStyleIdToCuurentSet(ElementId graphicsStyleId)
        {
            Document doc = GetCurrentDoc();
            Element el = doc.GetElement(graphicsStyleId);

            Reference refElement = CreateReference(el);
            // Styles go to the most recent entry, one reference per curve, so the same style can
            // appear several times within one entry.
            _referenceToVisibleLayers.LastOrDefault().refsDesignLineAll.Add(refElement);
        }
        public RenderNodeAction OnPolyline(PolylineNode node)
        {
            PolyLine polyLine = node.GetPolyline().Clone();
            ElementId graphicStyleId = polyLine.GraphicsStyleId;
            AddGraphicStyleIdToCuurentSet(graphicStyleId);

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
