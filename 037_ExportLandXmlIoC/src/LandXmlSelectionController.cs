/*
 * Runs the LandXML export command: the user picks surfaces in a 3D view, the picks are previewed,
 * and the chosen surfaces are exported. Execute initializes state, then loops through selection
 * modes until the window state says to stop. All selection work, including the 3D view switch and
 * the preview shapes, happens inside a transaction group that is rolled back, so the model is left
 * unchanged by it. Only when the user chose export are the model update and the export performed,
 * in committed transactions outside that group. The list of selected surfaces is shared between
 * the pick event, the single-pick toggling and the export, and each of them replaces or edits it.
 */
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using NordeZa.InterfaceTools;
using NordeZa.InterfaceTools.ViewNavigatorNS;
using Converters;
using ExportLandXmlIoC.Entities.MultilangManagerNS;
using WizardPickObjects.MultiPickObject;
using PickSelectionMode = WizardPickObjects.MultiPickObject.Entities.SelectionMode;
using WindowAction = ExportLandXmlIoC.Common.Action;
using PickMode = Converters.SurfacePosition;

internal sealed class LandXmlSelectionController : CommandBase
{
    private readonly SelectionFilterProvider _selector;
    private readonly ElementSource _elementSource;
    private readonly ViewSetup _viewSetup;
    private readonly ExportWorkerBase _exportWorker;
    private readonly ViewInitializer _viewInitializer;
    private readonly ModelUpdater _modelUpdater;
    private readonly Localizer _localizer;

    private UIApplication _uiapp;
    private UIDocument _uidoc;
    private Document _doc;
    private PickProcessor _pickObject;
    private List<SurfaceReference> _selectedSolidFaces;

    public LandXmlSelectionController(
        SelectionFilterProvider selectorProvider,
        ElementSource elementSource,
        ViewSetup viewSetup,
        ExportWorkerBase exportWorker,
        ViewInitializer viewInitializer,
        ModelUpdater modelUpdater,
        Localizer localizer)
    {
        _selector = selectorProvider;
        _elementSource = elementSource;
        _viewSetup = viewSetup;
        _exportWorker = exportWorker;
        _viewInitializer = viewInitializer;
        _modelUpdater = modelUpdater;
        _localizer = localizer;
    }

    /// <summary>
    /// The licence session is cancelled when selection ends without export; otherwise it is run,
    /// the export is done, and the session is finished.
    /// </summary>
    public void Execute(UIApplication uiApp)
    {
        Init(uiApp);

        if (!ProcessSelection())
        {
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(uiApp, Assembly.GetExecutingAssembly().Location);
            return;
        }

        LicenseManager.EnvLicenseManagerProvider.GetInstance().Run(uiApp, Assembly.GetExecutingAssembly().Location);

        Export();

        LicenseManager.EnvLicenseManagerProvider.GetInstance().Finish(uiApp, Assembly.GetExecutingAssembly().Location);
    }

    /// <summary>
    /// Инициализация полей контроллера
    /// </summary>
    private void Init(UIApplication uiApp)
    {
        // A fresh list per run, so selections from an earlier command run are not carried over.
        _selectedSolidFaces = new List<SurfaceReference>();

        _uiapp = uiApp;
        _uidoc = uiApp.ActiveUIDocument;
        _doc = uiApp.ActiveUIDocument.Document;
        // Both pick and rectangle filters come from separate CreateSelectionFilter calls, stay
        // active after selecting, and include linked models.
        _pickObject = new PickProcessor(_doc,
            new PickProcessorOptions()
            {
                PickObjectSelectionFilter = _selector.CreateSelectionFilter(),
                RectangleSelectionFilter = _selector.CreateSelectionFilter(),
                CloseAfterPickObjectSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
                CloseAfterRectangleSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
                UseLinks = true
            },
            PickSelectionMode.Multiple);

        _pickObject.SelectionChanged += _pickObject_SelectionChanged;

        _viewInitializer.Initialize();
        // Registered so that a later change of selection state rebuilds the current selection with
        // the newly chosen floor face.
        SelectionState.SetUpdateCallback(Init_InternalVoid);
    }

    private void Init_InternalVoid()
    {
        // Keeps the same references and swaps only the face side; for example, two surfaces picked
        // with Top become the same two surfaces with Bottom once Bottom is chosen.
        var selectedReferences = _selectedSolidFaces.Select(x => x.GetReference()).ToList();
        _selectedSolidFaces = selectedReferences
            .Select(x => _elementSource.GetOrCreateWithFace(x, SelectionState.GetSelectedFloorFace()))
            .Select(x => x.SurfaceReference).ToList();
    }

