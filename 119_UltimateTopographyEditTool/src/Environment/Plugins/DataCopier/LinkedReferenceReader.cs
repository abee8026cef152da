/*
 * Resolves a picked Reference to the element it points at, plus the transform for that element's
 * geometry. When the reference hits a RevitLinkInstance, the element comes from the link document
 * through LinkedElementId and the link's total transform is used. Otherwise, the host element is
 * used with the identity transform. The instances come from the collector that
 * GetInstanceCollector selects for that element. They are wrapped in a ReferenceResolver2 together
 * with the host document. The document is stored first because every helper reads it from the
 * field.
 */
using UltimateTopographyEditTool.GlobalNS;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Environment.Plugins.DataCopier
{
    internal sealed partial class LinkedReferenceReader : ISourceResolver
    {
        private Document document;

        public ReferenceResolver2 ResolveSource(Document document, Reference reference)
        {
            SetDocument(document);
            Element element = GetSourceElement(reference);
            Transform transform = GetLinkTransform(reference);
            return new ReferenceResolver2(document, reference, CollectInstances(element, transform));
        }

        private Transform GetLinkTransform(Reference reference)
        {
            // This is the same lookup GetSourceElement makes, so the element and transform
            // decisions always agree on whether the reference is a link.
            if (!(document.GetElement(reference) is RevitLinkInstance revitLinkInstance))
            {
                return Transform.Identity;
            }
            return revitLinkInstance.GetTotalTransform();
        }

        private IList<ElementSet2> CollectInstances(Element element, Transform transform)
        {
            // The host document is passed even when the element belongs to a linked document.
            return GetInstanceCollector(element).CollectInstances(document, element, transform);
        }

        private Element GetSourceElement(Reference reference)
        {
            Element element = document.GetElement(reference);
            if (!(element is RevitLinkInstance revitLinkInstance))
            {
                return element;
            }
            return revitLinkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
        }

        private void SetDocument(Document document)
        {
            this.document = document;
        }
    }
}
