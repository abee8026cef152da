/*
 * Decides whether two Revit references point at the same geometry. Their element id and linked
 * element id must match first. When both elements are import instances, or both are import
 * instances inside linked models, the stable representation strings must match as well.
 * SetDocument must be called before Compare, because every element lookup and string conversion
 * uses the stored document.
 */
using Autodesk.Revit.DB;
using System;

namespace CurveDrawerNS.Entities.PreviewCurveDrawerNS.DrawersNS.PreviewDrawerInstanceFactoryNS.Instances.ReferencePerviewDrawerNS.ReferenceComparerNS
{
    public class ReferenceComparer : IReferenceComparer
    {
        private Document _doc;

        public ReferenceComparer()
        {
        }

        public void SetDocument(Document document)
        {
            _doc = document;
        }

        /// <summary>
        /// A null on either side gives false. References to ordinary elements with equal ids are
        /// equal without any string comparison.
        /// </summary>
        public bool Compare(Reference reference1, Reference reference2)
        {
            if (reference1 is null || reference2 is null)
                return false;

            if (!AreIdsEqual(reference1, reference2))
                return false;

            if (ShouldCompareStableRepresentations(reference1, reference2))
            {
                if (!AreStableRepresentationsEqual(reference1, reference2))
                    return false;
            }

            return true;
        }

        private bool AreStableRepresentationsEqual(Reference x, Reference y)
        {
            string stableRepresentationX = x.ConvertToStableRepresentation(_doc);
            string stableRepresentationY = y.ConvertToStableRepresentation(_doc);

            return stableRepresentationX.Equals(stableRepresentationY);
        }
        private bool AreIdsEqual(Reference x, Reference y)
        {
            bool isEqual = x.ElementId.Equals(y.ElementId) && x.LinkedElementId.Equals(y.LinkedElementId);

            return isEqual;
        }

        /// <summary>
        /// Only import instances, direct or inside a link, get the finer stable-representation
        /// check. Other element types rely on the id check alone.
        /// </summary>
        private bool ShouldCompareStableRepresentations(Reference x, Reference y)
        {
            Element xElem = _doc.GetElement(x);
            Element yElem = _doc.GetElement(y);

            if (xElem is ImportInstance && yElem is ImportInstance)
                return true;

            return IsElementInsideLinkedModel(x) && IsElementInsideLinkedModel(y);
        }
        /// <summary>
        /// This returns false when the reference is not to a RevitLinkInstance, or when the link
        /// document is unavailable, since GetLinkDocument then yields null and element stays null.
        /// </summary>
        private bool IsElementInsideLinkedModel(Reference reference)
        {
            Element masterModelElem = _doc.GetElement(reference);

            if (masterModelElem is not RevitLinkInstance)
                return false;

            Element element = (masterModelElem as RevitLinkInstance)
                .GetLinkDocument()?.GetElement(reference.LinkedElementId);

            return element is ImportInstance;
        }
    }
}
