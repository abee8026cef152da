/*
 * Hosts the Revit-side editing window for a topography surface or toposolid and connects its WPF
 * controls to the shared plugin state in PluginSettings, EditingSettings, EditModeManager,
 * SelectionProvider and GridBuilder. The constructor builds the edit-mode panels, takes the
 * invert-region check box from the selection-region panel, loads the grid values and shows the
 * window. Grid step and rotation input is checked, stored in EditingSettings.GridSettings and
 * rebuilt through GridBuilder, except while selection-region mode is active. Region, edit-mode,
 * apply, OK and cancel buttons flip shared flags and raise external events. Closing is allowed
 * only when PrimaryWindowSettings.AllowClosingWindow is true, and then the plugin state is torn
 * down.
 */
using ModifyTopographyEntities = ModifyTopography.Common.Entities.ModifyTopographyEntities;
#region Namespaces

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using ModifyTopography.Builders;
using ModifyTopography.Common;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Entities.StateController;
using ModifyTopography.Common.Settings;
using ModifyTopography.EditModes;
using ModifyTopography.EditModes.MeshControlEditMode;
using ModifyTopography.Extensions;
using ModifyTopography.Handlers.ExternalEvents.ApplicationHandlers;
using ModifyTopography.Handlers.ExternalEvents.EditModeHandlers;
using ModifyTopography.Others;
using ModifyTopography.Selection;
using ModifyTopography.SelectionRegion;
using ModifyTopography.UI.Controls.EditModeButtons;
using ModifyTopography.UI.Controls.UndoRedoControls;
using ModifyTopography.UI.EditModePanels;
using ModifyTopography.UI.Tools;
using ModifyTopography.Updaters;
using ModifyTopography.Visual;
using MultiLan;
using VelveRa.SelectionRegionProviderNS;
using ShortcutManager.ShortcutOrganiserNS;
using UIFrameworkServices;
using TextBox = System.Windows.Controls.TextBox;
#endregion

namespace ModifyTopography.UI.Windows.Primary
{
    /// <summary>
    /// Логика взаимодействия для PrimaryWindow.xaml
    /// </summary>
    public partial class PrimaryWindow : Window
    {
        #region Поля и свойства.

        #region Элементы управления.

        /// <summary>
        /// Filled once in the constructor with the grid, edit-mode and apply/undo controls; this
        /// class never reads it afterwards.
        /// </summary>
        public List<FrameworkElement> Controls = new List<FrameworkElement>();

        #endregion
        /// <summary>
        /// Not declared in this window's XAML: the constructor takes it from the
        /// SelectionRegionPanel. It is null until then, and SetDefaultGridDataInWindow, the
        /// skip-region handler and the apply handler all dereference it.
        /// </summary>
        public CheckBox checkBoxInvertRegion = null;

        #endregion

        #region Обработчики событий.

        #region Главное окно.

        /// <summary>
        /// The order matters: named controls exist only after InitializeComponent, and
        /// checkBoxInvertRegion must be set before SetDefaultGridDataInWindow resets it. The
        /// constructor ends by calling Show, so creating an instance also displays the window.
        /// </summary>
        public PrimaryWindow()
        {
            InitializeComponent();

            // Настроить язык.
            this.Title = MLService.Translate("txNameModifyTopography");

            SetIcon();

            EditModeManager.CreateEditModelPanels();

            // Requires CreateEditModelPanels to have registered an entry for
            // EditMode.SelectionRegion; without one, this line or the next cannot obtain the check
            // box.
            var element = EditModeManager.EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.SelectionRegion)).Item2;
            checkBoxInvertRegion = (element as SelectionRegionPanel).checkBoxInvertRegion;


            //Скорректировать сетку.
            SetDefaultGridDataInWindow();

            // Добавление видимых элементов для работы с иконкой загрузки изображения.
            Controls.Add(gridStepTextBox);
            Controls.Add(gridRotationSlider);
            Controls.Add(gridRotationTextBox);
            Controls.Add(btnSkipSelectedRegion);
            Controls.Add(smoothingModeButton);
            Controls.Add(inflationModeButton);
            Controls.Add(meshControlModeButton);
            Controls.Add(sculpturingModeButton);
            Controls.Add(stackPanelEditModePanel);
            Controls.Add(stackPanelApplyChanges);
            Controls.Add(stackPanelUndoRedoControl);

