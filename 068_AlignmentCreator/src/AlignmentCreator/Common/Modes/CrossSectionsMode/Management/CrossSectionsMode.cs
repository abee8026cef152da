/*
 * Runs the interactive cross-section editing mode over an alignment. Start opens a transaction
 * group and draws temporary preview shapes, then MainLoop repeatedly waits for the user to pick
 * either a section or an object in the background, depending on which panel is shown.
 * SetSelectedCrossSection is the hub: it refreshes the profile, rebuilds every section preview,
 * recolours them and fills the view model, while CalculateMainTransitionShape derives break-point
 * profiles from neighbouring sections. Each add, edit or removal clones the alignment into a new
 * AlignmentState and then swaps the alignment field to that clone. Every preview change made
 * during the mode is rolled back when the group ends.
 */
using PointCloudAnalyzer.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Common;
using AlignmentCreator.Common.Modes.CrossSectionsMode.AlignToEdge.Data;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.Core.Handles;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Geometry;
using AlignmentCreator.ViewsProcessing;
using AlignmentCreator.Extensions;
using AlignmentCreator.Others;
using AlignmentCreator.MVVM.ViewModels.CrossSectionsViewModels;
using AlignmentCreator.MVVM.Views.UserControls.Panels.CrossSectionsModeNS;
using Keys = System.Windows.Forms.Keys;
using UserControl = System.Windows.Controls.UserControl;

namespace AlignmentCreator.Common.Modes.CrossSectionsMode.Management
{
    using CrossSection = AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection; // the tool's cross section, not the global CrossSection namespace of another part
    /// <summary>
    /// Класс, реализующий работу режима создания СПП
    /// </summary>
    public class CrossSectionsMode : IAlignmentMode
    {
        /// <summary>
        /// Temporary DirectShape holding a copy of the alignment trajectory curves;
        /// CreateNewCrossSection uses it as the pick target for new section points.
        /// </summary>
        private DirectShape _alignmentPreview;
        /// <summary>
        /// Preview holding the solid difference between an align-to-edge profile and the alignment;
        /// it is drawn in bright red and deleted by ResetSelection.
        /// </summary>
        private DirectShape _cutGeometryPreview;
        /// <summary>
        /// Preview holding the filled rectangle around the selected section; it is drawn in blue
        /// and deleted by ResetSelection.
        /// </summary>
        private DirectShape _baseGeometryPreview;

        /// <summary>
        /// Copy of the selected section's profile, taken once when background picking begins.
        /// _ProcessWarningCrossSectionParameters reads it and then sets it back to null.
        /// </summary>
        private CrossProfile _backGroundProccessStore;
        /// <summary>
        /// Section currently being edited. It is always looked up again in the active alignment
        /// after a state change, because the alignment is replaced by a clone.
        /// </summary>
        internal CrossSection selectedCrossSection;
        private Document _doc;
        private UIDocument _uiDoc;
        /// <summary>
        /// Working alignment of the mode. It is replaced, never edited in place, whenever a section
        /// is added, removed or edited with applyToPreviousState set.
        /// </summary>
        internal EnvAlignment alignment;
        internal SelectedCrossSectionPanel selectedSectionPanel;
        internal CrossSectionsDefaultPanel defaultPanel;
        internal CrossSectionsPanel crossSectionsPanel;
        internal CrossSectionEditorViewModel viewModel;
        /// <summary>
        /// Key binder registered in Start so that the Delete key calls RemoveCrossSection. It is
        /// unregistered both after MainLoop and in Stop.
        /// </summary>
        private HotkeyBinder _customKeyboardHandler;
        private EditMode.Management.EditMode _editMode;

        /// <summary>
        /// Profiles read from the document by the constructor; the family-symbol branch clones its
        /// profile from here, matching on SymbolId.
        /// </summary>
        public List<CrossProfile> CrossProfiles = new List<CrossProfile>();
        /// <summary>
        /// Passed unchanged to CreatePoint when the centre marker of each section is drawn.
        /// </summary>
        private int _nk = 10;

        #region Свойства

        /// <summary>
        /// Текущий режим работы - выбор типоразмера или операции с одном из СПП
        /// </summary>
        internal bool isCrossSectionsPanelShown = false;

        /// <summary>
        /// Read by _ProcessWarningCrossSectionParameters and reset to false there after one use.
        /// When true, an edit is kept as a new alignment state instead of being reverted.
        /// </summary>
        internal bool applyToPreviousState = false;

        /// <summary>
        /// Normalized parameter of the section whose profile was cached. It is used to find that
        /// same section again after the alignment has been cloned.
        /// </summary>
        private double _normalizedParameterGoBack = 0;

        /// <summary>
        /// Действие, выбранное пользователем
        /// </summary>
        public CrossSectionModeOperation Operation = CrossSectionModeOperation.None;

        #endregion

        /// <summary>
        /// Builds the panels and the shared view model, so both section panels bind to one view
        /// model instance. It then primes the defaults: the default width, a slope of 0, and the
        /// BreakPoint profile type.
        /// </summary>
        public CrossSectionsMode(Document doc, EditMode.Management.EditMode editMode)
        {
            _doc = doc;
            _uiDoc = new UIDocument(doc);
            _editMode = editMode;
            // Loaded before the view model is created, so the profile list exists when the panels
            // first bind.
            CrossProfiles = CrossProfileFactory.LoadProfilesFromDocument(_doc);

            defaultPanel = new(this);
            crossSectionsPanel = new(_doc, this);
            viewModel = new(_doc, this);
            crossSectionsPanel.DataContext = viewModel;
            selectedSectionPanel = new(_doc, this);
            selectedSectionPanel.DataContext = viewModel;

            viewModel.Width = viewModel.DefaultWidth;
            viewModel.Slope = 0;
            viewModel.MaintainTransitionShape = false;
            viewModel.SelectedProfileType = viewModel.ProfileTypes.FirstOrDefault(item => item.ProfileType == ProfileType.BreakPoint);

            // Reading the selection can throw, for example when the selection holds stale element
            // ids. An empty list is kept in that case, which leaves PreselectedShape null.
            List<DirectShape> selectedDirectShapes = new();
            try
            {
                selectedDirectShapes = _uiDoc.Selection.GetElementIds().Select(item => _doc.GetElement(item)).OfType<DirectShape>().Where(item => item.IsValidObject).ToList();
            }
            catch(Exception) { }

            // A preselected shape is handed over only when exactly one valid DirectShape was
            // selected; zero or several selected shapes clear it.
            LineCreationMode.PreselectedShape 
                = selectedDirectShapes.Count.Equals(1) ? selectedDirectShapes.FirstOrDefault() : null;
        }

        /// <summary>
        /// Метод получения местоположения стрелок, которые отвечают за перемещение трассы в режиме второго (графического) уровня PropertyBox-а
        /// </summary>
        /// <returns>Набор стрелок</returns>
        public GizmoArrows? GetGizmoArrows()
        {
            // This mode shows no gizmo arrows, so it always returns null.
            return null;
        }

        /// <summary>
        /// Метод получения маркеров вершин объекта
        /// </summary>
        /// <returns>Набор маркеров</returns>
        public VertexHandles? GetVertexHandles()
        {
            // This mode shows no vertex handles, so it always returns null.
            return null;
        }

