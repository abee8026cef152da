/*
 * Backs the vertex edit panel. It lists the document's elevation bases and preselects the one
 * named "project zero", and it offers curve types from the shared list, minus Various. When the
 * selected curve type changes, it copies that type and the selected vertex's radius and spiral
 * lengths into _selectedCurveSettings, then applies them through OperateOnStraightLine.
 * CallCurveSettingsWindow edits the same settings in a dialog and applies them once. The
 * UpdateAssociatedCurveType flag lets code move the combo selection without triggering that apply
 * step.
 */
using CurveSettingsData = AlignmentCreator.Common.Data.Entities.CurveSettingsData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.MVVM.ViewModels.CurveSettings;
using AlignmentCreator.MVVM.Views.UserControls.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace AlignmentCreator.MVVM.ViewModels.EditModeViewModels
{
    public class EditModeVertexPanelViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Supplies the selected direct shape, the alignment, the vertex panel and the Update call
        /// that every change goes through.
        /// </summary>
        private Common.Modes.EditMode.Management.EditMode _editMode;
        private ElevationBase _selectedElevationBase;
        private CurveSettingsData.AssociatedCurveTypeItem _selectedAssociatedCurveType;
        /// <summary>
        /// While false, setting SelectedAssociatedCurveType only updates the selection, visibility
        /// and notification, and leaves the vertex untouched.
        /// </summary>
        public bool UpdateAssociatedCurveType = true;
        /// <summary>
        /// Working settings shared by the curve type setter and CallCurveSettingsWindow, and read
        /// by OperateOnStraightLine when writing to the vertex.
        /// </summary>
        private Common.Data.Entities.CurveSettings _selectedCurveSettings;
        private Document _doc;
        private ObservableCollection<CurveSettingsData.AssociatedCurveTypeItem> _associatedCurveTypes = new ObservableCollection<CurveSettingsData.AssociatedCurveTypeItem>();
        private ObservableCollection<ElevationBase> _elevationBases = new ObservableCollection<ElevationBase>();
        private bool _isCurveSettingsVisible = false;

        public EditModeVertexPanelViewModel(Document doc, Common.Modes.EditMode.Management.EditMode editMode)
        {
            _doc = doc;
            _editMode = editMode;
            
            // Populate elevation bases
            List<ElevationBase> elevationBases = ElevationBase.Get(doc);
            
            elevationBases.ForEach(a => AddElevationBase(a));

            // Names are compared in lower case and null names are skipped; if no entry matches,
            // the selection stays null.
            SelectedElevationBase = ElevationBases.FirstOrDefault(a => a.Name?.ToLower()?.Equals("project zero") == true);

            // The hidden Various entry is left out of the choices. Each item is cloned, so edits here never
            // touch the shared list in AllAssociatedCurveTypes.
            AssociatedCurveTypes = new ObservableCollection<CurveSettingsData.AssociatedCurveTypeItem>(CurveSettingsData.AllAssociatedCurveTypes.CurveTypes.Where(a => !a.CurveType.Equals(AssociatedSpiralType.Various)).Select(a => a.Clone()));

            // The flag is cleared so that the initial selection only sets visibility and raises
            // the notification, without editing any vertex.
            UpdateAssociatedCurveType = false;
            SelectedAssociatedCurveType = AssociatedCurveTypes?.FirstOrDefault();
            UpdateAssociatedCurveType = true;

            // Created after the initial selection because that selection skips the code that
            // writes to it.
            _selectedCurveSettings = new Common.Data.Entities.CurveSettings();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The setter raises no PropertyChanged, so only changes made inside the collection reach
        /// bound views.
        /// </summary>
        public ObservableCollection<CurveSettingsData.AssociatedCurveTypeItem> AssociatedCurveTypes
        {
            get { return _associatedCurveTypes; }
            set
            {
                _associatedCurveTypes = value;
            }
        }
        public ObservableCollection<ElevationBase> ElevationBases
        {
            get { return _elevationBases; }
            set
            {
                _elevationBases = value; 
            }
        }

        /// <summary>
        /// After notifying, this asks the vertex panel, if there is one, to refresh its elevation
        /// field from the controller's current VertexElevation.
        /// </summary>
        public ElevationBase SelectedElevationBase
        {
            get { return _selectedElevationBase; }
            set
            {
                _selectedElevationBase = value;
                OnPropertyChanged("SelectedElevationBase");

                // Call the update method
                _editMode?._selectedVertexPanel?.UpdateVertexElevationField(_editMode._controller.VertexElevation);
            }
        }
        public bool IsClothoidSettingsVisible
        {
            get { return _isCurveSettingsVisible; }
            set
            {
                _isCurveSettingsVisible = value;
                OnPropertyChanged("IsClothoidSettingsVisible");
            }
        }

        /// <summary>
        /// With the flag set, a change rebuilds the curve settings from the selected vertex and
        /// reapplies them; the selection and visibility change first even when no vertex is found.
        /// </summary>
        public CurveSettingsData.AssociatedCurveTypeItem SelectedAssociatedCurveType
        {
            get { return _selectedAssociatedCurveType; }
            set
            {
                _selectedAssociatedCurveType = value;

                // Set IsClothoidSettingsVisible based on curveType
                IsClothoidSettingsVisible = !_selectedAssociatedCurveType.CurveType.Equals(AssociatedSpiralType.Arc);

                OnPropertyChanged("SelectedAssociatedCurveType");

                if (UpdateAssociatedCurveType)
                {
                    // Nothing is applied unless a selected direct shape exists and is still a
                    // valid Revit object.
                    if (_editMode?._controller?.SelectedDirectShape?.IsValidObject != true) return;

                    // The vertex is matched by its element id against the selected shape's id.
                    VertexPoint vp = _editMode?.GetEnvAlignment().Structure.GetAllVertexPoints().FirstOrDefault(a => a.Element.Id.Equals(_editMode._controller.SelectedDirectShape.Id));
                    if (vp == null) return;

                    // Only the type comes from the new selection; radius and spiral lengths are
                    // kept from the vertex's current options, and both spiral values are reset to
                    // 0.
                    _selectedCurveSettings.CurveType = value.CurveType;
                    _selectedCurveSettings.CurveRadius = vp.CurveParameters.TransitionCreationOptions.Radius;                                                            
                    _selectedCurveSettings.SpiralInLength = vp.CurveParameters.TransitionCreationOptions.SpiralLengthIn;
                    _selectedCurveSettings.SpiralOutLength = vp.CurveParameters.TransitionCreationOptions.SpiralLengthOut;
                    _selectedCurveSettings.SpiralInValue = 0;
                    _selectedCurveSettings.SpiralOutValue = 0;

                    OperateOnStraightLine(vp);
                }
            }
        }

        /// <summary>
        /// Modifies the parameters of the straight line and makes the update operation.
        /// </summary>
        /// <param name="vp">Element which will be modified.</param>
        private void OperateOnStraightLine(VertexPoint vp)
        {
            // The main window stays disabled during the update and is re-enabled in finally, even
            // if the update throws; any exception is discarded.
            try
            {
                UIControlHandler.Window?.Disable();

                // Set associated curve type and save parameter with new value
                vp.CurveParameters.CurveType = _selectedCurveSettings.CurveType;
                // The vertex's options are replaced by ones built from the working settings, so
                // Update rebuilds the geometry around the new curve type.
                vp.CurveParameters.TransitionCreationOptions = _selectedCurveSettings?.ToTransitionCreationOptions();

                _editMode?.Update(_editMode?.GetEnvAlignment(), vp.Position, vp, AlignmentGeometryOperations.ChangeAssociatedCurve, false, false, true, true);
                // The overlay is refreshed after the geometry update so the view shows the changed
                // curve.
                _editMode?.OverlayController?.CallUpdateViewMode();
            }
            catch
            {
            }
            finally
            {
                // Enable window
                UIControlHandler.Window?.Enable();
            }
        }
        /// <summary>
        /// Calls the curve settings window when the user wants to change associated curves
        /// </summary>
        public void CallCurveSettingsWindow()
        {
            if (_editMode?._controller?.SelectedDirectShape?.IsValidObject != true) return;

            // If no vertex matches, the first read inside the try throws and is discarded, so the
            // method ends with the window re-enabled and nothing changed.
            VertexPoint vp = _editMode?.GetEnvAlignment()?.Structure?.GetAllVertexPoints()?.FirstOrDefault(a => a.Element.Id.Equals(_editMode._controller.SelectedDirectShape.Id));

            try
            {
                UIControlHandler.Window?.Disable();

                // The type is taken from the options' SpiralType, and the spiral values keep
                // whatever they held before.
                _selectedCurveSettings.CurveType = (AssociatedSpiralType)vp.CurveParameters.TransitionCreationOptions.SpiralType;
                _selectedCurveSettings.SpiralInLength = vp.CurveParameters.TransitionCreationOptions.SpiralLengthIn;
                _selectedCurveSettings.CurveRadius = vp.CurveParameters.TransitionCreationOptions.Radius;
                _selectedCurveSettings.SpiralOutLength = vp.CurveParameters.TransitionCreationOptions.SpiralLengthOut;

                // A snapshot taken before the dialog, used afterwards to tell whether anything
                // actually changed.
                Common.Data.Entities.CurveSettings lastSelectedClothoidSettings = _selectedCurveSettings?.Clone();

                CurveSettingsWindow window = new CurveSettingsWindow(new UIDocument(_doc).Application);
                CurveSettingsViewModel viewModel = new CurveSettingsViewModel(_doc, window);
                // The dialog receives the working settings with its type combo locked.
                viewModel.IsEnabledTypeCombobox = false;
                viewModel.CurrentCurveSettings = _selectedCurveSettings;
                window.DataContext = viewModel;
                window.ShowDialog();

                // On cancel, the vertex and the selection are left as they were.
                if (!window.IsOk)
                    return;

                _selectedCurveSettings = viewModel.GetCurveSettings();

                // If the settings are equal under CurveSettings.Equals, no update is run.
                if (lastSelectedClothoidSettings.Equals(_selectedCurveSettings))
                    return;

                // The combo is moved to the dialog's type with the flag cleared, so the setter
                // does not apply a second time; the single apply happens below.
                UpdateAssociatedCurveType = false;
                SelectedAssociatedCurveType = AssociatedCurveTypes.FirstOrDefault(a => a.CurveType.Equals(_selectedCurveSettings.CurveType));
                UpdateAssociatedCurveType = true;

                OperateOnStraightLine(vp);
            }
            catch
            {
            }
            finally
            {
                // Enable window
                UIControlHandler.Window?.Enable();
            }
        }

        /// <summary>
        /// Adds the elevation base to the collection
        /// </summary>
        /// <param name="elevationBase">Elevation base, which will be added</param>
        private void AddElevationBase(ElevationBase elevationBase)
        {
            // Adding to the existing ObservableCollection notifies bound views of the new entry.
            ElevationBases.Add(elevationBase);
        }
    }
}
