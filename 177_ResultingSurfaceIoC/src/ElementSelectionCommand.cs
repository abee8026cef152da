/*
 * Runs an interactive element-selection session in the active Revit document and returns a
 * SurfaceSelection built from the highlighted elements and the current settings. GetSession sets
 * up the collaborators, then does all its work inside a transaction group that is rolled back at
 * the end, so model changes made during the session are discarded. The initial selection is
 * filtered first. A loop then asks _resultApplier which LineSource to handle next and dispatches
 * to the workflow, the picking dialog, the external command or reset handling. Each handler sets
 * the next source, and the loop stops when a handler returns true or the window is no longer open.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Сеанс выбора элементов для построения поверхности
/// </summary>
internal sealed class ElementSelectionCommand : ISessionProvider
{
    private readonly IResultApplier _resultApplier;
    private readonly HighlightSettings _highlightSettings;
    private readonly IDocumentHandler _documentHandler;
    private readonly IElementSelectionFilter _selectionFilter;
    private readonly IElementPicker _elementPicker;
    private readonly WorkflowBase _workflow;
    private readonly EditCommandBase _editCommand;
    private readonly IScope _scope;
    private readonly IRevitExternalCommand _externalCommand;
    private readonly IElementDisplay _elementDisplay;
    /// <summary>
    /// These four fields are assigned only in BeginSession, so every private method relies on
    /// GetSession having called it first.
    /// </summary>
    private UIApplication _uiApplication;
    private Document _document;
    private Selection _selection;
    private UIDocument _uiDocument;

    public ElementSelectionCommand(IResultApplier resultApplier, HighlightSettings highlightSettings, IDocumentHandler documentHandler,
        IElementSelectionFilter selectionFilter, IElementPicker elementPicker, WorkflowBase workflow, EditCommandBase editCommand,
        IScope scope, IRevitExternalCommand externalCommand, IElementDisplay elementDisplay)
    {
        _resultApplier = resultApplier;
        _highlightSettings = highlightSettings;
        _documentHandler = documentHandler;
        _selectionFilter = selectionFilter;
        _elementPicker = elementPicker;
        _workflow = workflow;
        _editCommand = editCommand;
        _scope = scope;
        _externalCommand = externalCommand;
        _elementDisplay = elementDisplay;
    }

    /// <summary>
    /// Метод для запуска сеанса выбора элементов
    /// </summary>
    /// <param name="uiApplication"></param>
    /// <returns></returns>
    public SurfaceSelection GetSession(UIApplication uiApplication)
    {
        // BeginSession runs outside the try, so if it throws, EndSession does not run.
        BeginSession(uiApplication);
        try
        {
            return RunInTransactionGroup();
        }
        finally
        {
            // Runs even when the loop throws, undoing the SetActive(true) and _scope.Begin() calls
            // made in BeginSession.
            EndSession();
        }
    }

    /// <summary>
    /// Метод для завершения сеанса
    /// </summary>
    private void EndSession()
    {
        _editCommand.SetActive(false);
        _scope.End();
    }

    /// <summary>
    /// Метод для выполнения сеанса внутри откатываемой группы транзакций
    /// </summary>
    /// <returns></returns>
    private SurfaceSelection RunInTransactionGroup()
    {
        using (TransactionGroup transactionGroup = new TransactionGroup(_document))
        {
            transactionGroup.Start("Selection session");
            FilterInitialSelection();
            // The result is built before the rollback, so it holds the highlighted ids and
            // settings gathered during the session.
            SurfaceSelection result = RunLoop();
            _documentHandler.Handle(_uiDocument);
            // Discards every transaction committed inside the group, including the "Reset display"
            // transaction in HandleReset.
            transactionGroup.RollBack();
            // The handler is called twice: with the UI document before the rollback, and with no
            // argument after it.
            _documentHandler.Handle();
            return result;
        }
    }

    /// <summary>
    /// Метод для отбора подходящих элементов из исходного выделения
    /// </summary>
    private void FilterInitialSelection()
    {
        List<ElementId> initialIds = _selection.GetElementIds().ToList();
        // The Revit selection is emptied, and the allowed ids go to workflow highlighting instead.
        // Example: 5 selected elements of which 2 pass the filter leave the selection empty and
        // set the count to 2.
        _selection.SetElementIds(new List<ElementId>());
        List<ElementId> allowedIds = initialIds.Select(_document.GetElement).Where(IsAllowed).Select(element => element.Id).ToList();
        SetSelectedElements(allowedIds);
    }

    /// <summary>
    /// Метод для установки выбранных элементов
    /// </summary>
    /// <param name="elementIds"></param>
    private void SetSelectedElements(IList<ElementId> elementIds)
    {
        _workflow.HighlightElements(elementIds);
        _highlightSettings.SetElementsCount(elementIds.Count);
    }

    /// <summary>
    /// Метод для выполнения шагов сеанса до его завершения
    /// </summary>
    /// <returns></returns>
    private SurfaceSelection RunLoop()
    {
        // The empty body is intended: ProcessStep does all the work and returns true only when the
        // session should end.
        while (!ProcessStep())
        {
        }
        return CreateResult();
    }

    /// <summary>
    /// Метод для выполнения одного шага сеанса
    /// </summary>
    /// <returns>true, если сеанс завершен</returns>
    private bool ProcessStep()
    {
        // A closed window ends the session before any line source is read.
        if (!IsActive())
        {
            return true;
        }
        switch (_resultApplier.GetLineSource())
        {
            case LineSource.Workflow:
                return RunWorkflow();
            case LineSource.ElementPicking:
                return PickElements();
            case LineSource.ExternalCommand:
                return RunExternalCommand();
            case LineSource.Reset:
                return HandleReset();
            // Any LineSource value not listed here ends the session.
            default:
                return true;
        }
    }

    /// <summary>
    /// Метод для обработки сброса существующего элемента
    /// </summary>
    /// <returns></returns>
    private bool HandleReset()
    {
        // In IgnoreExisting mode, the displayed element is cleared in its own committed
        // transaction, and the next step goes back to the workflow.
        if (_highlightSettings.GetCreationMode().Equals(Model.CreationMode.IgnoreExisting))
        {
            using (Transaction transaction = new Transaction(_document))
            {
                transaction.Start("Reset display");
                _elementDisplay.ClearCurrent();
                _highlightSettings.SetElementToVisible(ElementId.InvalidElementId);
                transaction.Commit();
            }
            _resultApplier.Apply(LineSource.Workflow);
            return false;
        }
        // In the other modes, an element that is still displayed sends control back to the
        // workflow. With none displayed, the external command runs next. Every branch returns
        // false, so the loop continues.
        if (!_elementDisplay.GetCurrentElementId().Equals(ElementId.InvalidElementId))
        {
            _resultApplier.Apply(LineSource.Workflow);
            return false;
        }
        _resultApplier.Apply(LineSource.ExternalCommand);
        return false;
    }

    private bool RunExternalCommand()
    {
        // A true result from the command ends the session.
        return _externalCommand.Execute();
    }

    /// <summary>
    /// Метод для выбора элементов в окне выбора
    /// </summary>
    /// <returns></returns>
    private bool PickElements()
    {
        IList<ElementId> elementIds = _workflow.RegisterHighlightedIdList();
        System.Drawing.Point position = _highlightSettings.GetWindowCorner();
        // The Y coordinate is passed first and X is shifted by 10. For example, a corner of (100,
        // 40) gives SetLocation(40, 110).
        _elementPicker.SetLocation(position.Y, position.X + 10);
        bool accepted = _elementPicker.Show(_uiApplication, elementIds);
        // The next source is reset to Workflow whether or not the dialog was accepted.
        _resultApplier.Apply(LineSource.Workflow);
        if (!accepted)
        {
            // On cancel, the highlighted set and count stay unchanged.
            return false;
        }
        IList<ElementId> pickedIds = _elementPicker.GetSelectedIds(_document, elementIds);
        SetSelectedElements(pickedIds);
        return false;
    }

    private bool IsActive()
    {
        return _highlightSettings.IsWindowOpen();
    }

    private bool RunWorkflow()
    {
        return _workflow.GetElements();
    }

    /// <summary>
    /// Метод для формирования результата сеанса
    /// </summary>
    /// <returns></returns>
    private SurfaceSelection CreateResult()
    {
        SlopeConnectionSettings settings = _highlightSettings.GetSettings();
        if (settings == null)
        {
            // Null settings give an empty selection instead of a result.
            return SurfaceSelection.CreateEmpty();
        }
        // The final true argument and the workflow's element id are passed to SurfaceSelection as
        // they are.
        return new SurfaceSelection(_uiApplication, settings, _workflow.RegisterHighlightedIdList(), _workflow.GetElementId(), true);
    }

    /// <summary>
    /// Метод для подготовки сеанса
    /// </summary>
    /// <param name="uiApplication"></param>
    private void BeginSession(UIApplication uiApplication)
    {
        _uiApplication = uiApplication;
        _document = uiApplication.ActiveUIDocument.Document;
        _uiDocument = uiApplication.ActiveUIDocument;
        _selection = uiApplication.ActiveUIDocument.Selection;
        _resultApplier.Apply(LineSource.Workflow);
        _workflow.Initialize(uiApplication);
        // Passes the zero value of LineSource after the workflow has been initialized with
        // Workflow as the source.
        _resultApplier.Apply(0);
        _editCommand.Initialize(uiApplication);
        _editCommand.SetActive(true);
        _scope.Begin();
        // The command's return value is ignored here, unlike in RunExternalCommand.
        _externalCommand.Execute(uiApplication);
    }

    private bool IsAllowed(Element element)
    {
        // Used as the Where predicate in FilterInitialSelection.
        return _selectionFilter.AllowsElement(element);
    }
}
