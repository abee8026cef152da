/*
 * Builds an AddFaceElement for a picked reference. Create stores the document, then resolves the
 * picked element, looking inside the linked document when the pick hit a link instance. It takes
 * the link's total transform, or identity when there is no link, and hands the element and
 * transform to an analyser chosen by element type from the IoC container to produce the area list.
 * The document field is overwritten on every Create call and read by all helpers.
 */
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.FacesAdderNS.ModifySubAreaFactoryNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.DefaultAddFaceAreaAnalyserNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.HostObjectAddFaceAreaAnalyserNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.TopographySurfaceAddFaceAreaAnalyserNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS
{
    class AddFaceElementFactory : IAddFaceElementFactory
    {
        private Document _doc;

        public AddFaceElement Create(Document document, Reference reference)
        {
            // Must run first, because GetTransform, GetElement and GetAreas all read _doc.
            Init(document);

            var element = GetElement(reference);
            var transform = GetTransform(reference);
            var areas = GetAreas(element, transform);
            return new AddFaceElement(document, reference, areas);
        }

        private Transform GetTransform(Reference reference)
        {
            // Elements in the host document need no mapping. Linked ones get the link instance's
            // total transform, which maps link coordinates into the host.
            if (_doc.GetElement(reference) is RevitLinkInstance host is false)
                return Transform.Identity;

            return host.GetTotalTransform();
        }

        private IList<AddFaceArea> GetAreas(Element element, Transform transform)
        {
            var analyser = GetAnalyser(element);
            return analyser.Analyse(_doc, element, transform); 
        }

        private IAddFaceAreaAnalyser GetAnalyser(Element element)
        {
            // HostObject is tested before TopographySurface, and any other element falls back to
            // the default analyser.
            if (element is HostObject)
                return IoCContainer.ResolveMain<IHostObjectAddFaceAreaAnalyser>();

            else if (element is TopographySurface)
                return IoCContainer.ResolveMain<ITopographySurfaceAddFaceAreaAnalyser>();

            return IoCContainer.ResolveMain<IDefaultAddFaceAreaAnalyser>();
        }

        private Element GetElement(Reference reference)
        {
            var element = _doc.GetElement(reference);
            if (element is RevitLinkInstance host is false)
                return element;

            // For a link pick, the returned element is the one in the link document named by
            // LinkedElementId, not the link instance itself.
            return host.GetLinkDocument().GetElement(reference.LinkedElementId);
        }

        private void Init(Document document)
        {
            _doc = document;
        }
    }
}
