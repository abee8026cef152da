/*
 * Runs an interactive selection loop over the active Revit document. Initialize captures the
 * active UI document and resets shared tool state. It then dispatches on the tool context's
 * current command until a handler returns true. Most handlers do one user action (single or
 * rectangle pick, edit, remove, CAD pick or isolation, view change, completion) inside their own
 * transaction, then put the command back to Idle so the next pass picks again. The selection
 * handler's edit commands are the shared work list: counters follow them after every pass, and
 * completion updates their points and hands them to the profile editor, optionally with boundary
 * segments. After the loop, pending edits are completed and executed unless the host is shutting
 * down, and cleanup always runs in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using Line = Autodesk.Revit.DB.Line;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <inheritdoc />
internal sealed partial class SelectionWorkflowCommand : IInitializer
{
    private readonly IToolOptionsHandler _optionsHandler;
    private readonly IToolContext _toolContext;
    private readonly IStatusBar _statusBar;
    private readonly IDocumentHandler2 _documentHandler;
    private readonly ISelectionFilterFactory _filterFactory;
    private readonly IElementSelector _elementSelector;
    private readonly ISelectionHandler2 _selectionHandler;
    private readonly IReferenceGrouper3 _referenceGrouper;
    private readonly ISettingsStore _settingsStore;
    private readonly IProfileEditor _profileEditor;
    private readonly IViewController _viewController;
    private readonly IEditFilter _editFilter;
    private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS.IViewChangeManager _viewChangeManager;
    private readonly IToolViewController _toolViewController;
    private readonly INameHolder _log;
    private readonly ICurveIndex _curveIndex;
    private readonly ISelectionFilter2 _selectionFilter;
    private readonly IReferenceSource _referenceSource;
    private readonly IReferenceManager _referenceManager;
    private readonly IAppHost _appHost;
    private readonly IOptionsHolder _optionsHolder;
    private readonly ISettingsProvider _settingsProvider;
    /// <summary>
    /// Revit handles filled by InitByUIApplication before the loop starts; every handler below
    /// relies on them being set.
    /// </summary>
    private Autodesk.Revit.UI.Selection.Selection _selection;
    private Document _document;
    private UIDocument _uiDocument;
    private UIApplication _uiApplication;
    /// <summary>
    /// Last reference returned by PickObject in PickSingleElement. When the command has switched to
    /// Edit or RemoveElement during that pick, a later pass acts on this stored reference.
    /// </summary>
    private Reference _revitReference;
    /// <summary>
    /// Set only by a successful pick in HandleCadSelection and null until then; read by
    /// HandleSelectionInsideCad, HighlightCadReference and GetCadTypeName.
    /// </summary>
    private Reference _cadReference;

    /// <summary>
    /// Only stores the injected services; no Revit state is captured until Initialize.
    /// </summary>
    public SelectionWorkflowCommand(IToolOptionsHandler optionsHandler, IToolContext toolContext,
        IStatusBar statusBar, IDocumentHandler2 documentHandler, ISelectionFilterFactory filterFactory,
        IElementSelector elementSelector, ISelectionHandler2 selectionHandler, IReferenceGrouper3 referenceGrouper,
        ISettingsStore settingsStore, IProfileEditor profileEditor, IViewController viewController, IEditFilter editFilter,
        UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS.IViewChangeManager viewChangeManager,
        IToolViewController toolViewController, INameHolder log, ICurveIndex curveIndex,
        ISelectionFilter2 selectionFilter, IReferenceSource referenceSource, IReferenceManager referenceManager,
        IAppHost appHost, IOptionsHolder optionsHolder, ISettingsProvider settingsProvider)
    {
        _optionsHandler = optionsHandler;
        _toolContext = toolContext;
        _statusBar = statusBar;
        _documentHandler = documentHandler;
        _filterFactory = filterFactory;
        _elementSelector = elementSelector;
        _selectionHandler = selectionHandler;
        _referenceGrouper = referenceGrouper;
        _settingsStore = settingsStore;
        _profileEditor = profileEditor;
        _viewController = viewController;
        _editFilter = editFilter;
        _viewChangeManager = viewChangeManager;
        _toolViewController = toolViewController;
        _log = log;
        _curveIndex = curveIndex;
        _selectionFilter = selectionFilter;
        _referenceSource = referenceSource;
        _referenceManager = referenceManager;
        _appHost = appHost;
        _optionsHolder = optionsHolder;
        _settingsProvider = settingsProvider;
    }

    /// <inheritdoc />
    public void Initialize(UIApplication app)
    {
        // Инициализация AppValues
        InitAppValues(app);

        // An exception from the loop is shown in a task dialog with its message and stack trace
        // instead of propagating to Revit.
        try
        {
            // Выполнение команды
            HandleEntrance();
        }
        catch (Exception ex)
        {
            TaskDialog taskDialog = new TaskDialog(StringResolver.Lookup2(-1193621214))
            {
                MainInstruction = ex.Message,
                MainContent = ex.StackTrace,
                Id = StringResolver.Lookup2(-1193621194)
            };

            taskDialog.Show();
        }
        finally
        {
            // Runs after both normal and failed loops: options enabled in UseUI are released, the
            // status is shown again and the document handler is refreshed.
            UnSubscribeFromEvents();

            _statusBar.ShowStatus();
            _documentHandler.Refresh();
        }
    }

    /// <summary>
    /// Revit handles must be captured before the resets, because later steps and handlers read
    /// them.
    /// </summary>
    private void InitAppValues(UIApplication app)
    {
        // Получение данных из UIApplication
        InitByUIApplication(app);

        UseUI();

        // Сброс данных
        _toolContext.ApplyState(CommandId.Idle);
        _toolContext.ApplyState(PickState.None);
        _statusBar.ClearStatus();
        _toolContext.ApplyState(ToolStatus.Ready);
        _referenceGrouper.Reset();
        // Both counters start at zero; UpdateCounters keeps them in step with the edit commands
        // after each pass.
        _settingsStore.SetInt(0);
        _settingsStore.SetIntValue(0);
        _selectionHandler.Reset();
        _selectionHandler.ClearSelection();
        // The selection source starts at Ini, so the first picks use the filter for that mode.
        _settingsStore.SetMode(UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode.Ini);
    }

    private void InitByUIApplication(UIApplication app)
    {
        // Заполняем данные
        _selection = app.ActiveUIDocument.Selection;
        _document = app.ActiveUIDocument.Document;
        _uiDocument = app.ActiveUIDocument;
        _uiApplication = app;
    }

    private void UseUI()
    {
        _optionsHandler.SetOption(true);
    }

    private void UnSubscribeFromEvents()
    {
        _optionsHandler.ReleaseOptions();
    }

    /// <summary>
    /// The loop ends only when a handler returns true: Cancel, Close and Exit, or a CAD pick with
    /// no result while the command is Cancel or Close. Counters are refreshed after every pass, the
    /// last one included.
    /// </summary>
    private void HandleEntrance()
    {
        bool isFinished;

        do
        {
            isFinished = HandleSelectMode();
            UpdateCounters();
        } while (!isFinished);

        // While the host shuts down, pending edit commands are neither completed nor executed.
        if (IsHostClosing())
            return;

        CompleteIfPending();
        ExecuteEditCommands();
        ResetSelectionSource();
    }

    private bool IsHostClosing()
    {
        return _appHost.IsShuttingDown();
    }

    private void ResetSelectionSource()
    {
        _settingsStore.SetMode(UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode.Ini);
    }

    /// <summary>
    /// Completes only when the active document's command is not Cancel, at least one edit command
    /// exists and point editing is enabled. The command is saved and restored because
    /// HandleComplete sets it to Idle. For example, after Exit ends the loop, the command is still
    /// Exit afterwards.
    /// </summary>
    private void CompleteIfPending()
    {
        if (ServiceContainer.GetActiveUIDocument().GetCommand().Equals(CommandId.Cancel))
            return;

        if (!_selectionHandler.GetEditCommands().Any())
            return;

        if (!_editFilter.IsEnabled(global::Controls.SelectedElementKind.Point))
            return;

        CommandId command = _toolContext.GetCommand();
        HandleComplete();
        _toolContext.ApplyState(command);
    }

    /// <summary>
    /// All edit commands run in one transaction. If one throws, the transaction is disposed without
    /// Commit, which rolls back in Revit. With no commands an empty transaction is committed. The
    /// selection is cleared only after a successful run.
    /// </summary>
    private void ExecuteEditCommands()
    {
        using (Transaction transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193621013));

            foreach (IEditCommand command in _selectionHandler.GetEditCommands())
                command.Execute();

            transaction.Commit();
            _optionsHolder.ResetOptions();
        }

        _selectionHandler.ClearSelection();
    }

    /// <summary>
    /// Stores the number of edit commands and the total number of their points. For example, two
    /// commands with 3 and 4 points store 2 and 7.
    /// </summary>
    private void UpdateCounters()
    {
        _settingsStore.SetInt(_selectionHandler.GetEditCommands().Count);
        _settingsStore.SetIntValue(GetPoints().Count);
    }

    /// <summary>
    /// Returns true for Cancel, Close and Exit, or when a handler itself reports true. Every other
    /// branch returns false so the loop continues. Reset just goes back to Idle. An unlisted
    /// command throws, which Initialize reports in a dialog.
    /// </summary>
    private bool HandleSelectMode()
    {
        switch (_toolContext.GetCommand())
        {
            case CommandId.RectangleSelection:
                return HandleRectangleSelection();
            case CommandId.Idle:
                return HandleIdle();
            case CommandId.Cancel:
                return true;
            case CommandId.Close:
                return true;
            case CommandId.Edit:
                return HandleEdit();
            case CommandId.RemoveElement:
                return HandleRemoveElement();
            case CommandId.Refresh:
                return HandleRefresh();
            case CommandId.Exit:
                return true;
            case CommandId.CommitEdits:
                return HandleCommitEdits();
            case CommandId.Complete:
                return HandleComplete();
            case CommandId.PreviousView:
                return HandlePreviousView();
            case CommandId.NextView:
                return HandleNextView();
            case CommandId.SelectCad:
                return HandleCadSelection();
            case CommandId.SelectInsideCad:
                return HandleSelectionInsideCad();
            case CommandId.ExitCad:
                return HandleExitCad();
            case CommandId.Reset:
                _toolContext.ApplyState(CommandId.Idle);
                return false;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Leaves CAD mode by flushing pending edits, highlighting the stored CAD reference, then
    /// resetting the source to Ini and the command to Idle.
    /// </summary>
    private bool HandleExitCad()
    {
        CompleteIfPending();
        ExecuteEditCommands();
        HighlightCadReference();
        _settingsStore.SetMode(UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode.Ini);
        _toolContext.ApplyState(CommandId.Idle);
        return false;
    }

    private void HighlightCadReference()
    {
        using (Transaction transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193620997));
            _referenceManager.Highlight(_cadReference);
            transaction.Commit();
            _optionsHolder.ResetOptions();
        }
    }

    /// <summary>
    /// Pending edits are flushed before the source changes, so they are applied under the previous
    /// mode.
    /// </summary>
    private bool HandleSelectionInsideCad()
    {
        CompleteIfPending();
        ExecuteEditCommands();

        // The stored CAD reference is checked with the selection filter. A rejected reference
        // falls back to Ini. An allowed one switches the source to SelectionInsideCad, stores its
        // type name and is isolated in its own transaction. The command is Idle in both cases, so
        // the next pass picks within the chosen source.
        bool isAllowed = _selectionFilter.AllowReference(_uiApplication, _cadReference);
        _toolContext.ApplyState(CommandId.Idle);

        if (!isAllowed)
        {
            _settingsStore.SetMode(UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode.Ini);
        }
        else
        {
            _settingsStore.SetMode(UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode.SelectionInsideCad);
            StoreCadName();

            using (Transaction transaction = new Transaction(_document))
            {
                transaction.Start(StringResolver.Lookup2(-1193621050));
                _referenceManager.Isolate(_cadReference);
                transaction.Commit();
                _optionsHolder.ResetOptions();
            }
        }

        return false;
    }

    private void StoreCadName()
    {
        string fileName = GetCadTypeName();
        // Caps the stored name at 15 characters. For example, a 20-character type name is cut to
        // its first 15, and a 10-character name is kept whole.
        int fileLength = Math.Min(15, fileName.Length);
        string word = fileName.Substring(0, fileLength);
        _settingsStore.SetStringValue(word);
    }

    /// <summary>
    /// For a RevitLinkInstance, the name is that of the type of the element inside the linked
    /// document, reached through CreateReferenceInLink. Otherwise it is the name of the element's
    /// own type in the host document.
    /// </summary>
    private string GetCadTypeName()
    {
        Element element = _document.GetElement(_cadReference);
        RevitLinkInstance linkInstance = element as RevitLinkInstance;

        if (linkInstance == null)
            return _document.GetElement(element.GetTypeId()).Name;

        Document linkDocument = linkInstance.GetLinkDocument();
        Element linkedElement = linkDocument.GetElement(_cadReference.CreateReferenceInLink());
        return linkDocument.GetElement(linkedElement.GetTypeId()).Name;
    }

    /// <summary>
    /// The source is set to CadSelection before picking so that the reference source can follow the
    /// mode.
    /// </summary>
    private bool HandleCadSelection()
    {
        _settingsStore.SetMode(UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode.CadSelection);

        Reference lineReference = _referenceSource.PickReference();

        // A null pick ends the loop if the command became Cancel or Close meanwhile. Otherwise it
        // returns to Idle with the source back at Ini.
        if (lineReference == null)
        {
            if (_toolContext.GetCommand().Equals(CommandId.Cancel) || _toolContext.GetCommand().Equals(CommandId.Close))
                return true;

            _toolContext.ApplyState(CommandId.Idle);
            _settingsStore.SetMode(UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode.Ini);
            return false;
        }

        // Сохранение выбора
        _cadReference = lineReference;
        // A valid pick moves straight to SelectInsideCad, so the next pass checks and isolates the
        // reference.
        _toolContext.ApplyState(CommandId.SelectInsideCad);
        return false;
    }

    private bool HandleNextView()
    {
        _toolContext.ApplyState(CommandId.Idle);
        _viewController.ShowNextView();
        return false;
    }

    private bool HandlePreviousView()
    {
        _toolContext.ApplyState(CommandId.Idle);

        // Inside a CAD, edits are executed and the CAD reference is highlighted again, and the
        // source returns to Ini before the previous view is shown.
        if (_settingsStore.GetSelectionSource().Equals(UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode.SelectionInsideCad))
        {
            ExecuteEditCommands();
            HighlightCadReference();
            _settingsStore.SetMode(UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode.Ini);
        }

        _viewController.ShowPreviousView();
        return false;
    }

    /// <summary>
    /// Point updates are applied, with boundary curves when curve mode is on. The edit commands are
    /// then executed and cleared, the curve index is rebuilt and the view is shown. The method
    /// always returns false and leaves the command at Idle.
    /// </summary>
    private bool HandleComplete()
    {
        if (_settingsStore.IsCurveModeEnabled())
            ApplyPointsWithCurves();
        else
            ApplyPoints();

        ExecuteEditCommands();
        _selectionHandler.ClearSelection();
        _toolContext.ApplyState(CommandId.Idle);
        RebuildCurveIndex();
        _viewController.ShowView();
        return false;
    }

    private void ApplyPointsWithCurves()
    {
        // Points stay grouped per edit command, so segments join only consecutive points of one
        // command and never span two commands.
        List<IList<IProfilePoint>> pointGroups = _selectionHandler.GetEditCommands()
            .Select(GetCommandPoints)
            .ToList();

        List<Curve> curves = pointGroups
            .SelectMany(KeepOnlyValidSegments)
            .ToList();

        List<IProfilePoint> points = pointGroups
            .SelectMany(FlattenPoints)
            .ToList();

        // The flattened points are updated like in ApplyPoints before the profile editor removes
        // points and sets the boundary from the collected segments.
        IList<IProfilePoint> updatedPoints = UpdatePoints(points);
        _profileEditor.HandlePointRemoval(updatedPoints);
        _profileEditor.TrySetBoundary(curves, false);
    }

    /// <summary>
    /// Builds one line for each consecutive pair of points and skips pairs closer than the
    /// application's ShortCurveTolerance, since Line.CreateBound rejects curves that short. For
    /// example, points A, B, C with A–B under tolerance give only B–C. Fewer than two points give
    /// an empty list.
    /// </summary>
    private IList<Curve> KeepOnlyValidSegments(IList<IProfilePoint> source)
    {
        List<Curve> result = new List<Curve>();
        var precision = _document.Application.ShortCurveTolerance;

        for (int i = 0; i < source.Count - 1; i++)
        {
            IProfilePoint curPoint = source[i];
            IProfilePoint nextPoint = source[i + 1];

            if (curPoint.GetPosition().DistanceTo(nextPoint.GetPosition()) < precision)
                continue;

            result.Add(Line.CreateBound(curPoint.GetPosition(), nextPoint.GetPosition()));
        }

        return result;
    }

    private void ApplyPoints()
    {
        IList<IProfilePoint> points = GetPoints();
        IList<IProfilePoint> updatedPoints = UpdatePoints(points);
        _profileEditor.HandlePointRemoval(updatedPoints);
    }

    /// <summary>
    /// Rebuilds the curve index in its own transaction after completion.
    /// </summary>
    private void RebuildCurveIndex()
    {
        using (Transaction transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193621079));
            _curveIndex.Rebuild();
            transaction.Commit();
            _optionsHolder.ResetOptions();
        }
    }

    /// <summary>
    /// ToList runs UpdatePoint on every point before Commit. Deferred LINQ would otherwise run the
    /// updates after the transaction had closed.
    /// </summary>
    private IList<IProfilePoint> UpdatePoints(IList<IProfilePoint> points)
    {
        using (Transaction transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193621070));
            List<IProfilePoint> result = points.Select(UpdatePoint).ToList();
            transaction.Commit();
            _optionsHolder.ResetOptions();
            return result;
        }
    }

    /// <summary>
    /// Flattens the points of all edit commands in command order. UpdateCounters and ApplyPoints
    /// both use it.
    /// </summary>
    private IList<IProfilePoint> GetPoints()
    {
        return _selectionHandler.GetEditCommands().SelectMany(EnumerateCommandPoints).ToList();
    }

    /// <summary>
    /// Commits every edit command inside one transaction. The command returns to Idle inside
    /// CommitEditCommands.
    /// </summary>
    private bool HandleCommitEdits()
    {
        using (Transaction transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193621013));
            CommitEditCommands();
            transaction.Commit();
        }

        _optionsHolder.ResetOptions();
        return false;
    }

    private void CommitEditCommands()
    {
        foreach (IEditCommand command in _selectionHandler.GetEditCommands())
            command.Commit();

        _toolContext.ApplyState(CommandId.Idle);
    }

    /// <summary>
    /// Refreshes the document handler and the selection highlight in a transaction, then returns to
    /// Idle.
    /// </summary>
    private bool HandleRefresh()
    {
        using (Transaction transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193621013));
            RefreshSelection();
            transaction.Commit();
        }

        _optionsHolder.ResetOptions();
        return false;
    }

    /// <summary>
    /// Removes the element behind the stored single-pick reference in a transaction; the loop
    /// continues.
    /// </summary>
    private bool HandleRemoveElement()
    {
        using (Transaction transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193621013));
            RemovePickedElement();
            transaction.Commit();
        }

        _optionsHolder.ResetOptions();
        return false;
    }

    /// <summary>
    /// Edits with the stored single-pick reference in a transaction; the loop continues.
    /// </summary>
    private bool HandleEdit()
    {
        using (Transaction transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193621013));
            EditPickedElement();
            transaction.Commit();
        }

        _optionsHolder.ResetOptions();
        return false;
    }

    /// <summary>
    /// Idle means waiting for a single pick, done inside a transaction.
    /// </summary>
    private bool HandleIdle()
    {
        using (Transaction transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193621013));
            PickSingleElement();
            transaction.Commit();
        }

        _optionsHolder.ResetOptions();
        return false;
    }

    private bool HandleRectangleSelection()
    {
        using (Transaction transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193621013));
            PickElementsByRectangle();
            transaction.Commit();
            _optionsHolder.ResetOptions();
        }

        return false;
    }

    /// <summary>
    /// Pick state Rectangle is set only while Revit's rectangle pick runs. Any exception, a
    /// cancelled pick included, is logged, and pick state and command are reset to None and Idle.
    /// </summary>
    private void PickElementsByRectangle()
    {
        try
        {
            _toolContext.ApplyState(PickState.Rectangle);
            _log.WriteLine(string.Format(StringResolver.Lookup2(-1193621096), _toolContext.GetCounter()));

            IList<Element> elements = _selection.PickElementsByRectangle(
                _filterFactory.CreateFilter(_uiDocument, _settingsStore.GetSelectionSource()));

            _log.WriteLine(string.Format(StringResolver.Lookup2(-1193621386), _toolContext.GetCounter()));
            _toolContext.ApplyState(PickState.None);

            // In Unhighlight mode the picked list is replaced by the elements of the active view
            // lying inside the rectangle recorded by the options handler.
            if (_toolContext.GetHighlightMode().Equals(HighlightMode.Unhighlight))
            {
                (System.Drawing.Point, System.Drawing.Point) rectangle = _optionsHandler.GetPickRectangle();
                elements = _elementSelector.SelectElementsInRectangle(_uiDocument.ActiveGraphicalView, rectangle);
            }

            // With no element filter active, the highlight mode is always Invert, so picking an
            // element toggles it.
            _selectionHandler.HandleSelection(
                elements.Select(ToReference).ToList(),
                _toolContext.GetElementFilter().Equals(ElementFilter2.None) ? HighlightMode.Invert : _toolContext.GetHighlightMode());

            _toolContext.ApplyState(CommandId.Idle);
        }
        catch (Exception)
        {
            _log.WriteLine(string.Format(StringResolver.Lookup2(-1193621465), _toolContext.GetCounter()));
            _toolContext.ApplyState(PickState.None);
            _toolContext.ApplyState(CommandId.Idle);
        }
    }

    /// <summary>
    /// Picks a point on an element, using the filter for the current selection source. The counter
    /// goes up twice after a pick and once on failure.
    /// </summary>
    private void PickSingleElement()
    {
        try
        {
            _toolContext.ApplyState(PickState.Single);
            _log.WriteLine(string.Format(StringResolver.Lookup2(-1193621478), _toolContext.GetCounter()));

            _revitReference = _selection.PickObject(
                Autodesk.Revit.UI.Selection.ObjectType.PointOnElement,
                _filterFactory.CreateFilter(_uiDocument, _settingsStore.GetSelectionSource()));

            _toolContext.ApplyState(_toolContext.GetCounter() + 1);
            _log.WriteLine(string.Format(StringResolver.Lookup2(-1193621259), _toolContext.GetCounter()));
            _toolContext.ApplyState(_toolContext.GetCounter() + 1);
            _toolContext.ApplyState(PickState.None);

            // If the command changed to Edit, RemoveElement or Refresh during the pick, the
            // reference is only stored and the matching handler uses it on the next pass.
            if (_toolContext.GetCommand().Equals(CommandId.Edit)
                || _toolContext.GetCommand().Equals(CommandId.RemoveElement)
                || _toolContext.GetCommand().Equals(CommandId.Refresh))
                return;

            HighlightMode highlightMode = _settingsProvider.GetSettings();

            _selectionHandler.HandleSelection(
                new List<Reference> { _revitReference },
                _toolContext.GetElementFilter().Equals(ElementFilter2.None) ? HighlightMode.Invert : highlightMode);

            _toolContext.ApplyState(CommandId.Idle);
        }
        catch (InvalidOperationException)
        {
            _log.WriteLine(string.Format(StringResolver.Lookup2(-1193621329), _toolContext.GetCounter()));
            _toolContext.ApplyState(_toolContext.GetCounter() + 1);

            if (!_viewChangeManager.SetPreviousView())
                _toolViewController.ShowDefaultView();
        }
        catch (Exception)
        {
            _log.WriteLine(string.Format(StringResolver.Lookup2(-1193621375), _toolContext.GetCounter()));
            _toolContext.ApplyState(_toolContext.GetCounter() + 1);
            _toolContext.ApplyState(PickState.None);

            if (ServiceContainer.GetActiveUIDocument().GetCommand().Equals(CommandId.Idle))
            {
                ServiceContainer.GetActiveUIDocument().ApplyState(CommandId.Exit);
                ServiceContainer.GetActiveUIDocument().MainMode = MainMode.Start;
            }
        }
    }

    /// <summary>
    /// Passes the stored reference to the selection handler and notifies the document handler
    /// before returning to Idle.
    /// </summary>
    private void EditPickedElement()
    {
        _selectionHandler.HandlePick(_uiDocument, _revitReference);
        _toolContext.ApplyState(true);
        _documentHandler.OnSelectionChanged();
        _toolContext.ApplyState(CommandId.Idle);
    }

    /// <summary>
    /// The command goes to Idle first. The tool context then receives the result of resolving the
    /// stored reference.
    /// </summary>
    private void RemovePickedElement()
    {
        _toolContext.ApplyState(CommandId.Idle);
        _toolContext.ApplyState(_selectionHandler.ResolveReference(_revitReference));
    }

    private void RefreshSelection()
    {
        _documentHandler.Refresh();
        _selectionHandler.RefreshHighlight();
        _toolContext.ApplyState(CommandId.Idle);
    }
}