        /// <summary>
        /// Метод получения параметров трассы
        /// </summary>
        /// <returns>Параметры трассы</returns>
        public EnvAlignment? GetEnvAlignment()
        {
            return alignment;
        }

        /// <summary>
        /// Метод получения параметров UI для данного режима
        /// </summary>
        /// <returns>Параметры UI для данного режима</returns>
        public UIAlignmentModes GetUIModeDefinition()
        {
            return UIAlignmentModes.CrossSectionsMode;
        }

        /// <summary>
        /// Метод установки UI панели
        /// </summary>
        /// <param name="panel">UI панель</param>
        public void SetUIPanel(UserControl panel)
        {
            // The panel type decides the mode state: showing CrossSectionsPanel switches MainLoop
            // to background picking and disables the alignment tab.
            UIControlHandler.ViewModel?.SetModePanel(panel, true);
            isCrossSectionsPanelShown = panel is CrossSectionsPanel;
            UIControlHandler.ViewModel.IsEnabledTabControlAlignmentTab = !isCrossSectionsPanelShown;

            // There are two cases. With no valid selected section, all section outlines are shown
            // at full strength. With a selection and the cross-sections panel shown, every outline
            // is halftoned and the selected one is coloured.
            if (!(GetSelectedCrossSection()?.Element?.IsValidObject ?? false))
            {
                // A transaction is started only when none is already open (IsModifiable is false)
                // and committed only if it was started here. This lets the method run both alone
                // and inside a caller's transaction. The same pattern is used throughout the file.
                Transaction transactionTransition = new Transaction(_doc);
                if (!_doc.IsModifiable)
                    transactionTransition.Start("Очистка СПП");

                alignment?.CrossSections?.ForEach(crossSection => SetOverrideGraphicsCrossSectionRectangle(crossSection, false));

                if (transactionTransition.HasStarted())
                    transactionTransition.Commit();
            }
            else
            {
                if (isCrossSectionsPanelShown && GetSelectedCrossSection()?.Element?.IsValidObject == true)
                {
                    Transaction transactionTransition = new Transaction(_doc);
                    if (!_doc.IsModifiable)
                        transactionTransition.Start("Очистка СПП");

                    // The previews are rebuilt first, so the recolouring below applies to elements
                    // that exist in their current form.
                    RebuildAllCrossSections(GetSelectedCrossSection());
                    alignment?.CrossSections?.ForEach(item => SetOverrideGraphicsCrossSectionRectangle(item, true));
                    SetSectionColor(GetSelectedCrossSection());

                    if (transactionTransition.HasStarted())
                        transactionTransition.Commit();
                }
            }
        }

        #region Выбор текущего СПП

        /// <summary>
        /// Plain accessor for selectedCrossSection; it performs no validation and may return null.
        /// </summary>
        internal CrossSection GetSelectedCrossSection()
        {
            return selectedCrossSection;
        }

        /// <summary>
        /// Central selection routine. It disables the window, stores the section, then either shows
        /// the default panel or rebuilds the previews and copies the section's station, width,
        /// slope and type into the view model. Any exception is swallowed, and the window is always
        /// re-enabled.
        /// </summary>
        internal void SetSelectedCrossSection(CrossSection crossSection)
        {
            try
            {
                UIControlHandler.Window?.Disable();

                selectedCrossSection = crossSection;
                // The view model is told about the new selection before any previews or panels
                // change.
                viewModel?.OnCrossSectionSelected();

                // A null selection is how deselection is expressed; it leads straight back to the
                // default panel.
                if (selectedCrossSection == null)
                    SetUIPanel(defaultPanel);
                else
                {
                    // The profile is regenerated from its own type before rebuilding, so a break
                    // point that maintains its transition reflects its current neighbours.
                    SetDataToCurrentCrossSectionFromUI();

                    Transaction transactionTransition = new Transaction(_doc);
                    if (!_doc.IsModifiable)
                        transactionTransition.Start("Очистка СПП");

                    RebuildAllCrossSections(selectedCrossSection);
                    alignment?.CrossSections?.ForEach(item => SetOverrideGraphicsCrossSectionRectangle(item, true));
                    SetSectionColor(selectedCrossSection);

                    if (transactionTransition.HasStarted())
                        transactionTransition.Commit();

                    // Converts the normalized position into a station for display; 0 is shown when
                    // the alignment or its structure is missing.
                    viewModel.Station = alignment?.Structure?.GetStationByNormalizatedParameter(selectedCrossSection.NormalizedParameter) ?? 0;
                    viewModel.Width = selectedCrossSection.Profile.Width;
                    viewModel.Slope = selectedCrossSection.Profile.Slope;
                    // The profile type is reassigned only when it differs, to avoid setting the
                    // same value again. Family-symbol profiles are matched by symbol id; every
                    // other type is matched by ProfileType.
                    if (!selectedCrossSection.Profile.ProfileType.Equals(viewModel.SelectedProfileType.ProfileType))
                        viewModel.SelectedProfileType = selectedCrossSection.Profile.ProfileType.Equals(ProfileType.FamilySymbolProfile) 
                            ? viewModel?.ProfileTypes?.FirstOrDefault(item => _IsSelected(item))
                            : viewModel?.ProfileTypes?.FirstOrDefault(item => _IsSelectedProfileType(item));
                    // MaintainTransitionShape is copied into the view model only for break-point
                    // profiles and only when the value differs.
                    if (selectedCrossSection.Profile.ProfileType.Equals(ProfileType.BreakPoint) && !selectedCrossSection.Profile.MaintainTransitionShape.Equals(viewModel.MaintainTransitionShape))
                        viewModel.MaintainTransitionShape = selectedCrossSection.Profile.MaintainTransitionShape;

                    // If the cross-sections panel is already open it stays open, and SetUIPanel is
                    // still called so that it recolours the sections. Otherwise the panel for the
                    // selected section is shown.
                    if (UIControlHandler.ViewModel.CurrentModePanel is CrossSectionsPanel)
                        SetUIPanel(UIControlHandler.ViewModel.CurrentModePanel);
                    else
                        SetUIPanel(selectedSectionPanel);
                }
            }
            catch { }
            finally
            {
                UIControlHandler.Window?.Enable();
            }
        }

        /// <summary>
        /// Обновить профиль текущего СПП в соответствии с его типом
        /// </summary>
        private void SetDataToCurrentCrossSectionFromUI()
        {
            // Rebuilds the selected section's profile from its stored width, slope and type. Types
            // not covered by the switch, such as AlignToEdge, keep their profile as it is.
            if (selectedCrossSection == null)
                return;

            CrossProfile? crossProfile = null;

            switch (selectedCrossSection.Profile.ProfileType)
            {
                case ProfileType.CrossSlope:
                    // A cross-slope profile is built from width and slope alone.
                    crossProfile = CrossProfileFactory.CreateCrossSlopeProfile(selectedCrossSection.Profile.Width, selectedCrossSection.Profile.Slope);
                    break;

                case ProfileType.BreakPoint:
                    // When the transition shape is maintained, the profile is derived from the
                    // neighbouring sections. If no profile results, the factory's break-point
                    // profile is used instead.
                    if (selectedCrossSection.Profile.MaintainTransitionShape)
                        crossProfile = CalculateMainTransitionShape(selectedCrossSection.NormalizedParameter, selectedCrossSection.Profile.Width, selectedCrossSection.Profile.Slope);
                    
                    if (crossProfile == null)
                        crossProfile = CrossProfileFactory.CreateBreakPointProfile(selectedCrossSection.Profile.Width, selectedCrossSection.Profile.Slope, selectedCrossSection.Profile.MaintainTransitionShape);
                    break;

                case ProfileType.FamilySymbolProfile:
                    // A family-symbol profile is a clone of the loaded profile with the same
                    // SymbolId, so edits never change the shared entry in CrossProfiles.
                    crossProfile = CrossProfiles?.FirstOrDefault(item => _IsSelected(item)).Clone();
                    break;
            }

            // The profile is left untouched if no replacement was produced.
            if (crossProfile != null)
                selectedCrossSection.Profile = crossProfile;
        }

