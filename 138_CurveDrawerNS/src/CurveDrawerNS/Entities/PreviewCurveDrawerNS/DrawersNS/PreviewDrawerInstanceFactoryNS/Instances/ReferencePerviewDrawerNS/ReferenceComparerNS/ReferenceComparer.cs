/*
 * Decides whether two Revit references point at the same curve. Null on either side gives false.
 * The element id and the linked element id must both match. If they match and the element is a CAD
 * import, either placed directly or inside a loaded linked document, the references' stable
 * representation strings must also be equal. SetDocument must be called before Compare, because
 * the element lookups use the stored document.
 */
using Autodesk.Revit.DB;
using System;

namespace CurveDrawerNS.Entities.PreviewCurveDrawerNS.DrawersNS.PreviewDrawerInstanceFactoryNS.Instances.ReferencePerviewDrawerNS.ReferenceComparerNS
{
    public class ReferenceComparer : IReferenceComparer
    {
        /// <summary>
        /// Host document used to resolve references to elements and to build stable
        /// representations; it stays null until SetDocument is called.
        /// </summary>
        private Document doc;
        public ReferenceComparer()
        {

        }

        public void SetDocument(Document document)
        {
            doc = document;
        }
        public bool Compare(Reference reference1, Reference reference2)
        {
           //이 함수의 목적은 기준선으로 지정된 곡선이 바뀐 상황인지 확인하는 것임.
           //- 	Reference.ElementId : 곡선이 속한 Element의 Id
           //- 	Reference.LinkedElementId : 연계모델 내 Element의 Id
           //- 만일 Link/import가 있을 경우 Reference.ConvertToStableRepresentation(Document document)의 결과를 비교함.
                                                     
            if(reference1==null || reference2 == null)
            {
                return false;
            }

            // Checked first and cheaply, so different elements are rejected before any document
            // lookup.
            var idComparison = CompareElementIds(reference1, reference2);
            if (!idComparison)
            {
                return false;
            }
           
            // Matching ids alone cannot tell apart different curves inside one CAD import, so
            // those cases need the finer comparison below.
            var cadLinkImportSocket = HasCadLinkImportSocket(reference1, reference2);
            if (cadLinkImportSocket)
            {
                return CompareCadConvertingToStableRepresentation(reference1, reference2);
            }

            return true;
        }

        private bool CompareCadConvertingToStableRepresentation(Reference reference1, Reference reference2)
        {
            // Stable representations also encode which geometry inside the element is referenced.
            // Two references to one import instance but to different curves therefore give
            // different strings.
            var isEqual = reference1.ConvertToStableRepresentation(doc).Equals(reference2.ConvertToStableRepresentation(doc));
            return isEqual;
        }

        private bool CompareElementIds(Reference reference1, Reference reference2)
        {
           var isEqual = (reference1.ElementId.Equals(reference2.ElementId) 
                && reference1.LinkedElementId.Equals(reference2.LinkedElementId));
            return isEqual;
        }

       


        /// <summary>
        /// Because the ids already match, both lookups resolve to the same element. In effect this
        /// asks whether that element is a direct import or a CAD import inside a link.
        /// </summary>
        private bool HasCadLinkImportSocket(Reference reference1, Reference reference2)
        {
          
            var pickedElem1 = doc.GetElement(reference1);
            var pickedElem2 = doc.GetElement(reference2);

            // import
            if (pickedElem1 is ImportInstance && pickedElem2 is ImportInstance)
                return true;


            if (HasConvertedCadFromLink(reference1) && HasConvertedCadFromLink(reference2))
                return true;

            return false;



        }

        /// <summary>
        /// For a link instance, LinkedElementId is looked up in the linked document and must
        /// resolve to an ImportInstance. Any other element type returns false.
        /// </summary>
        private bool HasConvertedCadFromLink(Reference reference)
        {
            var pickedElem = doc.GetElement(reference);

         
            // link cad
            if (pickedElem is RevitLinkInstance linkInstance)
            {
                // GetLinkDocument returns null when the link is unloaded, which holds no import instance.
                var linkDoc = linkInstance.GetLinkDocument();

                if (linkDoc?.GetElement(reference.LinkedElementId) is ImportInstance)
                    return true;
            }

            return false;
        }
    }
}
