/*
 * Lets the user pick an existing scatter group in the Revit model and then switches the tool into
 * group editing. The constructor pairs each of two panels with its own view model through
 * DataContext. Execute either goes straight to edit mode when a reference is already stored, or
 * shows a red prompt and calls PickObject repeatedly inside a transaction group, swapping panels
 * and highlights after each pick or cancel. After the loop the group is rolled back with the
 * active view kept, and a surviving pick is stored. Static ScatterEventHandler fields (IsBusy,
 * IsDirty, PickedReference, CurrentMode) carry the shared state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DisperseElementsNew.Common;
using DisperseElementsNew.MVVM.UserControls.Panels.DefaultMode;
using DisperseElementsNew.MVVM.UserControls.Panels.EditAssemblyMode;
using Element = Autodesk.Revit.DB.Element;

internal sealed class ScatterModeHandler : IViewAttachable
{
    private Autodesk.Revit.DB.Document document;
    private UIDocument uiDocument;
    private ScatterViewModel viewModel;
    private DefaultModePanel defaultModePanel;
    private HighlightViewModel highlightViewModel;
    private SelectAssemblyModePanel selectAssemblyModePanel;
    private AssemblySelectionViewModel assemblySelectionViewModel;

    /// <summary>
    /// Both view models receive the same ScatterViewModel, so panel actions and highlight changes
    /// act on one shared state.
    /// </summary>
    public ScatterModeHandler(Autodesk.Revit.DB.Document document, ScatterViewModel viewModel)
    {
        this.document = document;
        this.uiDocument = new UIDocument(document);

        this.viewModel = viewModel;
        this.defaultModePanel = new DefaultModePanel();
        this.highlightViewModel = new HighlightViewModel(viewModel);
        this.defaultModePanel.DataContext = this.highlightViewModel;

        this.selectAssemblyModePanel = new SelectAssemblyModePanel();
        this.assemblySelectionViewModel = new AssemblySelectionViewModel(document, viewModel);
        this.selectAssemblyModePanel.DataContext = this.assemblySelectionViewModel;
    }


    /// <summary>
    /// Режим, которому соответствует обработчик.
    /// </summary>
    public UIAreaScatterModes GetUIMode() => UIAreaScatterModes.DefaultMode;

    /// <summary>
    /// Setting CurrentMode to EditGroupMode in Execute makes this check false, so the handler stops
    /// applying once a group is chosen.
    /// </summary>
    public bool CanExecute() => ScatterEventHandler.CurrentMode == GetUIMode();

    public void Start() => Execute();

    /// <summary>
    /// Метод, который отображает переданную панель в окне.
    /// </summary>
    public void AttachView(UserControl control) => ScatterEventHandler.ViewModel?.SetAreaSelectionPanel(control);

    /// <summary>
    /// Метод обработчик типа действия выбора группы элементов для редактирования. Вызывается функционал, выбора нужной группы
    /// из сцены Revit.
    /// </summary>
    public void Execute()
    {
        // если элемент для редактирования уже выбран, то сразу переходим в режим редактирования
        if (ScatterEventHandler.PickedReference != null)
        {
            // A reference kept from an earlier pick skips the prompt and the transaction group.
            // The request returned by Raise is recorded in ScatterState.
            ScatterEventHandler.CurrentMode = UIAreaScatterModes.EditGroupMode;
            ScatterState.SetExternalEventRequest(ScatterEventHandler.ScatterEvent.Raise());

            return;
        }

        this.ShowSelectionPrompt();
        Reference pickedObjectReference = null;

        // запуск транзакции для работы с Revit
        using (var tg = new TransactionGroup(this.document))
        {

            // The group wraps the whole picking session so that everything done during it can be
            // discarded at once by RollBack below. IsBusy is cleared first so the loop is entered.
            tg.Start(ConstantPool.adp(469154589));
            ScatterEventHandler.IsBusy = false;

            // The prompt repeats after every pick and every cancel. The loop ends only when IsBusy
            // becomes true, or returns early when IsDirty is set.
            while (!ScatterEventHandler.IsBusy)
            {
                // если мы завершили обработку, то выходим
                if (ScatterEventHandler.IsDirty)
                {
                    // This return leaves through the using block, so the active view is not
                    // restored and PickedReference is not assigned.
                    return;
                }

                try
                {
                    if (this.uiDocument != null)
                    {
                        // делаем активным текущий вид
                        RevitExtensions.EnsureActiveView(this.uiDocument);
                    }

                    // PickObject blocks until an element accepted by ScatterGroupSelectionFilter
                    // is picked. Pressing Esc throws, which sends control to the catch below.
                    pickedObjectReference = this.uiDocument.Selection.PickObject(ObjectType.Element, new ScatterGroupSelectionFilter(),
                        LocalizationHelper.Translate(ConstantPool.adp(469154575)));

                    // показываем панель выбранной группы
                    this.AttachView(this.selectAssemblyModePanel);
                    this.selectAssemblyModePanel.SelectButton.IsEnabled = true;

                    // сбрасываем подсветку и подсвечиваем выбранный элемент
                    this.viewModel?.graphicOverrides?.DeleteScatteredElements();
                    // Old highlights are cleared before this, so only the newly picked element
                    // stays highlighted.
                    var instanceElement = this.document.GetElement(pickedObjectReference);

                    if (instanceElement?.IsValidObject == true)
                    {
                        this.viewModel?.graphicOverrides?.AddIfValid(instanceElement);
                    }
                }
                catch (Exception)
                {
                    // On a cancel or any other failure, the default panel comes back and selection
                    // is disabled. The earlier pick is dropped unless AssemblySelected is true, so
                    // a confirmed choice survives a later cancel.
                    this.AttachView(this.defaultModePanel);
                    this.selectAssemblyModePanel.SelectButton.IsEnabled = false;

                    if (!this.assemblySelectionViewModel.AssemblySelected)
                    {
                        pickedObjectReference = null;
                    }

                    this.viewModel?.graphicOverrides?.DeleteScatteredElements();

                    if (this.highlightViewModel.IsHighlight)
                    {
                        // Scattered elements are highlighted again only while the highlight option
                        // is on.
                        this.viewModel?.graphicOverrides?.RefreshScatteredElements();
                    }
                }
            }

            ScatterEventHandler.IsBusy = false;

            // The current active view is captured before RollBack and applied again after it.
            // RollBack discards every change made within the group during picking.
            var deleteClass = new WizardPickObjects.ViewState();
            deleteClass.SetActiveView(this.uiDocument, this.uiDocument.ActiveView);

            tg.RollBack();

            deleteClass.SetActiveView();
        }

        if (ScatterEventHandler.IsDirty)
        {
            return;
        }

        // Edit mode is entered only when a pick survived the loop. Otherwise nothing further
        // changes here.
        if (pickedObjectReference != null)
        {
            // устанавливаем выбранный объект
            ScatterEventHandler.PickedReference = pickedObjectReference;

            // устанавливаем режим редактирования элемента
            ScatterEventHandler.CurrentMode = UIAreaScatterModes.EditGroupMode;
            ScatterState.SetExternalEventRequest(ScatterEventHandler.ScatterEvent.Raise());
        }
    }


    /// <summary>
    /// Метод, который сбрасывает признак завершения выбора.
    /// </summary>
    public void Initialize() => ScatterEventHandler.IsBusy = false;


    /// <summary>
    /// Метод общего типа, который предназначен для изменения состояния блоков текста при переключении между режимами.
    /// </summary>
    private void ShowSelectionPrompt()
    {
        // Main controls stay disabled while the user is picking. The prompt is a localized string
        // shown in red.
        this.AttachView(this.defaultModePanel);
        this.viewModel.AreMainControlsEnabled = false;
        this.viewModel.MainTextVisibility = Visibility.Visible;
        this.viewModel.MainText = LocalizationHelper.Translate(ConstantPool.adp(469154600));
        this.viewModel.MainTextColor = new SolidColorBrush(Colors.Red);
    }
}
