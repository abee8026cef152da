/*
 * Caches the CAD elements visible in the active document and sends per-CAD operations to them,
 * matched by Reference. Init must run first: it stores the application and document and clears the
 * cache. CollectVisibleCadElements then fills the cache once. Box creation, layer selection and
 * hiding read the cached list without a null check, so they depend on collection having run.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS.MVVM.ViewModel;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS.CadElementsManagerNS;

internal class CadElementsManager : ICadElementsManager
{
    private readonly ICadVisibilityDefiner _cadVisibilityDefiner;

    private IList<CadElement> _cadElements;
    private UIApplication _uiApp;
    private Document _doc;
    private UIDocument _uiDoc;

    public void Init(UIApplication uiApplication)
    {
        _uiApp = uiApplication;
        _uiDoc = uiApplication.ActiveUIDocument;
        // Clearing the cache makes the next CollectVisibleCadElements detect the elements again
        // for the newly given application.
        _cadElements = null;
        _doc = uiApplication.ActiveUIDocument.Document;
    }

    public CadElementsManager(ICadVisibilityDefiner cadVisibilityDefiner) => 
        _cadVisibilityDefiner = cadVisibilityDefiner;

    public void CollectVisibleCadElements()
    {
        // Detection runs at most once per Init, and repeated calls reuse the cached list.
        if (_cadElements == null)
            _cadElements = GetCadElements();
    }

    private IList<CadElement> GetCadElements()
    {
        using TransactionGroup tg = new(_doc);
        tg.Start("CadElementsManagerTg");

        IList<CadElement> cadElements = _cadVisibilityDefiner.DefineVisibility(_uiApp);

        // Rolling back the group undoes every transaction committed inside DefineVisibility, so
        // only the returned list remains and the document is left unchanged.
        tg.RollBack();

        return cadElements;
    }

    /// <summary>
    /// Returns false both before collection, when the list is null, and when no CAD element was
    /// found.
    /// </summary>
    public bool IsAny() => _cadElements?.Any() == true;

    public IList<ElementId> CreateBoxes()
    {
        IList<View> openedViews = GetOpenedViews();

        List<ElementId> boxIds = new();
        // Each CAD element creates boxes on every open view, and all their ids are merged into one
        // flat list.
        foreach (CadElement element in _cadElements)
        {
            IList<ElementId> ids = element.CreateBoxOnEveryView(openedViews);
            boxIds.AddRange(ids);
        }

        return boxIds;
    }

    public Reference GetReferenceFromDirectShape(ElementId referenceElementId)
    {
        // Maps the id of a box DirectShape back to the reference of the CAD element that owns it,
        // or returns null if no CAD element lists that id.
        CadElement cadElement = _cadElements.FirstOrDefault(x => 
            x.DirectcShapesIds.Contains(referenceElementId));

        return cadElement?.Reference;
    }

    #region Layers

    IList<ListViewElement> ICadElementsManager.GetLayerListViewElements(Reference reference)
    {
        CadElement cadElement = _cadElements.FirstOrDefault(x => AreEqualReference(x.Reference, reference));
        // An unmatched reference yields an empty list rather than null.
        if (cadElement == null)
            return new List<ListViewElement>();

        return cadElement.CollectListViewElements();
    }

    public void UnselectCurrentLayersAndSetNew(
        Reference reference, 
        IList<ElementId> selectedLayerIds)
    {
        CadElement cadElement = GetCadElementByReference(reference);
        if (cadElement == null)
            return;

        cadElement.ChangeLayersSelection(selectedLayerIds);
    }

    private CadElement GetCadElementByReference(Reference reference) =>
        _cadElements.FirstOrDefault(x => AreEqualReference(x.Reference, reference));

    #endregion

    public void RehideElements(Reference cadReference)
    {
        CadElement cadElement = GetCadElementByReference(cadReference);
        if (cadElement == null)
            return;

        cadElement.RehideElements();
    }

    public void HideAllElements(Reference cadReference)
    {
        CadElement cadElement = GetCadElementByReference(cadReference);
        if (cadElement == null)
            return;

        cadElement.HideAllElements();
    }

    private bool AreEqualReference(Reference firstReference, Reference secondReference)
    {
        // For a non-link reference, LinkedElementId is invalid on both sides, so ElementId alone
        // decides the match.
        return firstReference.ElementId.Equals(secondReference.ElementId)
            && firstReference.LinkedElementId.Equals(secondReference.LinkedElementId);
    }

    private IList<View> GetOpenedViews()
    {
        IList<UIView> uiOpenedViews = _uiDoc.GetOpenUIViews();

        // OfType drops any open view id that doesn't resolve to a View element.
        return uiOpenedViews
            .Select(s => s.ViewId)
            .Select(_doc.GetElement)
            .OfType<View>()
            .ToList();
    }
}