        #endregion

        #region Главный цикл

        /// <summary>
        /// Runs the whole mode and blocks until MainLoop returns. Everything changed inside the
        /// transaction group, including hiding the alignment and all the previews, is rolled back
        /// at the end.
        /// </summary>
        public void Start()
        {
            // The default width is computed before the panel is shown, so the first view shows 1%
            // of the trajectory length.
            viewModel.DefaultWidth = SetDefaultWidth();
            viewModel.Width = viewModel.DefaultWidth;
            SetUIPanel(defaultPanel);
            alignment = AlignmentStatesManager.ActiveState?.EnvAlignment;

            TransactionGroup transactionGroup = new TransactionGroup(_doc);
            // Failures inside the group are not forced into modal handling.
            transactionGroup.IsFailureHandlingForcedModal = false;

            using (transactionGroup)
            {
                transactionGroup.Start("Расчет СПП");

                // The real alignment element is hidden and its preview removed, so only this
                // mode's previews are visible.
                HideAlignmentElement();
                PreviewShapes.RemoveAlignmentElement(_doc, alignment, false);

                // Elements left over from edit mode are removed before this mode draws its own
                // previews.
                _editMode?.RemoveEditModeElements(alignment);
                Transaction transactionRebuildPreview = new Transaction(_doc);
                if (!_doc.IsModifiable)
                    transactionRebuildPreview.Start("Перестроение предпросмотров");

                // The alignment preview must exist before any pick, because CreateNewCrossSection
                // picks points on _alignmentPreview.
                RebuildAlignmentPreview();
                RebuildAllCrossSections();

                if (transactionRebuildPreview.HasStarted())
                    transactionRebuildPreview.Commit();

                _customKeyboardHandler = new HotkeyBinder();
                // The callback is registered first and then bound to the Delete key.
                _customKeyboardHandler?.Register(RemoveCrossSection);
                _customKeyboardHandler?.Register(new List<Keys> { Keys.Delete });
                // Detaches the shared failure handler from Application.FailuresProcessing, so
                // failures raised during the mode are not passed to it.
                _doc.Application.FailuresProcessing -= FailureEventHandlers.OnFailuresProcessing;

                // Blocks here until the user leaves the mode.
                MainLoop();

                _customKeyboardHandler?.Unregister();

                // The view state is saved just before the rollback and restored right after it, so
                // the user keeps the same view after the rollback.
                ViewNavigator navigator = new ViewNavigator();
                navigator.Save(_uiDoc);

                transactionGroup.RollBack();
                navigator.Restore();
            }
        }

        /// <summary>
        /// Скрыть элемент трассы на открытых видах
        /// </summary>
        private void HideAlignmentElement()
        {
            // Hides the alignment's own element in every open view. When there is no alignment
            // instance, a list containing null is passed instead.
            Transaction transaction = new Transaction(_doc);
            if (!_doc.IsModifiable)
                transaction.Start("Скрытие трассы");

            object alignmentInstance = alignment?.Instance;
            DirectShape alignmentElement = alignmentInstance == null ? null : AlignmentFactory.Element(alignmentInstance);
            _uiDoc?.HideElementsOnOpenedViews(new List<Element> { alignmentElement });

            if (transaction.HasStarted())
                transaction.Commit();
        }

        /// <summary>
        /// Метод перерисовки геометрии трассы в соответствии с данными пользователя в UI
        /// </summary>
        public void RebuildAlignmentPreview()
        {
            // Creates the alignment preview if it is missing or deleted, then adds clones of all
            // trajectory curves to it. Any failure leaves the preview as it was.
            Transaction transaction = new Transaction(_doc);
            if (!_doc.IsModifiable)
                transaction.Start("Создание Alignment-а");

            try
            {
                if (!(_alignmentPreview?.IsValidObject ?? false))
                {
                    // The preview is a generic-model DirectShape marked as a presentation shape.
                    _alignmentPreview = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
                    _alignmentPreview?.SetPresentationType(true);
                }

                // Each trajectory curve item is enumerated as a sequence of curves. Nulls are
                // skipped and clones are used, so the alignment's own curves are not changed.
                var convertedArcs1 = alignment.Structure.TrajectoryCurves.SelectMany(item => item as IEnumerable<Curve>).Where(item => item != null).Select(item => item.Clone()).ToList();

                // The black line style is used when it is available; otherwise the whole preview
                // gets a black projection-line override in open views.
                if (AlignmentSetup.BlackLineStyle.Item2?.IsValidObject ?? false)
                {
                    foreach (Curve curve in convertedArcs1)
                        curve.SetGraphicsStyleId(AlignmentSetup.BlackLineStyle.Item2.Id);
                }
                else
                {
                    OverrideGraphicSettings overrideGraphicSettings = new OverrideGraphicSettings();
                    overrideGraphicSettings.SetProjectionLineColor(AlignmentSetup.BlackColor);
                    _uiDoc?.SetOverrideGraphicsOnOpenedViews(_alignmentPreview, overrideGraphicSettings, false);
                }
                _alignmentPreview?.AppendShape(convertedArcs1.Cast<GeometryObject>().ToList());
            }
            catch { }

            if (transaction.HasStarted())
                transaction.Commit();
        }

        /// <summary>
        /// Метод завершения выполнения режима
        /// </summary>
        public void Stop()
        {
            // Only detaches the key binding and clears the Esc flag. The MainLoop exit and the
            // rollback are handled by Start.
            _customKeyboardHandler?.Unregister();
            UIControlHandler.EscSentProgrammatically = false;
        }

        /// <summary>
        /// Метод правильной установки значений по умолчанию
        /// </summary>
        /// <returns>Значение ширины по умолчанию</returns>
        public double SetDefaultWidth()
        {
            // The default width is 1% of the trajectory length; for example, a length of 250 gives
            // 2.5. It stays 1 when no alignment structure is found. Edit mode's alignment is
            // preferred over the active state's.
            double rawValue = 0.01;
            double value = 1;
            if (_editMode?.GetEnvAlignment()?.Structure != null)
                value = _editMode.GetEnvAlignment().Structure.TrajectoryLength * rawValue;
            else if (AlignmentStatesManager.ActiveState?.EnvAlignment != null)
                value = AlignmentStatesManager.ActiveState.EnvAlignment.Structure.TrajectoryLength * rawValue;
            // The value is converted from internal units to meters and back through the connector;
            // without a connector the value passes through unchanged.
            double displayValue = AlignmentSetup.Connector?.ConvertFromInternalUnits(_doc, value, InternalUnitType.Meters) ?? value;
            value = AlignmentSetup.Connector?.ConvertToInternalUnits(_doc, displayValue, InternalUnitType.Meters) ?? value;
            return value;
        }

