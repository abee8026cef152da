/*
 * Runs the contour command for the active Revit document. Run first initializes the localizer, the
 * version settings and the shared curve, document and registry services. It then loads saved
 * extraction options, records the matching pick step in SelectionResultHolder, shows the contour
 * window and starts the workflow. This order matters because later steps read state set during
 * initialization. Any exception from these steps is shown in a dialog with its message and stack
 * trace. The license use is then cancelled and the shared services are reset, so a following run
 * starts from a clean state.
 */
using System;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Converters;
using EnvExtractSurfaceContours.Common;
using EnvExtractSurfaceContours.Entities.MultilangManagerNS;
using LicenseManager;

class RevitCommandRunner : CommandBase
{
    private readonly CommandBase2 _workflow;
    private readonly IContourCommand _contourCommand;
    private readonly IContourWriter _selectionStorage;
    private readonly CurveResolver _curveResolver;
    private readonly IDocumentSetup _documentSetup;
    private readonly IContourRegistry _contourRegistry;
    private readonly ILocalizer _localizer;
    private readonly ToposolidSettings _versionSettings;
    /// <summary>
    /// These two fields are set only in InitializeCommon and stay null until Run is called.
    /// </summary>
    private UIApplication _uiApplication;
    private Document _document;

    public RevitCommandRunner(CommandBase2 workflow, IContourCommand contourCommand, IContourWriter selectionStorage, CurveResolver curveResolver, IDocumentSetup documentSetup, IContourRegistry contourRegistry, ILocalizer localizer, ToposolidSettings versionSettings)
    {
        _workflow = workflow;
        _contourCommand = contourCommand;
        _selectionStorage = selectionStorage;
        _curveResolver = curveResolver;
        _documentSetup = documentSetup;
        _contourRegistry = contourRegistry;
        _localizer = localizer;
        _versionSettings = versionSettings;
    }

    public void Run(UIApplication uiApplication)
    {
        try
        {
            InitializeCommon(uiApplication);
            BuildAndShowResult();
        }
        catch (Exception exception)
        {
            TaskDialog error = new TaskDialog(_localizer.Translate2(MultiLangKey.Error));
            error.MainInstruction = exception.Message;
            error.MainContent = exception.StackTrace;
            error.Show();
            // The license is cancelled for this assembly's file location.
            EnvLicenseManagerProvider.GetInstance().Cancel(uiApplication, Assembly.GetExecutingAssembly().Location);
            ReleaseReference();
        }
        
    }

    /// <summary>
    /// Used from the failure path to clear the curve index, the reference setup and the contour
    /// registry.
    /// </summary>
    private void ReleaseReference()
    {
        _curveResolver.Reset();
        _documentSetup.Release();
        _contourRegistry.Reset();
    }

    private void InitializeCommon(UIApplication uiApplication)
    {
        _localizer.Initialize();
        // Version flags are resolved before any other service is initialized against the document.
        _versionSettings.Resolve(uiApplication);
        PressKey.Init(uiApplication);
        _uiApplication = uiApplication;
        // This requires an open document, because a missing ActiveUIDocument throws and lands in
        // Run's catch block.
        _document = uiApplication.ActiveUIDocument.Document;
        _curveResolver.Initialize(_uiApplication.ActiveUIDocument);
        _documentSetup.Initialize(_document);
        _contourRegistry.Initialize(_document);
    }

    private void BuildAndShowResult()
    {
        var results = BuildResults();
        // The pick step goes into a static holder before the window opens, so code running later
        // can read it without a reference to this runner.
        SelectionResultHolder.SetCurrentResult(ToPickStep(results));
        _contourCommand.ShowContourWindow(_uiApplication, results);
        _workflow.Execute(_uiApplication);
    }

    /// <summary>
    /// Element selection maps to the Solid step and Contour selection maps to the Mesh step, while
    /// any other mode throws and is reported by Run.
    /// </summary>
    private PickStep ToPickStep(ExtractionOptions x)
    {
        switch (x.SelectionType)
        {
            case ContourSelectionMode.Element:
                return PickStep.Solid;
            case ContourSelectionMode.Contour:
                return PickStep.Mesh;
            default: throw new ArgumentOutOfRangeException();
        }
    }

    private ExtractionOptions BuildResults()
    {
        // Default options come back when nothing valid is stored in the document.
        var selectionType = _selectionStorage.LoadSelection(_document);
        return selectionType;
    }
}
