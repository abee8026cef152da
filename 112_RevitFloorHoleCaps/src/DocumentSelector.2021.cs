/*
 * Resolves floors from the active Revit document. It reads the user's existing selection first and
 * otherwise prompts for a pick, using filters from the injected factory and prompt text from the
 * translator. A prototype instance is cloned per document through Create. Each clone remembers the
 * reference of the last single floor it found, so callers can read it afterwards through
 * GetLastReference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RevitFloorHoleCaps.Entities.MultilangManagerNS;
using RevitFloorHoleCaps.Entities.Selection;
using System.Collections.Generic;
using System.Linq;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

internal sealed class DocumentSelector : IDocumentSelector, IDocumentSelectorPrototype
{
    private readonly ISelectionFiltersFactory factory;
    private readonly ITextTranslator textTranslator;
    private UIDocument uiDocument;
    /// <summary>
    /// Set only by GetSelectedElements when it finds a floor and by SelectFloor when the user picks
    /// one. Otherwise it keeps whatever value the clone inherited.
    /// </summary>
    private Reference lastReference;

    public DocumentSelector(
        ISelectionFiltersFactory factory,
        ITextTranslator textTranslator)
    {
        this.factory = factory;
        this.textTranslator = textTranslator;
    }

    public IDocumentSelector Create(UIDocument uiDocument)
    {
        // MemberwiseClone copies the factory and translator references, so every clone shares them
        // while holding its own document and its own lastReference slot.
        var instance = (DocumentSelector)MemberwiseClone();
        instance.uiDocument = uiDocument;
        return instance;
    }

    public IReadOnlyCollection<Floor> GetSelectedFloors()
    {
        var filter = factory.CreateFloorsSelectionFilter();

        // Only the existing pre-selection is read here. Elements the floor filter rejects are
        // dropped before the cast, so an empty selection, or one with no floors, yields an empty
        // list.
        return uiDocument
            .Selection
            .GetElementIds()
            .Select(uiDocument.Document.GetElement)
            .Where(filter.AllowElement)
            .Cast<Floor>()
            .ToList();
    }

    public IReadOnlyCollection<Floor> SelectFloors()
    {
        var filter = factory.CreateFloorsSelectionFilter();

        try
        {
            return uiDocument
                .Selection
                .PickObjects(ObjectType.Element, filter, textTranslator.Translate2(MultiLangKey.FilterSelectFloorsText))
                .Select(uiDocument.Document.GetElement)
                .Cast<Floor>()
                .ToList();
        }
        catch (OperationCanceledException)
        {
            // Pressing Escape during the pick raises OperationCanceledException, which is turned
            // into an empty result so callers see no floors rather than an error.
            return new Floor[0];
        }
    }

    public Element GetSelectedElements()
    {
        var filter = factory.CreateFloorsSelectionFilter();

        var selectedElement = uiDocument
            .Selection
            .GetElementIds()
            .Select(uiDocument.Document.GetElement)
            .Where(filter.AllowElement)
            .FirstOrDefault();
        if (selectedElement != null)
        {
            // The reference is built from a host element, so its LinkedElementId is invalid and
            // later transform lookups treat the floor as not linked.
            lastReference = new Reference(selectedElement);
            return selectedElement;
        }
        return null;
    }

    public Element SelectFloor()
    {
        var filter = factory.CreateFloorsSelectionFilterIncludeLinks();

        try
        {
            // Picking with ObjectType.LinkedElement and the link-aware filter lets the user choose
            // a floor inside a linked model. The reference is kept even though only the element is
            // returned.
            lastReference = uiDocument.Selection.PickObject(
                ObjectType.LinkedElement,
                filter,
                textTranslator.Translate2(MultiLangKey.FilterSelectFloorText));

            return GetElementFromDocument(lastReference);
        }
        catch (OperationCanceledException)
        {
            return null;
        }
    }

    public Reference GetLastReference()
    {
        return lastReference;
    }

    private Element GetElementFromDocument(Reference reference)
    {
        var element = uiDocument.Document.GetElement(reference);

        // For a pick inside a link, the host document resolves the reference to the
        // RevitLinkInstance, so the actual floor is read from the link's own document by
        // LinkedElementId. For a host pick the element is returned as is.
        if (!(element is RevitLinkInstance linkInstance))
        {
            return element;
        }

        return linkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
    }
}