        /// <summary>
        /// Метод основного цикла со статическим обработчиком нажатий мыши
        /// </summary>
        public void MainLoop()
        {
            // Each round of the outer loop serves one user action: the inner loop keeps picking
            // until an Esc is signalled by code, and then Operation decides what happens next.
            while (true)
            {
                // Both values are reset each round, so an operation or Esc from the previous round
                // cannot trigger again.
                Operation = CrossSectionModeOperation.None;
                UIControlHandler.EscSentProgrammatically = false;

                do
                {
                    try
                    {
                        // In cross-sections panel mode, the selected profile is cached once and
                        // the user picks in the background. Otherwise pending panel edits are
                        // settled and a section is picked.
                        if (isCrossSectionsPanelShown)
                        {
                            if (_backGroundProccessStore == null)
                                _CacheCrossSectionParameters();
                            BackgroundPickObject();
                        }
                        else
                            _ProcessWarningCrossSectionParameters(); //Если режим редактирования
                    }
                    catch (Exception)
                    { 
                        // A failed pick in panel mode retries without deselecting. In normal mode,
                        // an exception, such as a cancelled PickObject, clears the selection.
                        if (isCrossSectionsPanelShown)
                            continue;
                        ResetSelection();
                    }
                }
                while (!UIControlHandler.EscSentProgrammatically);

                // The flag is cleared before the operation runs, so that operation's own picks are
                // not ended at once.
                UIControlHandler.EscSentProgrammatically = false;

                // Only AddNewCrossSection continues the loop; any other Operation, including None,
                // ends the mode.
                switch (Operation)
                {
                    case CrossSectionModeOperation.AddNewCrossSection:
                        CreateNewCrossSection();
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Кешировать изменения СПП при изменениии типоразмера
        /// </summary>
        private void _CacheCrossSectionParameters()
        {
            // Stores the profile and its position only the first time, so repeated background
            // picks still keep the state from before the first edit.
            if (_backGroundProccessStore == null)
            {
                _backGroundProccessStore = GetSelectedCrossSection().Profile.Clone();
                _normalizedParameterGoBack = GetSelectedCrossSection().NormalizedParameter;
            }
        }

        /// <summary>
        /// Обработать изменения СПП, заданные пользователем
        /// </summary>
        private void _ProcessWarningCrossSectionParameters()
        {
            // Runs when background picking has ended with a cached profile. With
            // applyToPreviousState, the edit becomes a new alignment state and the cached original
            // is written into the previous state. Without it, the cached profile is restored on
            // the current section.
            if (_backGroundProccessStore != null)
            {
                try
                {
                    UIControlHandler.Window?.Disable();

                    if (applyToPreviousState)
                    {
                        // The alignment is cloned first, so the state being added holds the edited
                        // profile and the previous state can still be changed below.
                        EnvAlignment templateAlignment1 = alignment.Clone();
                        AlignmentStatesManager.Add(_doc, new AlignmentState(templateAlignment1, AlignmentGeometryOperations.EditCrossSectionProfile));
                        alignment = templateAlignment1;
                        // Sections are matched by normalized parameter rounded to 9 decimals. For
                        // example, 0.4999999999 and 0.5000000001 both round to 0.5, so tiny
                        // floating-point differences between clones still match.
                        selectedCrossSection = alignment?.CrossSections?.FirstOrDefault(item => System.Math.Round(item.NormalizedParameter, 9).Equals(System.Math.Round(selectedCrossSection.NormalizedParameter, 9)));
                        SetSelectedCrossSection(selectedCrossSection);
                        // The earlier state has its profile at the cached position replaced by the
                        // pre-edit copy, so undoing returns to the profile as it was before the
                        // edit.
                        CrossSection previousCrossSection = AlignmentStatesManager.GetPreviousState()?.EnvAlignment?.CrossSections?.FirstOrDefault(item => System.Math.Round(item.NormalizedParameter, 9).Equals(System.Math.Round(_normalizedParameterGoBack, 9)));
                        if (previousCrossSection is not null)
                            previousCrossSection.Profile = _backGroundProccessStore.Clone();
                    }
                    else
                    {
                        // Without applyToPreviousState, the edit is discarded: the section at the
                        // cached position gets the pre-edit profile back, all sections are
                        // rebuilt, and the section is selected again.
                        CrossSection crossSection1 = alignment?.CrossSections?.FirstOrDefault(item => System.Math.Round(item.NormalizedParameter, 9).Equals(System.Math.Round(_normalizedParameterGoBack, 9)));
                        if (crossSection1 != null && _backGroundProccessStore != null)
                        {
                            crossSection1.Profile = _backGroundProccessStore.Clone();
                            RebuildAllCrossSections();
                            SetSelectedCrossSection(crossSection1);
                        }
                    }
                }
                catch (Exception) { }
                finally
                {
                    UIControlHandler.Window?.Enable();
                }
            }

            // Clearing these values here means the next panel session caches a fresh profile.
            _backGroundProccessStore = null;
            applyToPreviousState = false;
            _uiDoc?.SetGraphicalView();

            // Blocks until the user picks an element the selection filter accepts, using the
            // alignment and the current section. A cancel throws into MainLoop's handler.
            Element pickedElement = _doc.GetElement(_uiDoc.Selection.PickObject
                (ObjectType.Element, new CrossSectionsSelectionFilter(alignment, GetSelectedCrossSection()), LocalizationHelper.GetUserMessageByKey($"{System.Reflection.MethodBase.GetCurrentMethod()?.Name}_1")));

            // The picked element is mapped back to its section by element equality; with no match
            // the result is null and the selection is cleared.
            CrossSection? prevCrossSection1 = alignment?.CrossSections
                ?.FirstOrDefault(item => item.Element.Equals(pickedElement));

            SetSelectedCrossSection(prevCrossSection1);
        }

        #endregion 

        #region Выбор типоразмера из подложки

        public void BackgroundPickObject()
        {
            // A selected section with a profile is required; otherwise nothing happens.
            if (selectedCrossSection?.Profile == null)
                return;

            var backGroundHelper = new AlignmentSolidBuilder(_doc, alignment, selectedCrossSection);
            // The builder runs the user's background pick; its Element and Edge are then checked.
            backGroundHelper.BackGroundPickObject();

            // Stops when nothing valid was picked, or when a host object was picked without an
            // edge.
            if (!(backGroundHelper.Element?.IsValidObject ?? false) || (backGroundHelper.Element is HostObject && backGroundHelper.Edge == null))
                return;

            // Only align-to-edge profiles are recalculated from the picked object here.
            if (selectedCrossSection.Profile.ProfileType.Equals(ProfileType.AlignToEdge))
            {
                var opResuilt = backGroundHelper.BackGroundPickObject(out CrossProfile newCrossProfile);
                // On failure, a warning is shown with the window disabled. The profile is then
                // reset from the view model's backup and the section is selected again to redraw
                // it.
                if (opResuilt.Equals(OperationResuilt.Failed))
                {
                    UIControlHandler.Window?.Disable();

                    new TaskDialog(LocalizationHelper.GetUserMessageByKey("FailedCalculation"))
                    {
                        TitleAutoPrefix = false,
                        MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                        MainContent = LocalizationHelper.GetUserMessageByKey($"{System.Reflection.MethodBase.GetCurrentMethod()?.Name}_0")
                    }.Show();

                    UIControlHandler.Window?.Enable();

                    selectedCrossSection.Profile = viewModel.CrossProfileBackup.Clone();

                    SetSelectedCrossSection(selectedCrossSection);
                }
                else if (opResuilt.Equals(OperationResuilt.Successed) && newCrossProfile != null)
                {
                    // On success, the new profile replaces the old one and selecting the section
                    // again rebuilds its previews.
                    selectedCrossSection.Profile = newCrossProfile;
                    SetSelectedCrossSection(selectedCrossSection);
                }
            }
        }

        #endregion

        /// <summary>
        /// Метод сброса выбора текущего СПП и удаления предпросмотров
        /// </summary>
        public void ResetSelection()
        {
            // Deselecting first returns to the default panel and tells the view model about it.
            SetSelectedCrossSection(null);

            if (alignment == null)
                return;

            Transaction transaction = new Transaction(_doc);
            if (!_doc.IsModifiable)
                transaction.Start("Перестроение предпросмотров");

            // Both shared previews are deleted only if they still exist;
            // SetupPreviewCrossSectionGeometry creates them again when needed.
            if (_baseGeometryPreview?.IsValidObject == true)
                _doc?.Delete(_baseGeometryPreview.Id);

            if (_cutGeometryPreview?.IsValidObject == true)
                _doc?.Delete(_cutGeometryPreview.Id);

            // Every outline returns to full-strength orange-red.
            alignment?.CrossSections?.ForEach(crossSection => SetOverrideGraphicsCrossSectionRectangle(crossSection, false));

            if (transaction.HasStarted())
                transaction.Commit();
        }

        #region Методы задания и подтверждения выделения СПП

        /// <summary>
        /// Colours the outline of the given section in every open view: magenta while the
        /// cross-sections panel is shown, blue otherwise. Halftone is always turned off, so this
        /// colour wins over the grey set by SetOverrideGraphicsCrossSectionRectangle.
        /// </summary>
        internal void SetSectionColor(CrossSection crossSection)
        {
            if (!(crossSection?.Element?.IsValidObject ?? false))
                return;

            Transaction transaction = new Transaction(_doc);
            if (!_doc.IsModifiable)
                transaction.Start("Перестроение предпросмотров");

            try
            {
                OverrideGraphicSettings overrideGraphicSettings = new OverrideGraphicSettings();
                Color color = isCrossSectionsPanelShown ? AlignmentSetup.MagentaColor : AlignmentSetup.BlueColor;
                overrideGraphicSettings.SetProjectionLineColor(color);
                overrideGraphicSettings.SetHalftone(false);
                _uiDoc?.SetOverrideGraphicsOnOpenedViews(crossSection.Element, overrideGraphicSettings, false);
            }
            catch { }

            if (transaction.HasStarted())
                transaction.Commit();
        }

        /// <summary>
        /// Gives a section outline its base orange-red colour in open views; isGrey only switches
        /// halftone. Sections without a valid element are skipped.
        /// </summary>
        private void SetOverrideGraphicsCrossSectionRectangle(CrossSection crossSection, bool isGrey)
        {
            if (!(crossSection?.Element?.IsValidObject ?? false))
                return;

            Transaction transaction = new Transaction(_doc);
            if (!_doc.IsModifiable)
                transaction.Start("Перестроение предпросмотров");

            try
            {
                OverrideGraphicSettings overrideGraphicSettings = new OverrideGraphicSettings();
                overrideGraphicSettings.SetProjectionLineColor(AlignmentSetup.OrangeRedColor);
                overrideGraphicSettings.SetHalftone(isGrey);
                _uiDoc?.SetOverrideGraphicsOnOpenedViews(crossSection.Element, overrideGraphicSettings, false);
            }
            catch { }

            if (transaction.HasStarted())
                transaction.Commit();
        }

        #endregion

        #region Методы добавления и удаления СПП

        /// <summary>
        /// Метод добавления СПП в трассу
        /// </summary>
        public void CreateNewCrossSection()
        {
            // The window is disabled and the prompt text is changed for the duration of the pick;
            // both are restored in finally whatever the outcome.
            try
            {
                UIControlHandler.Window?.Disable();
                defaultPanel?.SetMainText(false);
                _uiDoc?.SetGraphicalView();

                // The user picks a point on the alignment preview; the filter is built from
                // _alignmentPreview.
                XYZ pickedPoint = _uiDoc?.Selection?.PickObject
                        (ObjectType.PointOnElement, new AlignmentSectionSelectionFilter(_alignmentPreview), LocalizationHelper.GetUserMessageByKey($"{System.Reflection.MethodBase.GetCurrentMethod()?.Name}_0")).GlobalPoint;
                // If there is no alignment structure, the parameter falls back to 0, the start of
                // the alignment.
                double normalizedParameter = alignment?.Structure?.GetNormalizedParameterByTrajectory(pickedPoint) ?? 0;

                #region Обработка краев

                // Picks within 1% of either end snap to the end. For example, 0.004 becomes 0 and
                // 0.995 becomes 1. The duplicate check below runs after this snap, so a snapped
                // section cannot coincide with an existing end section.
                double rawValue = 0.01;
                if (normalizedParameter < rawValue)
                    normalizedParameter = 0;
                else if (1 - normalizedParameter < rawValue)
                    normalizedParameter = 1;

                #endregion

                // A section already at the same rounded parameter blocks the add. The thrown
                // exception only ends the method through the catch below, after the dialog has
                // been shown.
                if (alignment.CrossSections.Any(item => System.Math.Round(item.NormalizedParameter, 9).Equals(System.Math.Round(normalizedParameter, 9))))
                {
                    UIControlHandler.Window?.Disable();
                    TaskDialog.Show(LocalizationHelper.GetUserMessageByKey("FailedCalculation"), LocalizationHelper.GetUserMessageByKey($"{System.Reflection.MethodBase.GetCurrentMethod()?.Name}_1"));
                    UIControlHandler.Window?.Enable();
                    throw new Exception();
                }

                // The transition calculation runs only to get a width and slope fitted to the
                // neighbours; the resulting section is a cross-slope profile made from those two
                // values.
                CrossProfile brakePoint = CalculateMainTransitionShape(normalizedParameter, viewModel.Width, viewModel.Slope);
                CrossProfile crossProfile = CrossProfileFactory.CreateCrossSlopeProfile(brakePoint.Width, brakePoint.Slope);

                CrossSection crossSection = new(normalizedParameter, crossProfile);

                // The section is added to a clone that becomes a new alignment state, so the add
                // can be undone as one step.
                EnvAlignment templateAlignment = alignment.Clone();
                templateAlignment.CrossSections.Add(crossSection);
                AlignmentStatesManager.Add(_doc, new AlignmentState(templateAlignment, AlignmentGeometryOperations.AddNewCrossSection));
                alignment = templateAlignment;
                // The new section is looked up again by rounded parameter in the new alignment and
                // selected, which draws its previews.
                SetSelectedCrossSection(alignment?.CrossSections?.FirstOrDefault(item => System.Math.Round(item.NormalizedParameter, 9).Equals(System.Math.Round(crossSection.NormalizedParameter, 9))));
            }
            catch (Exception) { }
            finally
            {
                // Restores the prompt text and the window in every case, including the duplicate
                // exit and a cancelled pick.
                defaultPanel?.SetMainText(true);
                UIControlHandler.Window?.Enable();
            }
        }

        /// <summary>
        /// Метод расчета профиля для уширения (магистральный переход)
        /// </summary>
        /// <param name="normalizedParameter">Нормированный параметр местоположения перехода</param>
        /// <param name="width">Задуманная ширина, м</param>
        /// <param name="slope">Задуманный откос, д.е.</param>
        /// <returns>Вычисленный профиль</returns>
        public CrossProfile CalculateMainTransitionShape(double normalizedParameter, double width, double slope)
        {
            #region Создание профиля

            CurveLoop? breakPointCurveLoop = null;

            // Neighbours are found in parameter order. A section exactly at the parameter is
            // neither neighbour, so a section compared with its own position is skipped.
            var profiles = alignment.CrossSections.OrderBy(item => item.NormalizedParameter);
            CrossSection? leftNeighbour = profiles.LastOrDefault(item => item.NormalizedParameter < normalizedParameter);
            CrossSection? rightNeighbour = profiles.FirstOrDefault(item => item.NormalizedParameter > normalizedParameter);

            // With sections on both sides, the loop comes from the transition shape between them.
            // Its projected width replaces the given width and the slope becomes 0. If the shape
            // is empty, the given width and slope are kept.
            if (leftNeighbour != null && rightNeighbour != null)
            {
                AlignmentSectionBuilder alignToEdgeHelper = new AlignmentSectionBuilder(alignment, true);

                breakPointCurveLoop = alignToEdgeHelper.CreateTransitionShape(alignment, leftNeighbour, rightNeighbour, normalizedParameter);
                if (breakPointCurveLoop?.Any() == true)
                {
                    width = breakPointCurveLoop.GetProjectionWidth();
                    slope = 0;
                }
            }
            else if (leftNeighbour != null)
            {
                // With a neighbour on one side only, that neighbour's width, slope and a copy of
                // its loop are taken as they are. For example, a pick at 0.1 with the nearest
                // section at 0.2 copies the profile from 0.2.
                width = leftNeighbour.Profile.Width;
                slope = leftNeighbour.Profile.Slope;
                breakPointCurveLoop = CurveLoop.CreateViaCopy(leftNeighbour.Profile.ProfileLoop);
            }
            else if (rightNeighbour != null)
            {
                width = rightNeighbour.Profile.Width;
                slope = rightNeighbour.Profile.Slope;
                breakPointCurveLoop = CurveLoop.CreateViaCopy(rightNeighbour.Profile.ProfileLoop);
            }

            #endregion 

            // The width is clamped to the range from SlopeTolerance to MaxProfileWidth, so a zero
            // width from an empty neighbourhood still gives a usable profile.
            if (width < viewModel.SlopeTolerance)
                width = viewModel.SlopeTolerance;

            if (width > GeometrySettings.MaxProfileWidth)
                width = GeometrySettings.MaxProfileWidth;

            CrossProfile resuiltProfile = null!;
            // With no loop at all (no neighbours), the factory builds the profile. Otherwise the
            // profile is assembled around the derived loop; both kinds are break points that keep
            // MaintainTransitionShape set.
            if (breakPointCurveLoop == null)
                resuiltProfile = CrossProfileFactory.CreateBreakPointProfile(width, slope, true);
            else
                resuiltProfile = new CrossProfile()
                {
                    Width = width,
                    Slope = slope,
                    ProfileLoop = breakPointCurveLoop,
                    ProfileType = ProfileType.BreakPoint,
                    SymbolId = null,
                    IsDefaultProfile = true,
                    MaintainTransitionShape = true,
                    AlignToEdgeSettings = new AlignToEdgeSettings()
                };

            // The result is never null: one of the two branches above always assigns it.
            return resuiltProfile;
        }

        /// <summary>
        /// Обновить всю геометрию СПП
        /// </summary>
        /// <param name="selectedCrossSection">Выбранный в данный момент СПП</param>
        public void RebuildAllCrossSections(CrossSection selectedCrossSection = null)
        {
            // Returns at once when there are no sections, so an empty alignment opens no
            // transaction.
            if (!alignment.CrossSections.Any()) return;
            Transaction transaction = new Transaction(_doc);
            if (!_doc.IsModifiable)
                transaction.Start("Перестроение профилей СПП");
            
            // Break points that keep their transition are recalculated in list order, so each one
            // uses whatever profiles its neighbours hold at that moment.
            foreach (var crosssection in alignment.CrossSections)
            {
                if (crosssection.Profile.ProfileType.Equals(ProfileType.BreakPoint) && crosssection.Profile.MaintainTransitionShape)
                    crosssection.Profile = CalculateMainTransitionShape(crosssection.NormalizedParameter, crosssection.Profile.Width, crosssection.Profile.Slope);
                // Only the section whose parameter equals the given one exactly gets the
                // surrounding rectangle; with null, no section gets it.
                RebuildCrossSection(crosssection, crosssection.NormalizedParameter.Equals(selectedCrossSection?.NormalizedParameter));
            }

            if (transaction.HasStarted())
                transaction.Commit();
        }

        /// <summary>
        /// Метод перестройки текущего СПП
        /// </summary>
        /// <param name="crossSection">Текущий СПП</param>
        /// <param name="updateCrossSectionRectangle">Нужно ли обновлять "прямоугольник" СПП (который "охватывает" профиль и показывает текущее местоположение профиля)</param>
        public void RebuildCrossSection(CrossSection crossSection, bool updateCrossSectionRectangle)
        {
            // If the parameter cannot be placed on the centreline, the section is skipped and not
            // drawn.
            XYZ? pointOnCenterline = alignment?.Structure?.GetPointByNormalizatedParameter(crossSection.NormalizedParameter, out TrajectoryCurve trajectoryCurveToReturn);
            if (pointOnCenterline == null)
                return;

            // Align-to-edge profiles are recalculated at the current station before drawing.
            GetProfileParameterOnAlignmentCenterline1(crossSection);

            Transaction transaction = new Transaction(_doc);
            if (!_doc.IsModifiable)
                transaction.Start("Перестроение предпросмотра СПП");

            try
            {
                // The profile loop, defined around the origin, is moved to the centreline point.
                CurveLoop curveLoop = CurveLoop.CreateViaTransform(crossSection.Profile.ProfileLoop, Transform.CreateTranslation(pointOnCenterline));

                XYZ direction = alignment.Structure.GetDirectionAtNormalizedParameter(crossSection.NormalizedParameter);
                // Twice the angle of the chord from direction to BasisY equals the tangent angle
                // minus 90 degrees, which turns the profile's Y axis onto a horizontal unit
                // tangent. For example, direction (1,0) gives 2·atan2(1,−1) = 270°, and direction
                // (0,1) gives 0.
                var agl = System.Math.Atan2(XYZ.BasisY.Y - direction.Y, XYZ.BasisY.X - direction.X) * 2;
                curveLoop = CurveLoop.CreateViaTransform(curveLoop, Transform.CreateRotationAtPoint(XYZ.BasisZ, agl, pointOnCenterline));

                List<GeometryObject> geometryObjects = new();

                var color = AlignmentSetup.OrangeRedColor;

                try
                {
                    geometryObjects = new List<GeometryObject>();
                    geometryObjects.AddRange(curveLoop.Select(item => item as GeometryObject));

                    XYZ pointInWorld = pointOnCenterline;
                    // A centre marker is created with the orange-red line style when it is valid;
                    // if CreatePoint returns null, a plain Point is created instead.
                    var point = pointInWorld.CreatePoint((AlignmentSetup.OrangeRedLineStyle.Item2?.IsValidObject ?? false) ? AlignmentSetup.OrangeRedLineStyle.Item2.Id : ElementId.InvalidElementId, _nk);

                    if (point == null) point = Point.Create(pointInWorld);

                    geometryObjects.Add(point);
                    // A missing or deleted section element is created again as a named
                    // presentation DirectShape; an existing element is reused.
                    if (!(crossSection.Element?.IsValidObject ?? false))
                    {
                        crossSection.Element = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
                        crossSection.Element.Name = LocalizationHelper.GetUserMessageByKey($"{System.Reflection.MethodBase.GetCurrentMethod()?.Name}_1");
                        crossSection.Element?.SetPresentationType(true);
                    }

                    OverrideGraphicSettings overrideGraphicSettings = new OverrideGraphicSettings();
                    overrideGraphicSettings.SetProjectionLineColor(color);
                    _uiDoc?.SetOverrideGraphicsOnOpenedViews(crossSection.Element, overrideGraphicSettings, false);

                    // Null geometry is removed, and shapes are added only when something remains.
                    geometryObjects = geometryObjects.Where(item => item != null).ToList();
                    if (geometryObjects.Any())
                        crossSection.Element?.AppendShape(geometryObjects);
                }
                catch (Exception) { }

                // The rectangle preview uses the same point and angle as the profile, so both line
                // up.
                if (updateCrossSectionRectangle)
                    SetupPreviewCrossSectionGeometry(crossSection, pointOnCenterline, agl);
            }
            catch (Exception) { }

            if (transaction.HasStarted())
                transaction.Commit();
        }

        /// <summary>
        /// Recalculates an align-to-edge profile at the section's station from its reference edge
        /// loop, width and elevation offset. Both edge collections must be non-empty. A null result
        /// or any exception keeps the current profile.
        /// </summary>
        private void GetProfileParameterOnAlignmentCenterline1(CrossSection crossSection)
        {
            try
            {
                if (crossSection.Profile.ProfileType.Equals(ProfileType.AlignToEdge))
                    if (crossSection.Profile.AlignToEdgeSettings?.ReferenceEdgeLoop?.Any() == true
             && crossSection.Profile.AlignToEdgeSettings?.CutterEdges?.Any() == true)
                    {
                        double profileParameter = alignment.Structure.GetStationByNormalizatedParameter(crossSection.NormalizedParameter);
                        var backGroundHelper = new AlignmentSolidBuilder(_doc, alignment, crossSection);
                        var alignToEdgeProfile = backGroundHelper.GetAlignToEdgeProfile(crossSection.Profile.AlignToEdgeSettings.ReferenceEdgeLoop, crossSection.Profile.Width, profileParameter, crossSection.Profile.AlignToEdgeSettings.OffsetFromAlignmentElevation);
                        if (alignToEdgeProfile != null)
                            crossSection.Profile = alignToEdgeProfile;
                    }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Метод перерисовки геометрии СПП
        /// </summary>
        /// <param name="crossSection">СПП</param>
        /// <param name="point">Точка на оси трассы, куда перенести профиль</param>
        /// <param name="angl">Угол поворота профиля</param>
        private void SetupPreviewCrossSectionGeometry(CrossSection crossSection, XYZ point, double angl)
        {
            // Draws the shared previews for one section. It needs a profile loop; without one
            // nothing is drawn.
            if (crossSection?.Profile?.ProfileLoop == null)
                return;

            List<GeometryObject> geometryObjects = new();

            // The rectangle is skipped only for align-to-edge profiles while the cross-sections
            // panel is shown.
            if (!crossSection.Profile.ProfileType.Equals(ProfileType.AlignToEdge) || !isCrossSectionsPanelShown)
            {
                // The rectangle is built from the bounding box of the tessellated profile, widened
                // by half the box diagonal in X and Z. For example, X from −2 to 2 and Z from 0 to
                // 3 give a diagonal of 5, so the rectangle spans X −4.5 to 4.5 and Z −2.5 to 5.5.
                List<XYZ> points = crossSection.Profile.ProfileLoop.SelectMany(item => item.Tessellate()).ToList();
                XYZ bb_min = new XYZ(points.Min(item => item.X), points.Min(item => item.Y), points.Min(item => item.Z));
                XYZ bb_max = new XYZ(points.Max(item => item.X), points.Max(item => item.Y), points.Max(item => item.Z));
                double gabMax = bb_max.Subtract(bb_min).GetLength();
                double mod = 0.5;
                bb_min = bb_min.Subtract(XYZ.BasisZ * gabMax * mod);
                bb_max = bb_max.Add(XYZ.BasisZ * gabMax * mod);
                bb_min = bb_min.Subtract(XYZ.BasisX * gabMax * mod);
                bb_max = bb_max.Add(XYZ.BasisX * gabMax * mod);
                // Corners go in order around the rectangle in the XZ plane: minimum, top-left,
                // maximum, bottom-right.
                points = new() { bb_min, new XYZ(bb_min.X, 0, bb_max.Z), bb_max, new XYZ(bb_max.X, 0, bb_min.Z), };

                List<Curve> curves = new();
                for (int i = 0; i < points.Count; i++)
                {
                    // The last corner closes back to the first. Edges shorter than
                    // ShortCurveTolerance are dropped; if that leaves an open set,
                    // CurveLoop.Create throws, the exception is caught, and no rectangle is drawn.
                    int next = i.Equals(points.Count - 1) ? 0 : i + 1;
                    if (points[i].DistanceTo(points[next]) >= GeometrySettings.ShortCurveTolerance)
                        curves.Add(Line.CreateBound(points[i], points[next]));
                }

                CurveLoop curveLoop = null!;
                if (curves.Any())
                {
                    try
                    {
                        // The rectangle gets the same move and rotation as the profile in
                        // RebuildCrossSection.
                        curveLoop = CurveLoop.Create(curves);
                        curveLoop = CurveLoop.CreateViaTransform(curveLoop, Transform.CreateTranslation(point));
                        curveLoop = CurveLoop.CreateViaTransform(curveLoop, Transform.CreateRotationAtPoint(XYZ.BasisZ, angl, point));
                    }
                    catch { }
                }
                if (curveLoop != null)
                {
                    var convertedArcs1 = curveLoop.Select(item => item.Clone()).ToList();
                    if (AlignmentSetup.BlueLineStyle.Item2?.IsValidObject ?? false)
                    {
                        foreach (Curve curve in convertedArcs1)
                            curve.SetGraphicsStyleId(AlignmentSetup.BlueLineStyle.Item2.Id);
                    }

                    geometryObjects.AddRange(convertedArcs1);

                    {
                        try
                        {
                            // A face made from each edge's start point fills the rectangle; it is
                            // kept only when the helper returns a Solid.
                            GeometryObject solid1 = GeometryHelpers2.CreateTessellatedFace(curveLoop.Select(item => item.GetEndPoint(0)).ToList(), null);
                            if (solid1 is Solid)
                                geometryObjects.Add(solid1);
                        }
                        catch { }
                    }
                }
            }

            List<GeometryObject> greenObjects = new();

            // For align-to-edge profiles with cutter edges, the difference solid between the
            // profile and the alignment goes to the red cut preview.
            if (crossSection?.Profile?.AlignToEdgeSettings?.CutterEdges?.Any() == true && crossSection.Profile.ProfileType.Equals(ProfileType.AlignToEdge))
            {
                Solid difOrigin = new AlignmentSolidBuilder(_doc, alignment, crossSection).GetDifferenceBetweenProfileAndAlignment(crossSection.Profile.AlignToEdgeSettings.CutterEdges, crossSection.NormalizedParameter);
                if (difOrigin != null)
                    greenObjects.Add(difOrigin);
            }

            Transaction transaction = new Transaction(_doc);
            if (!_doc.IsModifiable)
                transaction.Start("Перестроение предпросмотров");

            try
            {
                // Both previews are created on demand and reused afterwards; only Solid objects
                // are added to them.
                if (!(_baseGeometryPreview?.IsValidObject ?? false))
                {
                    _baseGeometryPreview = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
                    _baseGeometryPreview?.SetPresentationType(true);
                }

                {
                    OverrideGraphicSettings overrideGraphicSettings = new OverrideGraphicSettings();
                    // The blue fill, with surface transparency 95, is applied only when the
                    // drawing fill pattern is valid; otherwise an empty override is set.
                    if (AlignmentSetup.DrawingFillPattern?.IsValidObject ?? false)
                    {
                        overrideGraphicSettings.SetSurfaceForegroundPatternColor(AlignmentSetup.BlueColor);
                        overrideGraphicSettings.SetSurfaceBackgroundPatternColor(AlignmentSetup.BlueColor);
                        overrideGraphicSettings.SetCutForegroundPatternId(AlignmentSetup.DrawingFillPattern.Id);
                        overrideGraphicSettings.SetSurfaceBackgroundPatternId(AlignmentSetup.DrawingFillPattern.Id);
                        overrideGraphicSettings.SetSurfaceTransparency(95);
                    }
                    _uiDoc?.SetOverrideGraphicsOnOpenedViews(_baseGeometryPreview, overrideGraphicSettings, false);
                }

                _baseGeometryPreview?.AppendShape(geometryObjects.Where(item => item is Solid).ToList());
                {
                    if (!(_cutGeometryPreview?.IsValidObject ?? false))
                    {
                        _cutGeometryPreview = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
                        _cutGeometryPreview?.SetPresentationType(true);
                    }

                    {
                        OverrideGraphicSettings overrideGraphicSettings = new OverrideGraphicSettings();
                        if (AlignmentSetup.DrawingFillPattern?.IsValidObject ?? false)
                        {
                            overrideGraphicSettings.SetSurfaceForegroundPatternColor(AlignmentSetup.BrightRedColor);
                            overrideGraphicSettings.SetSurfaceBackgroundPatternColor(AlignmentSetup.BrightRedColor);
                            overrideGraphicSettings.SetCutForegroundPatternId(AlignmentSetup.DrawingFillPattern.Id);
                            overrideGraphicSettings.SetSurfaceBackgroundPatternId(AlignmentSetup.DrawingFillPattern.Id);
                            // The cut preview uses bright red at transparency 65, so it is more
                            // opaque than the blue base fill.
                            overrideGraphicSettings.SetSurfaceTransparency(65);
                        }
                        _uiDoc?.SetOverrideGraphicsOnOpenedViews(_cutGeometryPreview, overrideGraphicSettings, false);
                    }

                    _cutGeometryPreview?.AppendShape(greenObjects.Where(item => item is Solid).ToList());
                }

            }
            catch { }

            if (transaction.HasStarted())
                transaction.Commit();
        }

        /// <summary>
        /// Matches a UI profile type to the selected section by family symbol id.
        /// </summary>
        private bool _IsSelected(CrossSectionProfileType crossSectionProfileType)
        {
            return crossSectionProfileType.FamilySymbolId.Equals(selectedCrossSection.Profile.SymbolId);
        }

        /// <summary>
        /// Matches a UI profile type to the selected section by ProfileType alone; it is used for
        /// types that are not family symbols.
        /// </summary>
        private bool _IsSelectedProfileType(CrossSectionProfileType crossSectionProfileType)
        {
            return crossSectionProfileType.ProfileType.Equals(selectedCrossSection.Profile.ProfileType);
        }

        /// <summary>
        /// Matches a loaded profile only when it is a family-symbol profile and its SymbolId equals
        /// the selected section's.
        /// </summary>
        private bool _IsSelected(CrossProfile crossSectionProfile)
        {
            return crossSectionProfile.ProfileType.Equals(ProfileType.FamilySymbolProfile) && crossSectionProfile.SymbolId.Equals(selectedCrossSection.Profile.SymbolId);
        }

        /// <summary>
        /// Метод удаления текущего СПП
        /// </summary>
        public void RemoveCrossSection()
        {
            // Runs only when a selected section with a live element exists, so pressing Delete
            // with nothing selected does nothing.
            if (!(GetSelectedCrossSection()?.Element?.IsValidObject ?? false))
                return;

            try
            {
                UIControlHandler.Window?.Disable();

                EnvAlignment? templateAlignment1 = alignment?.Clone();
                // The section to remove is found in the clone by rounded parameter, so the current
                // alignment stays unchanged in the earlier state.
                CrossSection? crossSection = templateAlignment1?.CrossSections?.FirstOrDefault(item => System.Math.Round(item.NormalizedParameter, 9).Equals(System.Math.Round(GetSelectedCrossSection().NormalizedParameter, 9)));

                // Returning here still runs finally but skips the CancelSelection call at the end.
                if (crossSection == null)
                    return;
                templateAlignment1.CrossSections?.Remove(crossSection);
                // The clone without the section becomes a new state, so removal can be undone as
                // one step.
                AlignmentStatesManager.Add(_doc, new AlignmentState(templateAlignment1, AlignmentGeometryOperations.RemoveCrossSection));
                
                alignment = templateAlignment1;

                Transaction transactionBase = new Transaction(_doc);
                if (!_doc.IsModifiable)
                    transactionBase.Start("Удаление геометрии СПП");

                // The section's preview element is deleted in its own transaction when none is
                // already open.
                _doc?.Delete(new List<ElementId> { crossSection.Element.Id });

                if (transactionBase.HasStarted())
                    transactionBase.Commit();

                // Deselects, clears the shared previews and restores full-strength outlines.
                ResetSelection();
            }
            catch (Exception) { }
            finally
            {
                UIControlHandler.Window?.Enable();
            }

            // Runs after a removal, or after an exception caught above, but not after the early
            // return.
            WindowTools.CancelSelection(false);
        }

        #endregion
    }
}
