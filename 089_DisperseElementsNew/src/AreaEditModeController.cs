/*
 * Runs the edit mode for an existing scatter group inside one Revit transaction group. Execute
 * reads the saved DisperseSettings from the picked group element, checks its member count and host
 * references, and loads them into the ScatterViewModel preview. It then invokes RefreshAction over
 * and over until other code sets ScatterEventHandler.IsBusy or IsDirty. RefreshAction points at
 * PickAndDeleteElements, which runs a multi-pick session and deletes any link instances added
 * meanwhile, found through a DocumentChanged handler attached only for that session. IsPending
 * then decides whether the group's transactions are assimilated or rolled back.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DisperseElementsNew.Common;
using DisperseElementsNew.MVVM.UserControls.Panels.EditAreaMode;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using WizardPickObjects.MultiPickObject;
using Element = Autodesk.Revit.DB.Element;

/// <summary>
/// Команда корректировки группы растений
/// </summary>
internal sealed class AreaEditModeController : IViewAttachable
{
    #region Props

    Document _docToModify;
    readonly EditAreaModePanel _editAreaModePanel;
    ScatterViewModel _viewModel;
    DisperseViewModel _disperseViewModel;

    /// <summary>
    /// Static copies of the document, set by every constructor call, so the static
    /// PickAndDeleteElements and the DocumentChanged handler can reach it; a later controller
    /// replaces them.
    /// </summary>
    static Document _doc;
    static UIDocument _uiDoc;

    /// <summary>
    /// Invoked on each pass of the wait loop in Execute; the constructor points it at
    /// PickAndDeleteElements.
    /// </summary>
    public static System.Action RefreshAction;

    /// <summary>
    /// Filled by the DocumentChanged handler during a pick session and read afterwards by
    /// PickAndDeleteElements; entries already deleted fail the IsValidObject check and are skipped
    /// on later calls.
    /// </summary>
    static List<Element> ElementsToDelete = new List<Element>();

    #endregion

    public AreaEditModeController(Document document, ScatterViewModel viewModel)
    {
        _docToModify = document;
        _doc = document;
        _uiDoc = new UIDocument(document);
        _viewModel = viewModel;
        RefreshAction = PickAndDeleteElements;
        _editAreaModePanel = new EditAreaModePanel();
        _disperseViewModel = new DisperseViewModel(_docToModify, viewModel);
        _editAreaModePanel.DataContext = _disperseViewModel;
    }

    #region UI

    public UIAreaScatterModes GetScatterMode() => UIAreaScatterModes.EditGroupMode;

    /// <summary>
    /// Execution is allowed only while the shared handler's current mode equals the edit-group
    /// mode.
    /// </summary>
    public bool CanExecute() => ScatterEventHandler.CurrentMode == GetScatterMode();

    public void Start() => Execute();

    public void AttachView(UserControl control) =>
        ScatterEventHandler.ViewModel?.SetAreaSelectionPanel(control);

    public void Execute()
    {
        // The edit panel is attached and the view model flags are reset before the transaction
        // group opens.
        EndDispersingOrComplete();

        DisperseSettings params_for_grouping;

        // Groups every transaction made while editing, so the whole session either merges into one
        // undo step or is rolled back at the end.
        var temporaryTimerStorageTransactionGroup = new TransactionGroup(_docToModify);

        try
        {
            temporaryTimerStorageTransactionGroup.IsFailureHandlingForcedModal = false;
            temporaryTimerStorageTransactionGroup.Start(LocalizationHelper.Translate(ConstantPool.GetString(469155473)));

            if (ScatterEventHandler.PickedReference != null)
            {
                var groupForWork = _docToModify.GetElement(ScatterEventHandler.PickedReference);
                // Settings stored on the group element; when none are found the defaults are used,
                // so later calls never receive null settings.
                params_for_grouping = PlacementSettingsStore.LoadSettingsFromElement(groupForWork);

                if (params_for_grouping == null)
                    params_for_grouping = DisperseSettings.CreateDefault();

                // Провека, является ли выбранный элемент настоящей группой
                if (!CheckAvailabilityOfGroup(groupForWork, params_for_grouping))
                {
                    // Posting the warning does not stop the method; the main window is disabled
                    // while the failure message is posted and re-enabled afterwards.
                    ScatterEventHandler.MainWindow?.Disable();
                    FailurePoster.PostFailureMessage(_docToModify, ProjectGuid.GroupChangedWarningMessage);
                    ScatterEventHandler.MainWindow?.Enable();
                }

                // Host references are rebuilt from the strings stored as family names in the
                // settings.
                var hosts =
                    ScatterViewModel.ParseReferences(_docToModify, params_for_grouping.GetFamilyNames());

                var canBeExecuted = true;

                if (!CollectionUtils.HasItems(hosts))
                {
                    try
                    {
                        // With no resolvable hosts, a preview direct shape made from the group
                        // becomes the host: its stable reference string replaces the stored family
                        // names and canBeExecuted goes false, which suppresses the missing-host
                        // warning below. Any exception here is ignored and leaves canBeExecuted
                        // true.
                        var temporaryElementForLookingForHost =
                            _viewModel?.CreatePreviewDirectShape(groupForWork);

                        if (temporaryElementForLookingForHost?.IsValidObject == true)
                        {
                            params_for_grouping.SetFamilyNames(new List<Reference> { new Reference(temporaryElementForLookingForHost) }
                                .Select(c => c.ConvertToStableRepresentation(_docToModify)).ToList());

                            canBeExecuted = false;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Reached only when no hosts exist and no preview shape was made; OK is disabled
                // and the missing-host warning is posted.
                if (!CollectionUtils.HasItems(hosts) & canBeExecuted)
                {
                    _viewModel.IsOkEnabled = false;
                    ScatterEventHandler.MainWindow?.Disable();
                    FailurePoster.PostFailureMessage(_docToModify, ProjectGuid.AllHostDoesntExistWarningMessage);
                    ScatterEventHandler.MainWindow?.Enable();
                }

                _viewModel.HostReferences = hosts;
                // The group id is recorded as related, then the settings drive a preview refresh.
                _viewModel.RelatedElementsIds.Add(groupForWork.Id);

                _viewModel?.UpdateParamsAndPreview(params_for_grouping);
                _viewModel.isLoaded = true;
            }

            // Clearing IsBusy starts the wait loop; it ends when other code sets IsBusy, or
            // returns early when IsDirty is set, which also skips ScatterState.Reset.
            ScatterEventHandler.IsBusy = false;

            while (!ScatterEventHandler.IsBusy)
            {
                if (ScatterEventHandler.IsDirty)
                    return;

                try
                {
                    // Each pass runs one pick-and-delete session; exceptions are ignored, so a
                    // failed pick just leads to the next pass.
                    RefreshAction?.Invoke();
                }
                catch (Exception)
                {
                }
            }

            ScatterEventHandler.IsBusy = false;

            // With IsPending set, the final preview and changes are applied and the group merges
            // into one undo entry; otherwise the active view is saved, the group rolled back, and
            // the same view restored.
            if (ScatterEventHandler.IsPending)
            {
                _viewModel?.UpdateParamsAndPreview();
                _viewModel?.ApplyEditGroupChanges();
                temporaryTimerStorageTransactionGroup.Assimilate();
            }
            else
            {
                var undoMachine = new WizardPickObjects.ViewState();
                undoMachine.SetActiveView(_uiDoc, _uiDoc.ActiveView);

                temporaryTimerStorageTransactionGroup.RollBack();
                undoMachine.SetActiveView();
            }
        }
        finally
        {
            // Disposal runs on every exit path, including the early return from the loop.
            temporaryTimerStorageTransactionGroup.Dispose();
        }

        ScatterState.Reset();
    }

    public void Initialize()
    {
        ScatterEventHandler.IsBusy = false;
    }

    /// <summary>
    /// Завершение сеанса работы окна и удаления его с экрана
    /// </summary>
    private void EndDispersingOrComplete()
    {
        AttachView(_editAreaModePanel);

        _viewModel.IsOkEnabled = false;
        _viewModel.AreMainControlsEnabled = true;
        _viewModel.MainTextVisibility = System.Windows.Visibility.Hidden;
    }

    #endregion

    #region Outside code

    private static void DocumentHasBeenChangedActions(object sender, DocumentChangedEventArgs e)
    {
        // Only committed transactions are inspected, so undo and redo operations are ignored;
        // added ids are resolved through the static document and only link instances are kept.
        if (e?.Operation.Equals(UndoOperation.TransactionCommitted) == true)
        {
            var addedElements = e.GetAddedElementIds().Select(d => _doc.GetElement(d))
                .Where(d => d is RevitLinkInstance);

            ElementsToDelete?.AddRange(addedElements);
        }
    }

    public static void PickAndDeleteElements()
    {
        // Single picks and rectangle selections both end the session after one selection; links,
        // sub-transactions and rollback are off, and no switch button is shown.
        var pickProcessorOptions = new PickProcessorOptions()
        {
            //После выделения одного объекта
            CloseAfterPickObjectSelection = PickProcessorOptions.ActionAfterSelection.CloseAfterSelection,
            //После выделения нескольку объектов рамкой
            CloseAfterRectangleSelection = PickProcessorOptions.ActionAfterSelection.CloseAfterSelection,

            ObjectType = ObjectType.Nothing,

            //Использовать ли кнопку, позволяющую выделять элементы не рамкой, а по одному элементу
            UsePickObjectToRectangleSwitch = false,

            UseSubTransactions = false,

            UseLinks = false,

            RollbackChangesAfterSelection = false
        };

        PickProcessor pickProcessor = new PickProcessor(_doc, pickProcessorOptions,
            WizardPickObjects.MultiPickObject.Entities.SelectionMode.Multiple);

        // Falls back to an empty list when the shared view model has no host references, so Start
        // never gets null.
        var hostGeometryReferencesForStableRepresentation = new List<Reference>();

        var instanceHostReferences = ScatterViewModel.Instance?.HostReferences;

        if (instanceHostReferences != null && CollectionUtils.HasItems(instanceHostReferences))
            hostGeometryReferencesForStableRepresentation = ScatterViewModel.Instance.HostReferences;

        // The handler is attached only while Start runs; the finally block detaches it even if
        // Start throws, so later document changes are not collected.
        _doc.Application.DocumentChanged += DocumentHasBeenChangedActions;

        try
        {
            pickProcessor?.Start(hostGeometryReferencesForStableRepresentation);
        }
        finally
        {
            _doc.Application.DocumentChanged -= DocumentHasBeenChangedActions;
        }

        var elemsForDeleting = ElementsToDelete?.Where(c => c?.IsValidObject == true).Select(c => c.Id).ToList();

        if (CollectionUtils.HasItems(elemsForDeleting))
        {
            // A transaction is started only when the document is not already modifiable, so the
            // delete can also run inside an outer open transaction; Commit runs only if this
            // method started it. Delete failures are ignored.
            var transaction = new Transaction(_doc);

            if (!_doc.IsModifiable)
                transaction.Start(ConstantPool.GetString(469153996));
            try
            {
                _doc.Delete(elemsForDeleting);
            }
            catch
            {
            }

            if (transaction.HasStarted())
                transaction.Commit();
        }
    }

    private bool CheckAvailabilityOfGroup(Element groupForWork, DisperseSettings paramsForGrouping)
    {
        // Returns false when there are no settings or when the group's member count differs from
        // the stored host count; for example, 12 members against a stored count of 10 gives false
        // and triggers the warning in Execute.
        var result = true;
        if (paramsForGrouping == null)
            result = false;
        else
        {
            var plantGroupCollectionOfElementReferences = CheckGroupState(groupForWork);
            if (plantGroupCollectionOfElementReferences != paramsForGrouping.GetHostCount())
                result = false;
        }
        return result;
    }

    private int CheckGroupState(Element element)
    {
        // The property pattern also rejects null, so null and invalid elements count as zero.
        if (element is not { IsValidObject: true }) return 0;

        var numberOfElements = 0;

        // Members are counted only for groups and assembly instances; any other element gives 0.
        if (element is Group gr)
        {
            numberOfElements = gr.GetMemberIds().Count;
        }
        else if (element is AssemblyInstance myAssemblyInstance)
        {
            numberOfElements = myAssemblyInstance.GetMemberIds().Count;
        }

        return numberOfElements;
    }

    #endregion
}