            // Назначить окно модификации в определенное место.
            WindowTools.SetStartupLocation(GlobalSettings.UIapplication, this);

            // Отобразить окно.
            Show();
                        
        }
        /// <summary>
        /// Prefers ResourceConfigurator.Icon. If that is null, it loads environment.ico from the
        /// resources of the assembly running this code. Any load error is swallowed, so the window
        /// may end up with no icon.
        /// </summary>
        private void SetIcon()
        {
            Icon = ResourceConfigurator.Icon;

            if (Icon == null)
            {
            	try
				{
                    // The pack URI needs this assembly's short name so that the resource is found
                    // in the plugin assembly, not in the host application.
                    string entryAssembly = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
                    BitmapImage image = new BitmapImage(new Uri("pack://application:,,,/" + entryAssembly + ";component/Resources/environment.ico"));
                    Icon = image;
				}
				catch { }
            }
        }

        /// <summary>
        /// Revit rotation -1 is treated as "no rotation" and becomes 0. Any other stored value is
        /// taken as radians and rewritten as whole degrees, for example 0.7854 becomes 45. When the
        /// slider value changes, gridRotationSlider_ValueChanged fires and stores radians again.
        /// </summary>
        public void SetDefaultGridDataInWindow() 
        {
            gridStepTextBox.Text = UnitsConverter.FormatingWithConvert(GlobalSettings.Document, EditingSettings.GridSettings.GridSize);
            EditingSettings.GridSettings.Rotation = EditingSettings.GridSettings.Rotation.Equals(-1) ? 0 : Math.Round(Extensions.Extensions.ToDegrees(EditingSettings.GridSettings.Rotation));
            gridRotationSlider.Value = (int)EditingSettings.GridSettings.Rotation;
            checkBoxInvertRegion.IsChecked = false;
        }

        /// <summary>
        /// If closing is not allowed, the close is cancelled and none of the cleanup below runs.
        /// Otherwise the steps run in order: leave the Revit mode, cancel plugin commands, reset
        /// selection options, disable updaters, clear the window reference, disable picking, raise
        /// the closing external event and save the view. Failures in the shortcut step and the
        /// view-saving step are ignored.
        /// </summary>
        private void primaryWindow_Closing(object sender, CancelEventArgs args)                                                                                                                                                            
        {
            if (PrimaryWindowSettings.AllowClosingWindow == false)
            {                
                args.Cancel = true;
                return;
            }

            // Послать сочетание клавиш Alt+F7 в Revit для возврата в обычный режим.
            WindowTools.SendAltF7();

            // Отменить все комманды в плагине в Revit.
            try { ShortcutOrganiser.SendCancelEditModeShortCut(); } catch { }

            // Сброс сущностей плагина.
            SelectionUIOptionsManager.Reset();

            // Выключить регистрацию обновлений.
            UpdaterRegistryManager.DisableUpdaters(GlobalSettings.Document);

            // Сбросить глобальную настройку окна модификации.
            PluginSettings.PrimaryWindow = null;

            // Выключить режим выбора для отрисовки.
            PickObjectManager.IsEnabled = false;

            // Запустить cобытие закрытия плагина.
            PluginSettings.ExternalEventRequest = ClosingCommandHandler.Instance.Raise();

            // Сохранить выбор окна вида.
            try
            {
                // A fresh ViewNavigator records the current view state from the UI document. An
                // exception here does not stop the window from closing.
                PluginSettings.ViewNavigator = new ViewNavigator();
                PluginSettings.ViewNavigator.Save(GlobalSettings.UIdocument);
            }
            catch { }
        }
        /// <summary>
        /// Moving the pointer out of the window gives focus back to Revit, so keystrokes reach
        /// Revit again.
        /// </summary>
        private void primaryWindow_MouseLeave(object sender, MouseEventArgs args) => WindowTools.SetFocusToRevit();

        /// <summary>
        /// Re-entering the window normalizes the rotation text, for example an empty box becomes
        /// "0".
        /// </summary>
        private void primaryWindow_MouseEnter(object sender, MouseEventArgs args)
        {
            gridRotationTextBox_Update();
        }        
        /// <summary>
        /// Clearing logical focus in the grid step box's focus scope, and then keyboard focus,
        /// makes a focused grid step box raise LostFocus. That commits any pending value through
        /// txbGridStep_Update.
        /// </summary>
        private void primaryWindow_Deactivated(object sender, EventArgs args)
        {
            // Обновить окно работы с сеткой.
            gridRotationTextBox_Update();

            // Убрать фокус с текущего элемента управления.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(gridStepTextBox), null);
            Keyboard.ClearFocus();
        }
        /// <summary>
        /// Escape is consumed even when nothing changes. It leaves the current edit mode only when
        /// a mode is active and no selection region is being drawn. Return commits the grid step
        /// without waiting for focus to leave the box.
        /// </summary>
        private void primaryWindow_KeyDown(object sender, KeyEventArgs args)
        {
            if (args.Key.Equals(Key.Escape))
            {
                // Отменить режим модификации.
                if (!EditModeManager.CurrentEditMode.Equals(EditMode.None))
                    if (!PluginSettings.IsSelectionRegionModeActive)
                    {
                        // Disabling the window blocks further input while EditModeManager switches
                        // the visuals back to EditMode.None.
                        IsEnabled = false;
                        EditModeManager.ChangeVisualForCurrentEditMode(EditMode.None, false);
                        IsEnabled = true;
                    }

                return;
            }

            if (args.Key.Equals(Key.Return))
            {
                // Скорректировать изменения сетки.
                txbGridStep_Update();
                return;
            }
        }

        #endregion

        #region Настройка сетки.

        /// <summary>
        /// Replaces the formatted display text with the bare number, so the user edits plain
        /// digits. The text is parsed with '.' as the decimal separator into internal units and
        /// then converted back. If parsing fails, value stays 0 and the box shows the conversion of
        /// 0. The caret is placed at the end.
        /// </summary>
        private void txbGridStep_GotFocus(object sender, RoutedEventArgs args)
        {
            // Минимальная проверка.
            if (gridStepTextBox == null)
                return;

            // Поиск значения в записанном значении.
            double value = 0;
            bool converted = PluginSettings.clOldConnector.TryParse(gridStepTextBox.Text.Replace(",", "."), PluginSettings.Units, InternalUnitType.Default, ref value);

            double convertedMM = PluginSettings.clOldConnector.ConvertFromInternalUnits(GlobalSettings.Document, value, InternalUnitType.Default);
            gridStepTextBox.Text = convertedMM.ToString().Replace(",", ".");

            gridStepTextBox.SelectionStart = gridStepTextBox.Text.Length;
            gridStepTextBox.SelectionLength = 0;
        }
        private void txbGridStep_LostFocus(object sender, RoutedEventArgs args) => txbGridStep_Update();

        /// <summary>
        /// Validates the typed step and stores it. Unparsable text falls back to MaximumGridSize,
        /// not to the previous size. Parsed values are clamped to the range from MinimunGridSize to
        /// MaximumGridSize, all in internal units. With a maximum of 10, both "25" and "abc" give
        /// 10.
        /// </summary>
        private void txbGridStep_Update()
        {
            if (PluginSettings.clOldConnector == null)
                return;

            // Проверить валидность вводимых данных и скорректировать. Получить значения.
            double value = 0;
            var isValid = PluginSettings.clOldConnector.TryParse(gridStepTextBox.Text.Replace(",", "."), PluginSettings.Units, InternalUnitType.Default, ref value);

            if (!isValid)
                value = EditingSettings.GridSettings.MaximumGridSize;
            else if (value > EditingSettings.GridSettings.MaximumGridSize)
                value = EditingSettings.GridSettings.MaximumGridSize;
            else if (value < EditingSettings.GridSettings.MinimunGridSize)
                value = EditingSettings.GridSettings.MinimunGridSize;


            // This check applies only in mesh-control mode with no selection region.
            if (PluginSettings.IsMeshControlModeActive && EditingSettings.GridSettings.Region == null)
            {
                // Both sides pass through the Round extension, so a step equal to the mesh density
                // after rounding is accepted.
                if (value.Round() > EditingSettings.MeshControlSettings.MeshDensity.Round())
                {
                    TaskDialog taskDialog = new TaskDialog(PluginSettings.DialogTitle)
                    {
                         MainContent = MLService.Translate("msgCellSizeCannotBeGreaterThanMeshDensity"),
                         CommonButtons = TaskDialogCommonButtons.Ok,
                         MainIcon = TaskDialogIcon.TaskDialogIconInformation
                    };               

                    taskDialog.Show();
                    // A step larger than the density is rejected. The value goes back to the
                    // GridSize stored before this edit, not to the density.
                    value = EditingSettings.GridSettings.GridSize;
                }
            }


            // Предоставить значения пользователю.
            var result = PluginSettings.clOldConnector.ConvertFromInternalUnits(GlobalSettings.Document, value, InternalUnitType.Default);
            // The display text is set first, and the same converted number is then turned back
            // into internal units and stored. This keeps the stored GridSize equal to what the box
            // shows.
            gridStepTextBox.Text = UnitsConverter.Formating(GlobalSettings.Document, result);
            gridStepTextBox.SelectionStart = gridStepTextBox.Text.Length;
            gridStepTextBox.SelectionLength = 0;

            // Обновить данные.
            EditingSettings.GridSettings.GridSize = PluginSettings.clOldConnector.ConvertToInternalUnits(GlobalSettings.Document, result, InternalUnitType.Default);

            // Проверить текущий режим. 
            if (!PluginSettings.IsSelectionRegionModeActive)
            {
                // The rebuilt grid makes any earlier preview stale, so the mesh-control panel's
                // preview button is enabled again.
                GridBuilder.CreateGrid();
                updateShowPreviewButtons();
            }
        }
        /// <summary>
        /// Rejects any typed chunk that contains a character other than a digit or '.', so a comma
        /// cannot be typed. After a rejection, spaces are also stripped from the existing text.
        /// </summary>
        private void txbGridStep_PreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            if (gridStepTextBox == null)
                return;

            Regex regex = new Regex("[^0-9.]");
            args.Handled = regex.IsMatch(args.Text);

            if (args.Handled == true)
            {
                TextBox textBox = (TextBox)sender;
                textBox.Text = textBox.Text.Trim().Replace(" ", string.Empty);
            }
        }

        private void txbGridStep_MouseDoubleClick(object sender, MouseButtonEventArgs args) => (sender as TextBox).SelectAll();

        /// <summary>
        /// Can fire while InitializeComponent is still assigning the named fields, hence the null
        /// checks. The absolute slider value is stored in radians, so -30 and 30 both give about
        /// 0.5236.
        /// </summary>
        private void gridRotationSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> args)
        {
            if (gridRotationTextBox == null || gridRotationSlider == null)
                return;

            gridRotationTextBox.Text = gridRotationSlider.Value.ToString();

            gridRotationTextBox.SelectionLength = 0;
            gridRotationTextBox.SelectionStart = gridRotationTextBox.Text.Length;

            // Сохранить в глобальные настройки.
            EditingSettings.GridSettings.Rotation = Extensions.Extensions.ToRadians(Math.Abs(gridRotationSlider.Value));

            // Проверить текущий режим. 
            if (!PluginSettings.IsSelectionRegionModeActive)
            {
                GridBuilder.CreateGrid();
                updateShowPreviewButtons();
            }
        }
        private void gridRotationTextBox_LostFocus(object sender, RoutedEventArgs args)
        {
            // Обновить окно работы с сеткой.
            gridRotationTextBox_Update();
        }
        private void gridRotationTextBox_MouseLeave(object sender, MouseEventArgs args)
        {
            // Обновить окно работы с сеткой.
            gridRotationTextBox_Update();
        }
        /// <summary>
        /// Spaces are removed, and an integer result is pushed to the slider, whose ValueChanged
        /// writes the same number back to the box. Empty or non-integer text throws inside
        /// int.Parse; the exception is swallowed and the slider keeps its previous value.
        /// </summary>
        private void gridRotationTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (gridRotationTextBox == null)
                return;

            // Assigning Text inside TextChanged raises the event again. The second pass finds no
            // spaces and changes nothing more.
            gridRotationTextBox.Text = gridRotationTextBox.Text.Replace(" ", string.Empty);

            try
            {
                gridRotationSlider.Value = int.Parse(gridRotationTextBox.Text);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Only digits are accepted, so neither a minus sign nor a decimal point can be typed into
        /// the rotation box.
        /// </summary>
        private void gridRotationTextBox_PreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            if (gridRotationTextBox == null)
                return;

            Regex regex = new Regex("[^0-9]");
            args.Handled = regex.IsMatch(args.Text);

            if (args.Handled == true)
            {
                TextBox textBox = (TextBox)sender;
                textBox.Text = textBox.Text.Trim().Replace(" ", string.Empty);
            }
        }
        /// <summary>
        /// Only normalizes empty text and "00" to "0"; texts such as "000" or "05" are left as they
        /// are. Writing "0" triggers TextChanged, which moves the slider to 0.
        /// </summary>
        private void gridRotationTextBox_Update()
        {
            if (gridRotationTextBox == null)
                return;

            if (string.IsNullOrEmpty(gridRotationTextBox.Text) || gridRotationTextBox.Text.Equals("00"))
                gridRotationTextBox.Text = "0";
        }

        /// <summary>
        /// Restarts region drawing: it clears the sketch, exit and confirmation flags and switches
        /// the window into selection mode with the true argument. It disables picking and raises
        /// DrawSelectionRegionHandler, which runs in Revit's API context through the external
        /// event.
        /// </summary>
        private void btnEditRegion_Click(object sender, RoutedEventArgs args)
        {
            SelectionRegionPanel.EditSketchActive = false;
            SelectionProvider.ExitSelectionRegion = false;
            SelectionProvider.SelectionConfirmedByUser = false;

            PluginSettings.IsSelectionRegionModeActive = false;

            SelectionRegionManager.SelectionModeWindowUpdate(true);

            PickObjectManager.IsEnabled = false;

            PluginSettings.ExternalEventRequest = DrawSelectionRegionHandler.Instance.Raise();
        }

        /// <summary>
        /// Marks the drawn region as confirmed and finished, restores the normal window layout and
        /// forces a grid rebuild with the region.
        /// </summary>
        private void btnApplySelectionRegion_Click(object sender, RoutedEventArgs args)
        {
            SelectionRegionPanel.EditSketchActive = false;

            PluginSettings.IsSelectionRegionModeActive = false;

            SelectionProvider.SelectionConfirmedByUser = true;
            SelectionProvider.ExitSelectionRegion = true;

            SelectionRegionManager.SelectionModeWindowUpdate();

            GridBuilder.CreateGrid(true);

            PickObjectManager.Close();
        }
        /// <summary>
        /// Drops the region completely: the region, its extrusion and the invert flag are cleared,
        /// and the check box is reset. Setting IsGridUpdated before CreateGrid(true) makes the grid
        /// regenerate without a region.
        /// </summary>
        private void btnSkipSelectedRegion_Click(object sender, RoutedEventArgs args)
        {
            SelectionRegionManager.SelectionModeWindowUpdate();
            checkBoxInvertRegion.IsChecked = false;

            EditingSettings.GridSettings.Region = null;
            EditingSettings.GridSettings.RegionExtrusion = null;
            EditingSettings.GridSettings.InvertRegion = false;

            SelectionProvider.ExitSelectionRegion = false;
            SelectionProvider.SelectionConfirmedByUser = false;

            PluginSettings.IsSelectionRegionModeActive = false;
            SelectionRegionPanel.EditSketchActive = false;

            GridBuilder.IsGridUpdated = true;
            GridBuilder.CreateGrid(true);
        }

        #endregion

        #region Режим правки.

        /// <summary>
        /// Maps the clicked button type to an EditMode; any other sender leaves EditMode.None. The
        /// boundary-points check box is shown only in mesh-control mode, on Revit 2024 or later,
        /// and with a valid Toposolid.
        /// </summary>
        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        private void changeEditMode(object sender, RoutedEventArgs args)
        {
            EditMode currentEditMode = EditMode.None;

            if (sender is SmoothingModeButton)
                currentEditMode = EditMode.Smoothing;
            else if (sender is InflationModeButton)
                currentEditMode = EditMode.Inflation;
            else if (sender is MeshControlModeButton)
                currentEditMode = EditMode.MeshControl;
            else if (sender is SculpturingModeButton)
                currentEditMode = EditMode.Sculpturing;

            IsEnabled = false;

            boundaryPointsCheckBox.Visibility = currentEditMode.Equals(EditMode.MeshControl) && PluginSettings.RevitVersion >= 2024 &&
                ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true ?
                Visibility.Visible : Visibility.Collapsed;

            EditModeManager.ChangeVisualForCurrentEditMode(currentEditMode);

            IsEnabled = true;
        }

        /// <summary>
        /// Touches only the mesh-control panel's preview button, whatever mode is current.
        /// </summary>
        private void updateShowPreviewButtons()
        {
            var editMode = EditModeManager.EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.MeshControl)).Item2 as MeshControlEditPanel;

            if (editMode != null)
                editMode.btnShowPreview.IsEnabled = true;
        }
        #endregion

        #region Применить и подтвердить изменения.

        /// <summary>
        /// Copies the invert flag first. If IsChecked is null, .Value throws, the exception is
        /// caught and the previous InvertRegion is kept.
        /// </summary>
        private void btnApplyChanges_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                bool? isChecked = checkBoxInvertRegion.IsChecked;
                EditingSettings.GridSettings.InvertRegion = isChecked.Value;
            }
            catch
            {

            }


            // If no preview has been shown yet, the click starts the current mode's operation on
            // its panel and returns. Sculpturing and None do nothing on this path.
            if (!PluginSettings.IsShowPreviewClicked)
            {
                if (EditModeManager.CurrentEditMode.Equals(EditMode.Smoothing))
                {
                    SmoothingEditPanel smoothingEditPanel = EditModeManager.EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.Smoothing)).Item2 as SmoothingEditPanel;
                    smoothingEditPanel.StartSmoothingEditMode();
                }
                else if (EditModeManager.CurrentEditMode.Equals(EditMode.Inflation))
                {
                    InflationEditPanel inflationEditPanel = EditModeManager.EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.Inflation)).Item2 as InflationEditPanel;
                    inflationEditPanel.StartInflationEditMode();
                }
                else if (EditModeManager.CurrentEditMode.Equals(EditMode.MeshControl))
                {
                   MeshControlEditPanel meshControlEditMode = EditModeManager.EditModePanels.FirstOrDefault(x => x.Item1.Equals(EditMode.MeshControl)).Item2 as MeshControlEditPanel;
                   meshControlEditMode.StartMeshControlEditMode();
                }

                return;
            }

            // Past this point the click commits: the change markers are reset, picking stops and
            // the window leaves edit mode.
            stackPanelApplyChanges.IsEnabled = false;

            ModifyTopographyStatesController.Changes = Changes.Absent;

            // Сброс последней частичной коррекции.
            ModifyTopographyStatesController.StateOfChanges = StateOfChanges.AssimilateChanges;

            // Сброс состояния выбора.
            PickObjectManager.IsEnabled = false;

            if (PluginSettings.IsMeshControlModeActive)
            {
                ModifyTopographyEntities.TopoElementMT modifyTopoElementMT = null;

                // When both are valid, the TopographySurface is preferred. When neither is valid,
                // the state is added with a null element.
                if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
                    modifyTopoElementMT =
                        new TopographySurfaceMT(ModifyTopographyEntities.TopoContainer.TopographySurface);
                else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true)
                    modifyTopoElementMT = new ToposolidMT(ModifyTopographyEntities.TopoContainer.Toposolid);

                ModifyTopographyState modifyTopographyState = new ModifyTopographyState(EditMode.MeshControl,
                    modifyTopoElementMT);
                ModifyTopographyStatesController.Add(modifyTopographyState);
            }

            IsEnabled = false;
            EditModeManager.ChangeVisualForCurrentEditMode(EditMode.None);
            IsEnabled = true;
        }
        #endregion

        #region Завершение работы.

        /// <summary>
        /// Stores the box's state in EditingSettings. In mesh-control mode, it also asks
        /// RebuildSketchMeshHandler to rebuild the sketch mesh through an external event.
        /// </summary>
        private void boundaryPointsCheckBox_Checked(object sender, RoutedEventArgs args)
        {
            EditingSettings.MeshControlSettings.BoundaryPoints = boundaryPointsCheckBox.IsChecked.Value;

            if (PluginSettings.IsMeshControlModeActive)
            {
                RebuildSketchMeshHandler.PerformRebuild = true;
                PluginSettings.ExternalEventRequest = RebuildSketchMeshHandler.Instance.Raise();
            }
        }

        /// <summary>
        /// Marks the command as successful and lets EditModeManager deal with unapplied changes.
        /// Close then runs primaryWindow_Closing, which still cancels the close if
        /// AllowClosingWindow is false.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs args)
        {
            PluginSettings.SuccessfulCompletionCommand = true;

            IsEnabled = false;

            EditModeManager.CheckUnapplyedChanges();

            Close();
        }
        /// <summary>
        /// Same path as OK, but the command is marked unsuccessful and unapplied changes are not
        /// checked.
        /// </summary>
        private void CanelButton_Click(object sender, RoutedEventArgs args)
        {
            PluginSettings.SuccessfulCompletionCommand = false;

            IsEnabled = false;

            Close();
        }

        #endregion

        #endregion
    }
}
