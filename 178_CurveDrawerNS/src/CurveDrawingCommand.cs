/*
 * Turns a set of picked references into curve elements inside one Revit transaction. Consume is
 * the entry point: when references are passed in, their elements are converted at once; when the
 * list is empty, an interactive pick runs first and its result is converted. The pick is framed by
 * an input session and by a Reset/Clear pair on a shared service. Conversion wraps each element in
 * a new Reference and asks the direct-shape manager for the matching curve element. It then raises
 * the change notification with those results, updates the shapes by element id, commits, and
 * finally tells the tool configurator it is complete.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.CurveElementManagerNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed partial class CurveDrawingCommand : IReferenceConsumer
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public CurveDrawingCommand(UIApplication uiApplication)
    {
        // Every service comes from ServiceLocator, so each must be registered before the command
        // is built.
        this._curveTypeSelector = ServiceLocator.Get<ICurveTypeSelector>();
        this._referenceObjectSelector = ServiceLocator.Get<IElementReferenceManager>();
        // The document is read once here, and every later lookup and transaction uses it even if
        // another document becomes active.
        this._document = uiApplication.ActiveUIDocument.Document;
        this._uiApplication = uiApplication;
        this._windowVisibilityAssistant = ServiceLocator.Get<IPluginHost>();
        this._toolConfigurator = ServiceLocator.Get<IToolConfigurator>();
        this._directShapeManager = ServiceLocator.Get<IDirectShapeManager>();
        this._focusedElementManager = ServiceLocator.Get<ILocalizedStrings>();
        this._curveElementsManager = ServiceLocator.Get<ChangeNotifier>();
    }

    private readonly ICurveTypeSelector _curveTypeSelector;
    private readonly IElementReferenceManager _referenceObjectSelector;
    private Document _document;
    private UIApplication _uiApplication;
    private readonly IPluginHost _windowVisibilityAssistant;
    private readonly IToolConfigurator _toolConfigurator;
    private readonly IDirectShapeManager _directShapeManager;
    private readonly ILocalizedStrings _focusedElementManager;
    private readonly ChangeNotifier _curveElementsManager;
    
    public void Consume(IList<Reference> selectedReferences)
    {
        var createdElements = selectedReferences.Select(_document.GetElement).ToList();
        // An empty list is the signal to start an interactive pick instead of converting directly.
        var selectedAnyElement = selectedReferences.Any();
        if (selectedAnyElement)
        {
            ConvertElementsViaContextMenu(createdElements);
        }
        else
        {
            ConvertDocumentViaContextMenu();
        }
    }

    private void ConvertDocumentViaContextMenu()
    {
        _windowVisibilityAssistant.GetRadiusValue();
        // The session is begun before the pick and ended in the finally block, so it is closed
        // even when picking or conversion throws.
        InputSession disableRevitUiBlockingOption = new InputSession(new List<ArrowKey>() { ArrowKey.SelectionAllowed }, _uiApplication.MainWindowHandle.ToInt64());
        disableRevitUiBlockingOption.Attach(AllowBlockSelectionInRevit);
        disableRevitUiBlockingOption.Begin();
        disableRevitUiBlockingOption.Attach();
        // Reset here is paired with Clear in the finally block, so the cleanup runs on every exit
        // path.
        _focusedElementManager.Reset();
        try
        {
            // The status is set to None before the pick, and
            // GetConvertedElementsFromSelectedObjects discards the picked elements if it is still
            // None afterwards. An unchanged status therefore leads to no conversion.
            _curveTypeSelector.Apply(PickStatus.None);
            IList<Element> convertedElements = GetConvertedElementsFromSelectedObjects();
            ConvertElementsViaContextMenu(convertedElements);
        }
        finally
        {
            _focusedElementManager.Clear();
            disableRevitUiBlockingOption.End();
        }
    }

    /// <summary>
    /// The key lets the pick take elements by a rectangle (block selection).
    /// </summary>
    private void AllowBlockSelectionInRevit()
    {
        _referenceObjectSelector.Configure(true);
    }

    private IList<Element> GetConvertedElementsFromSelectedObjects()
    {
        List<Element> convertedElements = _referenceObjectSelector
            .Configure(new List<Reference>(), false)
            .Select(_document.GetElement)
            .ToList();
        PickStatus pickStatus = _curveTypeSelector.GetPickStatus();
        IList<Element> createdElements = pickStatus.Equals(PickStatus.None) ? new List<Element>() : convertedElements;
        return createdElements;
    }

    private void ConvertElementsViaContextMenu(IList<Element> convertedElements)
    {
        // Empty input returns before a transaction is opened, and Complete below is then not
        // called.
        if (!convertedElements.Any()) return;
        Transaction transaction = new Transaction(_document);
        try
        {
            transaction.Start("CreateCurvesViaContextMenu");
            List<EnvCurveElement> createdElements = convertedElements.Select(x => new Reference(x)).Select(CreateCurvesForReference).ToList();
            _curveElementsManager.RaiseCurvesChanged(createdElements);
            _directShapeManager.UpdateShape(convertedElements.Select(x => x.Id).ToList());
            transaction.Commit();
        }
        finally
        {
            // Disposing a transaction that was started but not committed rolls it back, so an
            // exception during creation leaves the document unchanged and also skips Complete.
            transaction.Dispose();
        }

        _toolConfigurator.Complete();
    }

    private EnvCurveElement CreateCurvesForReference(Reference reference)
    {
        var createdElement = _directShapeManager.FindElement(reference);
        return createdElement;
    }
}