    /// <summary>
    /// Обработчик события изменения выбранных элементов
    /// </summary>
    private void _pickObject_SelectionChanged(object sender, SelectionChangedEventArgs args)
    {
        // The count follows the pick processor's full reference list, and the list is replaced
        // rather than merged.
        SelectionState.SetTopoCount(args.References.Count);
        var floorFace = SelectionState.GetSelectedFloorFace();
        _selectedSolidFaces = args
            .References.Select(x => new SurfaceReference(_doc, x, floorFace)).ToList();
    }

    /// <summary>
    /// Обработка выбора элементов
    /// </summary>
    private bool ProcessSelection()
    {
        // The group is rolled back at the end, which discards the 3D view switch and every preview
        // shape created during selection.
        using (var transGroup = new TransactionGroup(_doc))
        {
            transGroup.Start(_localizer.Translate2(MultiLangKey.TransactGrLandXmlSelection));

            SwitchTo3DView();

            var result = WindowActions();

            IViewNavigator viewNavigator = WindowTools.ViewNavigator;
            // The current view is saved before the rollback and restored after it, so the view the
            // user ended in survives the undo.
            viewNavigator.Save(_uidoc);

            transGroup.RollBack();

            viewNavigator.Restore();

            return result;
        }
    }

    private void SwitchTo3DView()
    {
        using (var trans = new Transaction(_doc))
        {
            trans.Start(StringResolver.Get(1683979089));

            _viewSetup.SwitchTo3DView(_uiapp);

            trans.Commit();
        }
    }

    /// <summary>
    /// Repeats one selection round per pass; the selection mode is read again every time, so a mode
    /// change takes effect on the next round.
    /// </summary>
    private bool WindowActions()
    {
        while (true)
        {
            var (finishState, exportState) = CalculateAction();

            if (finishState)
                return exportState;
        }
    }

