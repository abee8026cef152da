/*
 * Builds an add-face element from a picked reference. Create stores the document first, and the
 * helpers then read it. The element is resolved from the reference, following it into the linked
 * document when the reference points at a link instance. The transform is the link's total
 * transform, or identity when there is no link. An analyser is resolved from the IoC container by
 * element type to produce the areas.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.DefaultAddFaceAreaAnalyserNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.HostObjectAddFaceAreaAnalyserNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.TopographySurfaceAddFaceAreaAnalyserNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS;

internal class AddFaceElementFactory : IAddFaceElementFactory
{
    /// <summary>
    /// Holds the document from the latest Create call; every helper dereferences it with ! and so
    /// must run after Init.
    /// </summary>
    private Document? _doc;

    public AddFaceElement Create(Document document, Reference reference)
    {
        Init(document);

        var element = GetElement(reference);
        var transform = GetTransform(reference);
        // A null element is not a host object or topography surface, so it falls to the default
        // analyser, which returns no areas for null.
        var areas = GetAreas(element!, transform);

        return new AddFaceElement(document, reference, areas);
    }

    private Transform GetTransform(Reference reference)
    {
        // The host-document element is checked again here; for anything other than a link
        // instance, the geometry is already in host coordinates.
        if (_doc!.GetElement(reference) is not RevitLinkInstance instance)
        {
            return Transform.Identity;
        }

        return instance.GetTotalTransform();
    }

    private IList<AddFaceArea> GetAreas(Element element, Transform transform)
    {
        var analyser = GetAnalyser(element);
        return analyser.Analyse(_doc!, element, transform);
    }

    private IAddFaceAreaAnalyser GetAnalyser(Element element)
    {
        // Host objects are checked first, then topography surfaces, and everything else uses the
        // default analyser.
        if (element is not HostObject)
        {
            if (element is not Autodesk.Revit.DB.Architecture.TopographySurface)
            {
                return IoCContainer.ResolveMain<IDefaultAddFaceAreaAnalyser>();
            }

            return IoCContainer.ResolveMain<ITopographySurfaceAddFaceAreaAnalyser>();
        }

        return IoCContainer.ResolveMain<IHostObjectAddFaceAreaAnalyser>();
    }

    private Element? GetElement(Reference reference)
    {
        var element = _doc!.GetElement(reference);
        if (element is not RevitLinkInstance instance)
        {
            return element;
        }

        // For a link instance, LinkedElementId names the element inside the linked document rather
        // than the instance itself.
        return instance.GetLinkDocument().GetElement(reference.LinkedElementId);
    }

    private void Init(Document document)
    {
        _doc = document;
    }
}
