/*
 * Holds the collaborators one command needs to work with a Revit document: a multilingual
 * translator, a selection filter factory, a reference resolver, a view handler and the analysis
 * records journal. All five are passed in through the constructor and never replaced, since the
 * fields are readonly.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;

internal sealed class AnalysisCommandHandler : IContextProvider
{
    private readonly IMultilangTranslator _translator;
    private readonly ISelectionFilterFactory _selectionFilterFactory;
    private readonly IReferenceResolver _referenceResolver;
    private readonly IViewHandler _viewHandler;
    private readonly IAnalysisRecordsJournal _analysisRecordsJournal;

    /// <summary>
    /// Revit session handles for the UI application, UI document, selection and document; the
    /// constructor does not set them, so they keep their default null.
    /// </summary>
    private UIApplication _uiApp;
    private UIDocument _uiDoc;
    private Selection _selection;
    private Document _doc;

    public AnalysisCommandHandler(IMultilangTranslator translator, ISelectionFilterFactory selectionFilterFactory, IReferenceResolver referenceResolver, IViewHandler viewHandler, IAnalysisRecordsJournal analysisRecordsJournal)
    {
        _translator = translator;
        _selectionFilterFactory = selectionFilterFactory;
        _referenceResolver = referenceResolver;
        _viewHandler = viewHandler;
        _analysisRecordsJournal = analysisRecordsJournal;
    }
}