    private (bool finishState, bool exportState) CalculateAction()
    {
        switch (SelectionState.GetSelectionType())
        {
            case PickMode.Single:
                return SingleSelection();

            case PickMode.Top:
            case PickMode.Bottom:
                return MultipleSelection();

            default:
                // Any selection mode other than Single, Top or Bottom stops the command with an
                // exception.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <remarks>
    /// Использование метода PickObject рекомендуется только для единичного выбора объектов пользователем.
    /// Рекомендуется использовать методы PickObjects и PickElementsByRectangle - для смешанного группового выбора, когда необходимо выделить группу элементов,
    /// потом ещё группу элементов, провести уточнение или разобраться с трудноуловимым элементов, применив фильтр выделения или клавишу tab.
    /// </remarks>
    private (bool finishState, bool exportState) SingleSelection()
    {
        try
        {
            // PickObject returns after one click, so each pick is handled and the loop starts a
            // new round.
            var reference = _uidoc.Selection.PickObject(ObjectType.PointOnElement, _selector.CreateAlternateSelectionFilter(), _localizer.Translate2(MultiLangKey.FilterSelectTopographySurfaces));

            var suppressTransaction = GetSuppressTransaction();

            ProcessReference(reference, suppressTransaction);

            return (false, false);
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
            var result = WaitUserAction();
            // Resets the action after it has been read, so an Export, Cancel or mode change is
            // acted on only once.
            DependencyContainer.GetCurrentState().CurrentAction = WindowAction.User;
            return result;
        }
    }

    /// <summary>
    /// Обработка ссылки при одиночном режиме выбора
    /// </summary>
    private void ProcessReference(Reference reference, PickModifier suppressTransaction)
    {
        // The element source returns the same item for a repeated reference, which is what makes a
        // second click on a surface deselect it.
        var solidFace = _elementSource.GetOrCreate(reference);

        using (var tr = new Transaction(_doc))
        {
            tr.Start(StringResolver.Get(1683979077));
            // Picking a shown surface hides it and removes it from the selection; picking a hidden
            // one shows and adds it.
            if (solidFace.IsShown)
            {
                StopPreview(solidFace);

                _selectedSolidFaces.Remove(solidFace.SurfaceReference);
            }
            else
            {
                StartPreview(solidFace);

                _selectedSolidFaces.Add(solidFace.SurfaceReference);
            }

            tr.Commit();
        }
    }

    /// <summary>
    /// Only an exact modifier state counts: Control alone gives Suppress, Shift alone gives
    /// NotSuppress, and anything else, including Ctrl+Shift, gives Standart.
    /// </summary>
    private PickModifier GetSuppressTransaction() =>
        Control.ModifierKeys.Equals(Keys.Control)
            ? PickModifier.Suppress
            : Control.ModifierKeys.Equals(Keys.Shift)
                ? PickModifier.NotSuppress
                : PickModifier.Standart;

    private void StartPreview(PickItem solidFace)
    {
        solidFace.Show();
        // The counter only grows when a shape was really created, so surfaces without geometry are
        // not counted.
        if (!solidFace.IsShown)
            return;

        SelectionState.IncrementTopoCount();
    }

    private void StopPreview(PickItem solidFace)
    {
        solidFace.Hide();
        SelectionState.DecrementTopoCount();
    }

    private (bool finishState, bool exportState) MultipleSelection()
    {
        // Previews from single mode are removed, and their references become the preselection for
        // the multi-pick processor.
        var previewingSolidFaces = _elementSource.GetAll();

        // убираем все пометки
        if (previewingSolidFaces.Any())
            DeleteMarks(previewingSolidFaces);

        // Duplicates are removed with ReferenceComparer, so a surface previewed twice is counted
        // once.
        var references = previewingSolidFaces.Select(x => x.SurfaceReference.GetReference()).Distinct(new ReferenceComparer()).ToList();
        _selectedSolidFaces = references.Select(x => new SurfaceReference(_doc, x, SelectionState.GetSelectedFloorFace())).ToList();

        SelectionState.SetTopoCount(references.Count);

        _pickObject.Start(references);

        var (isCheckInterruptCondition, exportState) = WaitUserAction();

        if (isCheckInterruptCondition)
            return (true, exportState);

        // The previous floor face is used here, so the re-created previews keep the side they were
        // picked with when the mode changes.
        var selectedElements = _pickObject.GetSelectedElements().Select(
            x => _elementSource.GetOrCreateWithFace(x, SelectionState.GetPreviousFloorFace())).ToList();

        // Shows only items that are not already shown, so switching back to single mode does not
        // create duplicate shapes.
        if (CollectionChecks.HasElements(selectedElements))
            StopAllPreview(selectedElements);

        return (false, exportState);
    }

    private void DeleteMarks(IList<PickItem> elems)
    {
        using var trSingle = new Transaction(_doc);
        trSingle.Start(StringResolver.Get(1683979048));

        foreach (var solidFace in elems)
        {
            solidFace.Hide();
        }

        trSingle.Commit();
    }

    private void StopAllPreview(IList<PickItem> elems)
    {
        using var trSingle = new Transaction(_doc);
        trSingle.Start(StringResolver.Get(1683979048));

        foreach (var solidFace in elems)
        {
            if (!solidFace.IsShown)
                solidFace.Show();
        }

        trSingle.Commit();
    }

    /// <summary>
    /// Определяет, нужно ли выходить из состояния ожидания
    /// </summary>
    /// <returns>
    /// <see cref="Tuple.Item1"/> - Нужно ли выйти из состояния ожидания
    /// <see cref="Tuple.Item2"/> - Кнопка нажата или нет
    /// </returns>
    private (bool, bool) WaitUserAction()
    {
        // A closed main window ends selection without export, unless Export was the last action.
        if (!DependencyContainer.GetCurrentState().IsMainWindowActive && !DependencyContainer.GetCurrentState().CurrentAction.Equals(WindowAction.Export))
            return (true, false);

        switch (DependencyContainer.GetCurrentState().CurrentAction)
        {
            // User and ChangeSelectionType keep selecting; Export exits with export; Cancel and
            // any other value exit without export.
            case WindowAction.User:
                return (false, false);

            case WindowAction.Export:
                return (true, true);

            case WindowAction.Cancel:
                return (true, false);

            case WindowAction.ChangeSelectionType:
                return (false, false);

            default:
                return (true, false);
        }
    }

    private void Export()
    {
        // The model update runs in its own committed transaction before the export reads the
        // settings and the selected surfaces.
        Preparing_Selection();
        MeasurementSettings settings = SelectionState.GetState();
        _exportWorker.Export(_doc, settings, _selectedSolidFaces);
    }

    private void Preparing_Selection()
    {
        using var trSingle = new Transaction(_doc);

        trSingle.Start(StringResolver.Get(1683979032));

        SelectionTypeSettings selectionSettings = SelectionState.GetStateData();
        _modelUpdater.Update(_doc, selectionSettings);

        trSingle.Commit();
    }
}
