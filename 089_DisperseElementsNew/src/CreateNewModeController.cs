/*
 * Drives the step where the user picks the host elements of a new scatter group: it shows its
 * panel, runs an interactive pick session, then hands control back through the shared external
 * event. The constructor builds the panel and binds it to a GroupEditViewModel. StartPicking reads
 * that view model's edit-group request flag, and each selection change toggles its Next button.
 * After picking, state shared through ScatterEventHandler and ScatterState decides what follows:
 * nothing when the handler is dirty, default mode when no group edit was requested, and edit-group
 * mode when one was requested and references were picked. A selection filter class that accepts
 * marked groups, marked assemblies and suitable family instances sits alongside.
 */
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DisperseElementsNew.Common;
using DisperseElementsNew.MVVM.UserControls.Panels.CreateNewMode;
using WizardPickObjects.MultiPickObject;
using WizardPickObjects.MultiPickObject.Entities;
using System.Windows;
using Brushes = System.Windows.Media.Brushes;

internal sealed class CreateNewModeController : IViewAttachable
{
    private readonly Document _document;
    private readonly UIDocument _uiDocument;
    private readonly ScatterViewModel _workSpaceVm;
    private readonly CreateNewModePanel _mainControl;
    private readonly GroupEditViewModel _pageControlsVm;

    public CreateNewModeController(
        Document document,
        ScatterViewModel workSpaceVm)
    {
        _document = document;
        _uiDocument = new UIDocument(document);
        _workSpaceVm = workSpaceVm;
        _mainControl = new CreateNewModePanel();
        _pageControlsVm = new GroupEditViewModel(document, workSpaceVm);
        _mainControl.DataContext = _pageControlsVm;
    }


    public UIAreaScatterModes StepName() =>
        UIAreaScatterModes.CreateNewMode;

    /// <summary>
    /// True only while the shared handler's current mode is CreateNewMode, so this controller acts
    /// only in its own step.
    /// </summary>
    public bool CanExecute() => ScatterEventHandler.CurrentMode == StepName();

    public void Start() => StartPicking();

    /// <summary>
    /// If the handler has no view model, the panel is not shown and no error is raised.
    /// </summary>
    public void AttachView(UserControl pageControl) =>
        ScatterEventHandler.ViewModel?.SetAreaSelectionPanel(pageControl);

    public void StartPicking()

    {
        // The panel is attached, and the main controls and OK are disabled, before the pick
        // session starts, so the prompt is already visible while picking.
        SetupMainControl();
        var selectionFilter = new DisperseElementsNew.LinkAwareSelectionFilter();
        var multiPickObject = new PickProcessor(_document,
            new PickProcessorOptions
            {
                PromptPickObject = LocalizationHelper.Translate("gr4"),
                PromptPickRectangle = LocalizationHelper.Translate("gr4"),

                PickObjectSelectionFilter = selectionFilter,
                RectangleSelectionFilter = selectionFilter,

                UseDirectShapeCurvesIterating = false,
                UseLinks = true,
                UsePickObjectToRectangleSwitch = true,
                UseSubTransactions = false,
                CloseAfterPickObjectSelection = PickProcessorOptions.ActionAfterSelection.CloseAfterSelectionIfThereAreSelectedElements,
                CloseAfterRectangleSelection = PickProcessorOptions.ActionAfterSelection.CloseAfterSelectionIfThereAreSelectedElements,
                IteratingOverElementsByTab = false,
                ObjectType = Autodesk.Revit.UI.Selection.ObjectType.PointOnElement,
                RollbackChangesAfterSelection = true,
                SelectElementsInGroups = false
            }, WizardPickObjects.MultiPickObject.Entities.SelectionMode.Replace);

        // Subscribed before Start, so every selection change during the session updates the Next
        // button.
        multiPickObject.SelectionChanged += MPO_SelectionChanged;

        multiPickObject?.Start(null);

        // Selected references are read after Start returns; a null result becomes an empty list.
        var list = multiPickObject?.GetSelectedElements() ?? new List<Reference>();

        // While the shared handler is dirty, the mode stays as it is and no event is raised.
        if (ScatterEventHandler.IsDirty) return;

        // Without an edit-group request the mode goes back to default, and the raised event's
        // request is stored in ScatterState.
        if (!_pageControlsVm.isEditGroupRequested)
        {
            ScatterEventHandler.CurrentMode = UIAreaScatterModes.DefaultMode;
            ScatterState.SetExternalEventRequest(ScatterEventHandler.ScatterEvent.Raise());
        }
        else
        {
            // With an edit requested but nothing picked, neither the mode nor the event is
            // touched.
            if (CollectionUtils.HasItems(list))
            {
                _workSpaceVm.HostReferences = list;
                // The picked references are converted and saved; a non-null result is written to
                // the project information before the mode switches to group editing.
                var text = _workSpaceVm?.ToEditGroupReferencesModeWithSave(_workSpaceVm.HostReferences);
                if (text is not null)
                    _workSpaceVm?.WriteJObjectToProjectInfo(text);
                ScatterEventHandler.CurrentMode = UIAreaScatterModes.EditGroupMode;
                ScatterState.SetExternalEventRequest(ScatterEventHandler.ScatterEvent.Raise());
            }
        }

    }


    private void MPO_SelectionChanged(object sender, WizardPickObjects.MultiPickObject.SelectionChangedEventArgs e)
    {
        // Next is enabled only for a non-null event holding at least one reference; a null event
        // or an empty list disables it.
        _pageControlsVm.IsNextButtonEnabled = e?.References != null && CollectionUtils.HasItems(e.References);
    }

    public void Initialize()
    {
        ScatterEventHandler.IsBusy = false;
    }


    private void SetupMainControl()
    {
        AttachView(_mainControl);
        _workSpaceVm.AreMainControlsEnabled = false;
        _workSpaceVm.IsOkEnabled = false;
        _workSpaceVm.MainTextVisibility = Visibility.Visible;
        _workSpaceVm.MainText = LocalizationHelper.Translate("gr2");
        _workSpaceVm.MainTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
    }
}

/// <summary>
/// Accepts groups and assembly instances only when they carry an entity of the advanced scatter
/// storage schema, and any other element only when it is a family instance whose type passes the
/// scatter suitability check.
/// </summary>
internal sealed class ScatterSelectionFilter : ISelectionFilter
{
    public ElementFilter? storageFilter;
    public ScatterSelectionFilter()
    {
        storageFilter = new ExtensibleStorageFilter(new Guid(ProjectGuid.AdvancedScatterStorageGuid));
    }

    // метод проверяет, выбирает ли данный фильтр переданный в него элемент
    public bool AllowElement(Element element)
    {
        if (element is AssemblyInstance || element is Group)
        {
            var isInListElementsFilter = storageFilter?.PassesFilter(element);
            // Comparing with true makes a null filter reject the element.
            return isInListElementsFilter == true;
        }

        return element is FamilyInstance fi && DisperseElementsNew.Common.Data.IsElementProperForScatter(fi.Symbol);
    }
    // метод проверяет, выбирает ли данный фильтр переданный в него элемент, 
    // и его ссылки (в случае с семейством, это его геометрия)
    public bool AllowReference(Reference reference, XYZ position)
    {
        // Every reference is accepted, so AllowElement is the only restriction.
        return true;
    }

}
