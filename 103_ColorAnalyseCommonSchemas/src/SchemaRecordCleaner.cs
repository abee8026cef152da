/*
 * Recolours the elements recorded under each given scheme id, then passes those elements to the
 * selection handler. LoadLanguages captures the active document and walks every scheme id. For
 * each journal record of a scheme, it resolves the source item from the record's stored element
 * and link ids and colours it with that scheme's range schema. The same record lists are then read
 * again to map each record to an analysis element in the document for selection.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;

internal sealed class SchemaRecordCleaner : ILanguageLoader
{
    private readonly IAnalysisRecordsJournal _analysisRecordsJournal;
    private readonly IItemResolver _itemResolver;
    private readonly IElementColorizer _elementColorizer;
    private readonly IRangeService _rangeService;
    private readonly ISelectionHandler _selectionHandler;
    private Document _document;
    private UIApplication _uiApplication;
    public SchemaRecordCleaner(IAnalysisRecordsJournal analysisRecordsJournal, IItemResolver itemResolver, IElementColorizer elementColorizer, IRangeService rangeService, ISelectionHandler selectionHandler)
    {
        _analysisRecordsJournal = analysisRecordsJournal;
        _itemResolver = itemResolver;
        _elementColorizer = elementColorizer;
        _rangeService = rangeService;
        _selectionHandler = selectionHandler;
    }
    public void LoadLanguages(UIApplication uiApplication, IList<string> schemesUniqueIds)
    {
        // An empty list returns before the document is captured, so nothing is recoloured or
        // selected.
        if (!schemesUniqueIds.Any()) return;
        // Must run before the handlers, which read _document and _uiApplication.
        ИнитПермененные(uiApplication);
        foreach (var schemeUniqueId in schemesUniqueIds)
        {
            SchemeHandler(schemeUniqueId);
        }
        УдалитьСтрокуИзСхемыRevit(schemesUniqueIds);
    }
    private void УдалитьСтрокуИзСхемыRevit(IList<string> schemeUniqueIds)
    {
        // Each journal record maps to one element id. Unique ids that GetElement cannot find are
        // skipped.
        var elementList = schemeUniqueIds.SelectMany(ПолучитьЗаписиПоУникальномуID).Select(a => _analysisRecordsJournal.GetColorAnalysElementUniqueId(a)).Select(e => _document.GetElement(e)).Where(el => el != null).Select(el => el.Id).ToList();
        // When no record resolves to an element, the selection handler is not called.
        if (!CollectionHelper.IsNotNullOrEmpty(elementList)) return;
        _selectionHandler.HandleSelection(_uiApplication, elementList);
    }
    private void ИнитПермененные(UIApplication uiApplication)
    {
        _document = uiApplication.ActiveUIDocument.Document;
        _uiApplication = uiApplication;
    }
    private void SchemeHandler(string schemeUniqueId)
    {
        var elementsUniqueIds = _analysisRecordsJournal.GetRecordsBySchemaUniqueId(schemeUniqueId);
        if (!elementsUniqueIds.Any()) return;
        foreach (var elementUniqueId in elementsUniqueIds)
        {
            ElementHandler(elementUniqueId, schemeUniqueId);
        }
    }
    private void ElementHandler(string elementUniqueID, string zis_schemeUniqueId)
    {
        // The record holds the source element's unique id and its link instance id, and the item
        // resolver takes both to find the item to recolour.
        var roomRelatedUniqueId = _analysisRecordsJournal.GetSourceElementUniqueId(elementUniqueID);
        var linkInstanceUniqueId = _analysisRecordsJournal.GetSourceElementLinkInstanceUniqueId(elementUniqueID);
        var currChangedElement = _itemResolver.ResolveItem(_document, roomRelatedUniqueId, linkInstanceUniqueId);
        // The range schema is looked up again for every record of the scheme, not cached.
        EnvRangeSchema envRangeSchema = _rangeService.GetSchemaByUniqueId(zis_schemeUniqueId);
        _elementColorizer.Colorize(envRangeSchema, currChangedElement, elementUniqueID);
    }
    private IEnumerable<string> ПолучитьЗаписиПоУникальномуID(string zis_schemeUniqueId)
    {
        return _analysisRecordsJournal.GetRecordsBySchemaUniqueId(zis_schemeUniqueId);
    }
}
