/*
 * Obtains the analysis source the user wants to work with in the active Revit document. It first
 * checks the current selection and uses it only when exactly one element, resolved through a link
 * instance where needed, passes the filter. Otherwise, inside a transaction group, it deletes the
 * elements recorded in the journal and lets the user pick a point on a topography element, then
 * rolls the group back and restores the saved view. The chosen reference is passed to the item
 * resolver, and a null result means nothing was chosen. The cached application, document and
 * selection are refreshed on every ProvideItem call.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using NordeZa.InterfaceTools;
using Document = Autodesk.Revit.DB.Document;
using UIApplication = Autodesk.Revit.UI.UIApplication;


internal sealed class TopographySurfacePicker : IItemProvider
{
    private readonly IMultilangProvider _multiLangManager;
    private readonly ColorAnalyseCommonSchemas.Entities.SelectionFiltersNS.ISelectionFilterProvider _selectionFilterProvider;
    private readonly IItemResolver _itemResolver;
    private readonly ViewConfigurator _elementDeleter;
    private readonly IAnalysisRecordsJournal _analysisRecordsJournal;
    private UIApplication _app;
    private Autodesk.Revit.UI.Selection.Selection _selection;
    private Document _doc;
    private UIDocument _uidoc;

    public TopographySurfacePicker(IMultilangProvider multiLangManager, ColorAnalyseCommonSchemas.Entities.SelectionFiltersNS.ISelectionFilterProvider selectionFilterProvider,
        IItemResolver itemResolver, ViewConfigurator elementDeleter,
        IAnalysisRecordsJournal analysisRecordsJournal)
    {
        _multiLangManager = multiLangManager;
        _selectionFilterProvider = selectionFilterProvider;
        _itemResolver = itemResolver;
        _elementDeleter = elementDeleter;
        _analysisRecordsJournal = analysisRecordsJournal;
    }


    public AnalysisSource ProvideItem(UIApplication app)
    {
        Init(app);
        var reference = GetTopoTriangledReference();
        if (reference == null)
        {
            return null;
        }

        return _itemResolver.ResolveItem(_doc, reference);
    }

    private void Init(UIApplication app)
    {
        _app = app;
        _selection = app.ActiveUIDocument.Selection;
        _doc = app.ActiveUIDocument.Document;
        _uidoc = app.ActiveUIDocument;
    }


    private Reference GetTopoTriangledReference()
    {
        var r = TrySelectElement();
        if (r != null)
        {
            return r;
        }


        return TryActivateTopographyViewAndSelectTopography();
    }

    private Reference TryActivateTopographyViewAndSelectTopography()
    {
        // The group wraps the temporary deletion, so the rollback returns the model to its state
        // before the pick; only the picked reference is kept.
        var trans = new TransactionGroup(_doc);
        try
        {
            trans.Start("temp");
            DeleteTopodAnalysedSurface();
            var result = ActivateTopographyViewAndSelectTopography();
            var viewNavigator=WindowTools.ViewNavigator;
            // The view state is saved after the pick and before the rollback, then restored only
            // once the rollback has finished.
            viewNavigator.Save(_uidoc);
            trans.RollBack();
            viewNavigator.Restore();
            return result;
        }
        finally
        {
            trans.Dispose();
        }

    }

    private Reference ActivateTopographyViewAndSelectTopography()
    {
        try
        {
            // PointOnElement returns a reference to a point on the element; the prompt text comes
            // from the language provider.
            const ObjectType objtype = ObjectType.PointOnElement;
            var toposurf = _multiLangManager.GetText(MultiLangKey.FilterSelectTopographySurface);
            var filter = _selectionFilterProvider.CreateSelectionFilter(_app, SelectionFilterKind.TopoElemSelectionFilter);
            var result = _selection.PickObject(objtype, filter, toposurf);
            return result;
        }
        catch
        {
            return null;
        }
    }

    private void DeleteTopodAnalysedSurface()
    {
        var elementIds = _analysisRecordsJournal.GetElementIds();
        // When the journal is empty, no transaction is started.
        if (!elementIds.Any())
        {
            return;
        }

        var transaction = new Transaction(_doc);
        try
        {
            transaction.Start("temp");
            _elementDeleter.DeleteElementsFromRevit(_uidoc, elementIds);
            transaction.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private Reference TrySelectElement()
    {
        var composite = _selectionFilterProvider.CreateFilter();
        // Builds a reference from each currently selected element id.
        var listRef = _selection.GetElementIds().Select(_doc.GetElement).Select(e => new Reference(e)).ToList();

        if (!listRef.AnyGoodElement())
        {
            return null;
        }

        Reference ret = null;

        foreach (var elementReference in listRef)
        {
            var element = GetElementLinkCorrected(elementReference);
            if (element == null || !composite.PassesFilter(element))
            {
                continue;
            }

            // A second element that passes makes the selection ambiguous, so null is returned and
            // the interactive pick runs instead.
            if (ret != null)
            {
                return null;
            }

            ret = elementReference;
        }

        return ret;
    }

    private Element GetElementLinkCorrected(Reference reference)
    {
        var element = _doc.GetElement(reference);
        // Elements other than link instances are returned as they are; for a link instance the
        // element is looked up inside the linked document.
        if (!(element is RevitLinkInstance rli))
        {
            return element;
        }

        var doc = rli.GetLinkDocument();
        // Null when the link has no loaded document or the reference does not point into the
        // linked model.
        if (doc == null || reference.LinkedElementId == ElementId.InvalidElementId)
        {
            return null;
        }

        var newRef = reference.CreateReferenceInLink();
        return doc.GetElement(newRef);
    }
}
