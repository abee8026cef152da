/*
 * Serves as the data context for a wall layout window in Revit and for its vertical scale settings
 * form, holding every option as a property that raises PropertyChanged. The first two constructors
 * fill the main window's options from storage, either for a new layout or for an existing one tied
 * to an elevation view; the third copies only the vertical scale options from a parent instance
 * for the modal settings form. Settings are kept as JSON in two places: on the elevation view
 * element for that layout, and document-wide for the vertical scale and the last-used options.
 * Commands record whether the user applied or closed. The parent copies the form's values back
 * only when the form set IsApplyVertical.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using VALRARO.Common;
using VALRARO.MVVM.Entities;
using VALRARO.MVVM.View;
using VALRARO.Storage;
using Newtonsoft.Json;
using ValidatorForBigValues.Modules;
using LinkLang;
using static LinkLang.l;

namespace VALRARO.MVVM.VM
{
	/// <summary>
	/// View model shared by both windows; which constructor built it decides which of its
	/// properties are filled and which commands it owns.
	/// </summary>
	public class MainViewModel:INotifyPropertyChanged
	{
		/// <summary>
		/// Set only by the two main-window constructors; the clone for the settings form leaves it
		/// null.
		/// </summary>
		private UIDocument _uidoc;
		private Document _doc;
		/// <summary>
		/// Must be non-null for the main-window constructors, because InitiateCommands subscribes
		/// to its Closing event; the clone leaves it null.
		/// </summary>
		private Window _ownerWindow = null;
		/// <summary>
		/// Holds the settings form this clone was built for; it is assigned in the clone
		/// constructor and not read anywhere else in the class.
		/// </summary>
		private Window _childVertical = null;
		private string _pickWallsButtonTitle;
		/// <summary>
		/// Together with _isCloseButton this records how the main window ended: ApplyMet sets
		/// apply, CloseMet and the Closing handler set close.
		/// </summary>
		private bool _isApply = false;
		private bool _isOkEnabled = false;
		private bool _isCloseButton = false;
		/// <summary>
		/// Result flag of the settings form, read by the parent after ShowDialog returns to decide
		/// whether to copy the form's values.
		/// </summary>
		private bool _isApplyVertical = false;
		private bool _isOkVerticalEnabled = false;
		private int _selectedWallsCount = 0;
		
		/// <summary>
		/// Toggled by the PickWallsOrFaces command; its setter also swaps the button caption.
		/// </summary>
		private bool _pickWallsMode = false;

		/// <summary>
		/// Builds the view model for creating a new layout; _updateExistingWallLayout keeps its
		/// default of false, so InitiateData takes the create branch.
		/// </summary>
		public MainViewModel(UIDocument uidoc, Window parentWindow)
		{
			_uidoc = uidoc;
			_doc = _uidoc.Document;
			_ownerWindow = parentWindow;
			// Registers this instance with ViewModelManager before any data is loaded; the clone
			// constructor does not make this call.
			ViewModelManager.SetViewModel(this);
			InitiateData();
			// Commands come last because InitiateCommands hooks the Closing event of the window
			// passed in here.
			InitiateCommands();
		}
		/// <summary>
		/// Builds the view model for updating the layout stored on an existing elevation view.
		/// </summary>
		public MainViewModel(UIDocument uidoc, Window parentWindow, Autodesk.Revit.DB.View elevationView)
		{
			// Set before InitiateData runs, since that method reads this flag to pick the update
			// branch and needs elevationView to be non-null in that branch.
			_updateExistingWallLayout = true;
			_uidoc = uidoc;
			_doc = _uidoc.Document;
			_ownerWindow = parentWindow;
			ViewModelManager.SetViewModel(this);
			InitiateData(elevationView);
			InitiateCommands();
		}
		
		/// <summary>
		/// Builds the view model for the vertical scale settings form by copying the parent's
		/// vertical scale state; it does not call InitiateCommands, so the two vertical commands
		/// are the parent's own instances, which is why their handlers act on the window's
		/// DataContext rather than on the instance that created them.
		/// </summary>
		public MainViewModel(MainViewModel mainViewModelToClone, Window childVerticalWindow)
		{
			_childVertical = childVerticalWindow;
			_isApplyVertical = false;
			// _doc must be assigned before the tolerance check below, which reads the application
			// through it.
			_doc = mainViewModelToClone.RevitDocument;
			ApplyVerticalCommand = mainViewModelToClone.ApplyVerticalCommand;
			CloseVerticalCommand = mainViewModelToClone.CloseVerticalCommand;
			// Fields are written directly so no change events fire while the object is still being
			// built.
			_verticalScaleStep = mainViewModelToClone.VerticalScaleStep;
			_verticalScaleStepInternal = mainViewModelToClone.VerticalScaleStepInternal;
			
			// Repeats the rule of the VerticalScaleStepInternal setter, because the field was
			// assigned directly and skipped that setter; a step shorter than Revit's
			// ShortCurveTolerance disables OK.
			if (_verticalScaleStepInternal >= _doc.Application.ShortCurveTolerance)
			{
				IsOkVerticalEnabled = true;
			}
			else
			{
				IsOkVerticalEnabled = false;
			}
			// Builds a new ListCollectionView over a new list holding the same EnvElevationType
			// objects, so changing the form's selection or view leaves the parent's view alone;
			// grouping is added again because group descriptions belong to each view.
			_verticalScaleElevationBaseLevels = new ListCollectionView(((CollectionView)mainViewModelToClone.VerticalScaleElevationBaseLevels).SourceCollection.Cast<EnvElevationType>().Select(x => x).ToList());
			((CollectionView)_verticalScaleElevationBaseLevels).GroupDescriptions.Add(new PropertyGroupDescription(nameof(EnvElevationType.GroupName)));
			// Falls back to the first entry if the parent's selected base is missing or not in the
			// copied list, as the spot elevation type below does.
			_verticalScaleSelectedElevationBase = ((CollectionView)_verticalScaleElevationBaseLevels).SourceCollection.Cast<EnvElevationType>().Where(p=>p.Id.Equals(mainViewModelToClone.VerticalScaleSelectedElevationBase?.Id)).FirstOrDefault()
				?? ((CollectionView)_verticalScaleElevationBaseLevels).SourceCollection.Cast<EnvElevationType>().FirstOrDefault();
			// New list of the same line style objects; the selection is then looked up by Id in
			// that list rather than copied as an object.
			_verticalScaleLineStyles = mainViewModelToClone.VerticalScaleLineStyles.Select(x=>x).ToList();
			_verticalScaleSelectedLineStyle = _verticalScaleLineStyles.Where(p=>p.Id.Equals(mainViewModelToClone.VerticalScaleSelectedLineStyle.Id)).FirstOrDefault();
			_verticalScaleLeftSpotElevation = mainViewModelToClone.VerticalScaleLeftSpotElevation;
			_verticalScaleRightSpotElevation = mainViewModelToClone.VerticalScaleRightSpotElevation;
			
			// Same copy-and-match step as for line styles; the check below falls back to the first
			// type when the parent's selection has no match.
			_verticalScaleSpotElevationTypes = mainViewModelToClone.VerticalScaleSpotElevationTypes.Select(x => x).ToList();
			_verticalScaleSelectedSpotElevationType = _verticalScaleSpotElevationTypes.Where(p => p.Id.Equals(mainViewModelToClone.VerticalScaleSelectedSpotElevationType.Id)).FirstOrDefault();
			
			if (_verticalScaleSelectedSpotElevationType == null)
			{
				_verticalScaleSelectedSpotElevationType = _verticalScaleSpotElevationTypes.FirstOrDefault();
			}
		}

		/// <summary>
		/// Each command passes the window to close as an ICloseable; all of them are created in
		/// InitiateCommands.
		/// </summary>
		public RelayCommand<ICloseable> ApplyCommand { get; set; }
		public RelayCommand<ICloseable> CloseCommand { get; set; }
		public RelayCommand<ICloseable> ApplyVerticalCommand { get; set; }
		public RelayCommand<ICloseable> CloseVerticalCommand { get; set; }
		public RelayCommand<ICloseable> PickWallsOrFaces { get; set; }
		public RelayCommand<ICloseable> ShowVerticalScaleSettingsForm { get; set; }

		public Window OwnerWindow
		{
			get => _ownerWindow;
			set => _ownerWindow = value;
		}

		/// <summary>
		/// Read by the clone constructor to reach the parent's document.
		/// </summary>
		public Document RevitDocument
		{
			get => _doc;
			set
			{
				_doc = value;
				OnPropertyChanged(nameof(RevitDocument));
			}
		}
		public bool IsApply
		{
			get => _isApply;
			set
			{
				_isApply = value;
				OnPropertyChanged(nameof(IsApply));
			}
		}
		
		public bool IsOkEnabled
		{
			get => _isOkEnabled;
			set
			{
				_isOkEnabled = value;
				OnPropertyChanged(nameof(IsOkEnabled));
			}
		}

		public bool IsCloseButton
		{
			get => _isCloseButton;
			set
			{
				_isCloseButton = value;
				OnPropertyChanged(nameof(IsCloseButton));
			}
		}

		public bool IsApplyVertical
		{
			get => _isApplyVertical;
			set
			{
				_isApplyVertical = value;
				OnPropertyChanged(nameof(IsApplyVertical));
			}
		}
		public bool IsOkVerticalEnabled
		{
			get => _isOkVerticalEnabled;
			set
			{
				_isOkVerticalEnabled = value;
				OnPropertyChanged(nameof(IsOkVerticalEnabled));
			}
		}

		/// <summary>
		/// Backing value for a bound count; nothing in this class writes it.
		/// </summary>
		public int SelectedWallsCount
		{
			get => _selectedWallsCount;
			set
			{
				_selectedWallsCount = value;
				OnPropertyChanged(nameof(SelectedWallsCount));
			}
		}
		/// <summary>
		/// Setting this also sets PickWallsButtonTitle to the localized text of L_B001 when false
		/// or L_B002 when true, before the mode's own change event fires.
		/// </summary>
		public bool PickWallsMode
		{
			get => _pickWallsMode;
			set
			{
				_pickWallsMode = value;
				if (_pickWallsMode == false)
				{
					// nameof yields the key name as a string, and Localize turns that key into
					// display text; the same pattern is used for every title and label in this
					// class.
					PickWallsButtonTitle = nameof(L_B001).Localize();
				}
				else
				{
					PickWallsButtonTitle = nameof(L_B002).Localize(); 
				}
				OnPropertyChanged(nameof(PickWallsMode));
			}

		}
		public string PickWallsButtonTitle
		{
			get => _pickWallsButtonTitle;
			set
			{
				_pickWallsButtonTitle = value;
				OnPropertyChanged(nameof(PickWallsButtonTitle));
			}

		}
		
		private string _formTitle;
		public string FormTitle
		{
			get => _formTitle;
			set
			{
				_formTitle = value;
				OnPropertyChanged(nameof(FormTitle));
			}
		}
		
		/// <summary>
		/// Chooses between the update flow (true, set only by the elevation-view constructor) and
		/// the create flow in InitiateData.
		/// </summary>
		private bool _updateExistingWallLayout = false;
		public bool UpdateExistingWallLayout
		{
			get => _updateExistingWallLayout;
			set
			{
				_updateExistingWallLayout = value;
				OnPropertyChanged(nameof(UpdateExistingWallLayout));
			}
		}
		
		/// <summary>
		/// In create mode this is an empty EnvViewForUpdate, and the storage read and write methods
		/// skip any view whose Id is null or invalid.
		/// </summary>
		private EnvViewForUpdate _elevationView = null;
		public EnvViewForUpdate ElevationView
		{
			get => _elevationView;
			set
			{
				_elevationView = value;
				OnPropertyChanged(nameof(ElevationView));
			}
		}

		/// <summary>
		/// Filled from the per-view storage in update mode; in create mode it stays an empty
		/// EnvViewForUpdate.
		/// </summary>
		private EnvViewForUpdate _associated3DView = null;
		public EnvViewForUpdate Associated3DView
		{
			get => _associated3DView;
			set
			{
				_associated3DView = value;
				OnPropertyChanged(nameof(Associated3DView));
			}
		}
		
		
		
		/// <summary>
		/// Points restored from per-view storage; SetupUpdateDataFromViewStorage sets an empty list
		/// when nothing is stored.
		/// </summary>
		private List<XYZ> _locationSplineControlPoints = null;
		public List<XYZ> LocationSplineControlPoints
		{
			get => _locationSplineControlPoints;
			set
			{
				_locationSplineControlPoints = value;
				OnPropertyChanged(nameof(LocationSplineControlPoints));
			}
		}
		
		private XYZ _sideDetectionVector = null;
		public XYZ SideDetectionVector
		{
			get => _sideDetectionVector;
			set
			{
				_sideDetectionVector = value;
				OnPropertyChanged(nameof(SideDetectionVector));
			}
		}
		
		private double _solidElevation = 0;
		public double SolidElevation
		{
			get => _solidElevation;
			set
			{
				_solidElevation = value;
				OnPropertyChanged(nameof(SolidElevation));
			}
		}
		
		private bool _joinWallRegions = true;
		public bool JoinWallRegions
		{
			get => _joinWallRegions;
			set
			{
				_joinWallRegions = value;
				OnPropertyChanged(nameof(JoinWallRegions));
			}
		}
		
		private bool _cutWallRegionByFrontLine = true;
		public bool CutWallRegionByFrontLine
		{
			get => _cutWallRegionByFrontLine;
			set
			{
				_cutWallRegionByFrontLine = value;
				OnPropertyChanged(nameof(CutWallRegionByFrontLine));
			}
		}
		
		private bool _alwaysShowThePreviousPhase = true;
		public bool AlwaysShowThePreviousPhase
		{
			get => _alwaysShowThePreviousPhase;
			set
			{
				_alwaysShowThePreviousPhase = value;
				OnPropertyChanged(nameof(AlwaysShowThePreviousPhase));
			}
		}
		
		private bool _showVerticalScale = false;
		public bool ShowVerticalScale
		{
			get => _showVerticalScale;
			set
			{
				_showVerticalScale = value;
				OnPropertyChanged(nameof(ShowVerticalScale));
			}
		}
		

		
		
		
		
		/// <summary>
		/// Display text of the step; only VerticalScaleStepInternal is written to storage, so this
		/// string is never saved.
		/// </summary>
		private string _verticalScaleStep;
		public string VerticalScaleStep
		{
			get => _verticalScaleStep;
			set
			{
				_verticalScaleStep = value;
				OnPropertyChanged(nameof(VerticalScaleStep));
			}
		}

		/// <summary>
		/// Step in Revit internal units, and the value that is saved and compared against the curve
		/// tolerance.
		/// </summary>
		private double _verticalScaleStepInternal = 0;
		public double VerticalScaleStepInternal
		{
			get => _verticalScaleStepInternal;
			// Uses _doc, so it can only be called after _doc is set; it writes the enablement
			// field directly and then raises both change events. Example: a step of 0 is below any
			// positive tolerance, so OK is disabled.
			set
			{
				_verticalScaleStepInternal = value;
				if (_verticalScaleStepInternal >= _doc.Application.ShortCurveTolerance)
				{
					_isOkVerticalEnabled = true;
				}
				else
				{
					_isOkVerticalEnabled = false;
				}
				OnPropertyChanged(nameof(IsOkVerticalEnabled));
				OnPropertyChanged(nameof(VerticalScaleStepInternal));
			}
		}
		
		/// <summary>
		/// Its Id is either one of the three fixed base names or the string form of a level's
		/// ElementId, as built in the setup methods.
		/// </summary>
		private EnvElevationType _verticalScaleSelectedElevationBase = null;
		public EnvElevationType VerticalScaleSelectedElevationBase
		{
			get => _verticalScaleSelectedElevationBase;
			set
			{
				_verticalScaleSelectedElevationBase = value;
				OnPropertyChanged(nameof(VerticalScaleSelectedElevationBase));
			}
		}
		
		/// <summary>
		/// Grouped by GroupName; every entry built here carries the same localized group, so the
		/// list shows under one heading.
		/// </summary>
		private ListCollectionView _verticalScaleElevationBaseLevels = null;
		public ListCollectionView VerticalScaleElevationBaseLevels
		{
			get => _verticalScaleElevationBaseLevels;
			set
			{
				_verticalScaleElevationBaseLevels = value;
				OnPropertyChanged(nameof(VerticalScaleElevationBaseLevels));
			}
		}
		
		private EnvLineStyle _verticalScaleSelectedLineStyle = null;
		public EnvLineStyle VerticalScaleSelectedLineStyle
		{
			get => _verticalScaleSelectedLineStyle;
			set
			{
				_verticalScaleSelectedLineStyle = value;
				OnPropertyChanged(nameof(VerticalScaleSelectedLineStyle));
			}
		}
		
		private List<EnvLineStyle> _verticalScaleLineStyles = null;
		public List<EnvLineStyle> VerticalScaleLineStyles
		{
			get => _verticalScaleLineStyles;
			set
			{
				_verticalScaleLineStyles = value;
				OnPropertyChanged(nameof(VerticalScaleLineStyles));
			}
		}
		
		private bool _verticalScaleLeftSpotElevation = true;
		public bool VerticalScaleLeftSpotElevation
		{
			get => _verticalScaleLeftSpotElevation;
			set
			{
				_verticalScaleLeftSpotElevation = value;
				OnPropertyChanged(nameof(VerticalScaleLeftSpotElevation));
			}
		}
		
		
		private bool _verticalScaleRightSpotElevation = true;
		public bool VerticalScaleRightSpotElevation
		{
			get => _verticalScaleRightSpotElevation;
			set
			{
				_verticalScaleRightSpotElevation = value;
				OnPropertyChanged(nameof(VerticalScaleRightSpotElevation));
			}
		}
		
		private EnvSpotElevationType _verticalScaleSelectedSpotElevationType = null;
		public EnvSpotElevationType VerticalScaleSelectedSpotElevationType
		{
			get => _verticalScaleSelectedSpotElevationType;
			set
			{
				_verticalScaleSelectedSpotElevationType = value;
				OnPropertyChanged(nameof(VerticalScaleSelectedSpotElevationType));
			}
		}
		
		private List<EnvSpotElevationType> _verticalScaleSpotElevationTypes = null;
		public List<EnvSpotElevationType> VerticalScaleSpotElevationTypes
		{
			get => _verticalScaleSpotElevationTypes;
			set
			{
				_verticalScaleSpotElevationTypes = value;
				OnPropertyChanged(nameof(VerticalScaleSpotElevationTypes));
			}
		}
		
		/// <summary>
		/// Text form of the distance; storage uses only DistanceToFrontLineInternal, as it does for
		/// the back line.
		/// </summary>
		private string _distanceToFrontLine;
		public string DistanceToFrontLine
		{
			get => _distanceToFrontLine;
			set
			{
				_distanceToFrontLine = value;
				OnPropertyChanged(nameof(DistanceToFrontLine));
			}
		}
		
		private double _distanceToFrontLineInternal = 0;
		public double DistanceToFrontLineInternal
		{
			get => _distanceToFrontLineInternal;
			set
			{
				_distanceToFrontLineInternal = value;
				OnPropertyChanged(nameof(DistanceToFrontLineInternal));
			}
		}
		
		private string _distanceToBackLine;
		public string DistanceToBackLine
		{
			get => _distanceToBackLine;
			set
			{
				_distanceToBackLine = value;
				OnPropertyChanged(nameof(DistanceToBackLine));
			}
		}
		
		private double _distanceToBackLineInternal = 0;
		public double DistanceToBackLineInternal
		{
			get => _distanceToBackLineInternal;
			set
			{
				_distanceToBackLineInternal = value;
				OnPropertyChanged(nameof(DistanceToBackLineInternal));
			}
		}
		
		private bool _adjacentCategoryToposurface = true;
		public bool AdjacentCategoryToposurface
		{
			get => _adjacentCategoryToposurface;
			set
			{
				_adjacentCategoryToposurface = value;
				OnPropertyChanged(nameof(AdjacentCategoryToposurface));
			}
		}
		

		private bool _adjacentCategoryToposolid = true;
		public bool AdjacentCategoryToposolid
		{
			get => _adjacentCategoryToposolid;
			set
			{
				_adjacentCategoryToposolid = value;
				OnPropertyChanged(nameof(AdjacentCategoryToposolid));
			}
		}
		
		/// <summary>
		/// Cleared by InitiateData for Revit versions below 2024, after storage has been read.
		/// </summary>
		private bool _toposolidCategoryVisible = true;
		public bool ToposolidCategoryVisible
		{
			get => _toposolidCategoryVisible;
			set
			{
				_toposolidCategoryVisible = value;
				OnPropertyChanged(nameof(ToposolidCategoryVisible));
			}
		}
		
		
		private bool _adjacentCategoryFloor = true;
		public bool AdjacentCategoryFloor
		{
			get => _adjacentCategoryFloor;
			set
			{
				_adjacentCategoryFloor = value;
				OnPropertyChanged(nameof(AdjacentCategoryFloor));
			}
		}

		private bool _adjacentCategoryRoof = true;
		public bool AdjacentCategoryRoof
		{
			get => _adjacentCategoryRoof;
			set
			{
				_adjacentCategoryRoof = value;
				OnPropertyChanged(nameof(AdjacentCategoryRoof));
			}
		}
		
		private bool _adjacentCategoryStairsRamp = true;
		public bool AdjacentCategoryStairsRamp
		{
			get => _adjacentCategoryStairsRamp;
			set
			{
				_adjacentCategoryStairsRamp = value;
				OnPropertyChanged(nameof(AdjacentCategoryStairsRamp));
			}
		}
		
		private bool _adjacentCategoryRoad = true;
		public bool AdjacentCategoryRoad
		{
			get => _adjacentCategoryRoad;
			set
			{
				_adjacentCategoryRoad = value;
				OnPropertyChanged(nameof(AdjacentCategoryRoad));
			}
		}
		
		private bool _adjacentCategoryHardscape = true;
		public bool AdjacentCategoryHardscape
		{
			get => _adjacentCategoryHardscape;
			set
			{
				_adjacentCategoryHardscape = value;
				OnPropertyChanged(nameof(AdjacentCategoryHardscape));
			}
		}
		
		/// <summary>
		/// Cleared by InitiateData for Revit versions below 2022, together with
		/// AdjacentCategoryHardscape.
		/// </summary>
		private bool _hardscapeCategoryVisible = true;
		public bool HardscapeCategoryVisible
		{
			get => _hardscapeCategoryVisible;
			set
			{
				_hardscapeCategoryVisible = value;
				OnPropertyChanged(nameof(HardscapeCategoryVisible));
			}
		}
		
		private bool _analyzeAdjacentSurfacesFromLinks = true;
		public bool AnalyzeAdjacentSurfacesFromLinks
		{
			get => _analyzeAdjacentSurfacesFromLinks;
			set
			{
				_analyzeAdjacentSurfacesFromLinks = value;
				OnPropertyChanged(nameof(AnalyzeAdjacentSurfacesFromLinks));
			}
		}
		
		/// <summary>
		/// Runs on every close of the main window. If neither ApplyMet nor CloseMet ran first,
		/// closing by the title bar is recorded as a close, so IsApply stays false and
		/// IsCloseButton becomes true.
		/// </summary>
		private void _ownerWindow_Closing(object sender, CancelEventArgs e)
		{
			// The pending selection is cancelled before the flags are checked, and this happens
			// whichever way the window is closed.
			PressKey.CancelSelection();
			if (!IsApply && !IsCloseButton) IsCloseButton = true;
		}

		/// <summary>
		/// Clears apply and sets close before closing; the Closing handler then sees IsCloseButton
		/// already true and leaves it.
		/// </summary>
		private void CloseMet(ICloseable obj)
		{
			IsApply = false;
			IsCloseButton = true;
			obj?.Close();
		}
		/// <summary>
		/// Sets IsApply before closing so the Closing handler that runs during Close does not
		/// overwrite the result with a close.
		/// </summary>
		private void ApplyMet(ICloseable obj)
		{
			IsApply = true;
			IsCloseButton = false;
			obj?.Close();
		}

		/// <summary>
		/// Acts only when the argument is a Window and writes the result to that window's
		/// DataContext, which is the clone for the settings form.
		/// </summary>
		private void CloseVertical(ICloseable obj)
		{
			if (obj is Window window)
			{
				((MainViewModel)(window).DataContext).IsApplyVertical = false;
				obj?.Close();
			}
		}

		/// <summary>
		/// Applies at once when the chosen elevation base and spot elevation type agree; otherwise
		/// a Yes/No warning decides, and No or cancel leaves the form open with nothing applied.
		/// </summary>
		private void ApplyVertical(ICloseable obj)
		{
			if (obj is Window window)
			{
				// The result is true when the pair agrees or when the window has no MainViewModel
				// as its DataContext.
				bool isCollide = CheckIfCurrentElevationBaseAndSpotElevationTypeEquals(window);
				if (isCollide)
				{
					((MainViewModel)(window).DataContext).IsApplyVertical = true;
					obj?.Close();
				}
				else
				{
					TaskDialog windowConflict =
						new TaskDialog(nameof(L_T078_Dialog_Title_New).Localize());
					windowConflict.MainContent = nameof(L_T079_Dialog_Message_New).Localize();
					windowConflict.AllowCancellation = true;
					windowConflict.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
					windowConflict.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No;
					// Show blocks until the user answers; AllowCancellation lets Escape close the
					// dialog, which counts as not Yes.
					TaskDialogResult windowConflictResult = windowConflict.Show();
					if (windowConflictResult == TaskDialogResult.Yes)
					{
						((MainViewModel)(window).DataContext).IsApplyVertical = true;
						obj?.Close();
					}
				}

			}
		}
		
		/// <summary>
		/// Flips pick mode and cancels any selection in progress; the argument is ignored.
		/// </summary>
		private void PickWallsOrFacesAction(ICloseable obj)
		{
			PickWallsMode = !PickWallsMode;
			PressKey.CancelSelection();
		}
		
		/// <summary>
		/// Opens the settings form modally over the main window, backed by a clone of this instance
		/// so the user's edits do not touch this object until Apply.
		/// </summary>
		private void ShowVerticalScaleSettingsFormAction(ICloseable obj)
		{
			var verticalScaleSettingsForm = new VerticalScaleSettingsForm();
			verticalScaleSettingsForm.DataContext = new MainViewModel(this, verticalScaleSettingsForm);
			verticalScaleSettingsForm.Owner = _ownerWindow;
			
			// ShowDialog blocks until the form closes, so the flag read below is already final.
			verticalScaleSettingsForm.ShowDialog();
			if (((MainViewModel)verticalScaleSettingsForm.DataContext).IsApplyVertical)
			{
				SaveVerticalScaleFormData((MainViewModel)verticalScaleSettingsForm.DataContext);
			}
		}

		/// <summary>
		/// Copies the form's final vertical scale state into this instance's fields. Because fields
		/// are written rather than properties, no PropertyChanged is raised here and the step's
		/// enablement rule is not re-run.
		/// </summary>
		private void SaveVerticalScaleFormData(MainViewModel verticalScaleFormViewModel)
		{
			_verticalScaleStep = verticalScaleFormViewModel.VerticalScaleStep;
			_verticalScaleStepInternal = verticalScaleFormViewModel.VerticalScaleStepInternal;
			// Takes over the form's collection view and lists as objects, so they replace this
			// instance's own.
			_verticalScaleElevationBaseLevels = verticalScaleFormViewModel.VerticalScaleElevationBaseLevels;
			_verticalScaleSelectedElevationBase = verticalScaleFormViewModel.VerticalScaleSelectedElevationBase;
			_verticalScaleLineStyles = verticalScaleFormViewModel.VerticalScaleLineStyles;
			_verticalScaleSelectedLineStyle = verticalScaleFormViewModel.VerticalScaleSelectedLineStyle;
			_verticalScaleLeftSpotElevation = verticalScaleFormViewModel.VerticalScaleLeftSpotElevation;
			_verticalScaleRightSpotElevation = verticalScaleFormViewModel.VerticalScaleRightSpotElevation;
			_verticalScaleSpotElevationTypes = verticalScaleFormViewModel.VerticalScaleSpotElevationTypes;
			_verticalScaleSelectedSpotElevationType = verticalScaleFormViewModel.VerticalScaleSelectedSpotElevationType;
		}
		
		
		/// <summary>
		/// Fills the options for the chosen mode, then applies version limits. In update mode
		/// per-view settings come first and only vertical scale values come from document storage;
		/// in create mode every option comes from document storage.
		/// </summary>
		private void InitiateData(Autodesk.Revit.DB.View elevationView=null)
		{
			PickWallsMode = false;
			if (_updateExistingWallLayout)
			{
				FormTitle = nameof(L_T045_Persistent_Wall_Layout).Localize();
				IsOkEnabled = true;
				// elevationView must be non-null here; only its Id and Name are kept.
				ElevationView = new EnvViewForUpdate { Id = elevationView.Id, Name = elevationView.Name };
				SetupUpdateDataFromViewStorage();
				SetupOnlyVerticalScaleDefaultDataFromStorage();
			}
			else
			{
				FormTitle = nameof(L_T071_Create_Exterior_Wall_Layout).Localize();
				ElevationView = new EnvViewForUpdate();
				SetupDefaultDataFromStorage();
			}
			
			// VersionNumber is parsed as an integer. Example: "2023" is below 2024 but not below
			// 2022, so only the toposolid options are cleared; "2021" clears the hardscape options
			// as well.
			int revitMajorVersion = Convert.ToInt32(_doc.Application.VersionNumber);
			if (revitMajorVersion<2024)
			{
				AdjacentCategoryToposolid = false;
				ToposolidCategoryVisible = false;
				if (revitMajorVersion<2022)
				{
					AdjacentCategoryHardscape = false;
					HardscapeCategoryVisible = false;
				}
			}
		}
		
		/// <summary>
		/// Creates all six commands for this instance and subscribes to the owner window's Closing
		/// event; it runs only from the two main-window constructors.
		/// </summary>
		private void InitiateCommands()
		{
			CloseCommand = new RelayCommand<ICloseable>(obj => CloseMet(obj));
			ApplyCommand = new RelayCommand<ICloseable>(obj => ApplyMet(obj));
			CloseVerticalCommand = new RelayCommand<ICloseable>(obj => CloseVertical(obj));
			ApplyVerticalCommand = new RelayCommand<ICloseable>(obj => ApplyVertical(obj));
			PickWallsOrFaces = new RelayCommand<ICloseable>(obj => PickWallsOrFacesAction(obj));
			ShowVerticalScaleSettingsForm = new RelayCommand<ICloseable>(obj => ShowVerticalScaleSettingsFormAction(obj));
			_ownerWindow.Closing += _ownerWindow_Closing;
		}

		/// <summary>
		/// Gets the line styles a detail line may use by making a temporary line from (0,0,0) to
		/// (1,0,0) in the first non-template plan view, reading its allowed style ids, and rolling
		/// back, so the document is left unchanged. Starting the transaction requires that no other
		/// transaction is open on the document.
		/// </summary>
		public List<EnvLineStyle> GetAllLinesStyles()
		{
			var result = new List<EnvLineStyle>();

			var collector=new FilteredElementCollector(_doc);
			var viewPlan = collector.OfClass(typeof(ViewPlan)).Cast<ViewPlan>().Where(x => !x.IsTemplate)
				.FirstOrDefault();
			using var transaction=new Transaction(_doc);
			transaction.Start(nameof(T006_Do_Transaction));
			var detailCurve = _doc.Create.NewDetailCurve(viewPlan, Line.CreateBound(XYZ.Zero, XYZ.BasisX));
			// Each allowed style id is resolved to its element and wrapped in an EnvLineStyle
			// before the rollback removes the line.
			result = detailCurve.GetLineStyleIds().Select(x => _doc.GetElement(x)).Select(x=>new EnvLineStyle(x)).ToList();
			transaction.RollBack();
			return result;
		}

		
		/// <summary>
		/// Checks that the selected spot elevation type's SPOT_ELEV_LEADER_TERMINATOR integer
		/// matches the chosen elevation base: 2 for top of wall, 0 for bottom, 1 for level
		/// specified. Any other Id, such as a level's ElementId string, takes the default and needs
		/// 2. Returns true when the window has no MainViewModel.
		/// </summary>
		private bool CheckIfCurrentElevationBaseAndSpotElevationTypeEquals(Window windowObject)
		{
			var vm = ((FrameworkElement)windowObject).DataContext as MainViewModel;
			bool isCurrentRelated;
			
			if (vm == null)
			{
				isCurrentRelated = true;
			}
			else
			{
				var elevationBase = vm.VerticalScaleSelectedElevationBase.Id;
				
				var spotElevationTypeId = vm.VerticalScaleSelectedSpotElevationType.Id;
				
				// The type is read from this instance's document, which for the clone is the
				// parent's document.
				SpotDimensionType spotElevationType = (_doc.GetElement(spotElevationTypeId) as SpotDimensionType);
				
				var spotElevtionTypeCollide =
					spotElevationType.get_Parameter(BuiltInParameter.SPOT_ELEV_LEADER_TERMINATOR).AsInteger();

				switch (elevationBase)
				{
					case nameof(SelectedElevationBase.TOP_OF_DESIGNED_WALL):
						isCurrentRelated = spotElevtionTypeCollide == 2;
						break;
					case nameof(SelectedElevationBase.BOTTOM_OF_DESIGNED_WALL):
						isCurrentRelated = spotElevtionTypeCollide == 0;
						break;
					case nameof(SelectedElevationBase.LEVEL_SPECIFIED):
						isCurrentRelated = spotElevtionTypeCollide == 1;
						break;
					default:
						isCurrentRelated = spotElevtionTypeCollide == 2;
						break;
				}
			}
			
			
			return isCurrentRelated;
		}

		/// <summary>
		/// Saves the per-view layout data first and then the document-wide settings, each in its
		/// own committed transaction.
		/// </summary>
		public void StorageData
		(
			Autodesk.Revit.DB.View3D associatedView3D,
			List<XYZ> locationSplinePoints,
			double elevationDiff,
			XYZ sideDetectionVector
		)
		{
			StorageViewData(associatedView3D,locationSplinePoints,elevationDiff,sideDetectionVector);
			StorageVerticalScaleData();
		}
		
		/// <summary>
		/// Writes the layout settings and geometry as JSON on the elevation view element; it does
		/// nothing when ElevationView has no valid Id, as in create mode.
		/// </summary>
		public void StorageViewData
		(
			Autodesk.Revit.DB.View3D associatedView3D,
			List<XYZ> locationSplinePoints,
			double elevationDiff,
			XYZ sideDetectionVector
		)
		{
			if (_elevationView?.Id != null && _elevationView.Id.Equals(ElementId.InvalidElementId) == false)
			{
				var mainViewElement = _doc.GetElement(_elevationView.Id);
				// Stores the internal distance values rather than their text forms, and converts
				// points to SerializableXYZ so JSON can hold them; SetupUpdateDataFromViewStorage
				// reverses these steps.
				var storageData = new StorageData
				{
					JoinWallRegions = JoinWallRegions,
					CutWallRegionByFrontLine = CutWallRegionByFrontLine,
					AlwaysShowThePreviousPhase = AlwaysShowThePreviousPhase,
					ShowVerticalScale = ShowVerticalScale,
              	  	DistanceToFrontLine = 	DistanceToFrontLineInternal,
              	  	DistanceToBackLine = DistanceToBackLineInternal,
              	  	AdjacentCategoryToposurface = AdjacentCategoryToposurface,
              	  	AdjacentCategoryToposolid = AdjacentCategoryToposolid,
              	  	AdjacentCategoryFloor = AdjacentCategoryFloor,
              	  	AdjacentCategoryRoof = AdjacentCategoryRoof,
              	  	AdjacentCategoryStairsRamp = AdjacentCategoryStairsRamp,
              	  	AdjacentCategoryRoad = AdjacentCategoryRoad,
              	  	AdjacentCategoryHardscape = AdjacentCategoryHardscape,
              	  	AdjacentAnalyzeSurfacesFromLink = AnalyzeAdjacentSurfacesFromLinks,
              	  	
					LocationSplineControlPoints = locationSplinePoints.Select(x => new SerializableXYZ(x)).ToList(),
					SideDetect = new SerializableXYZ(sideDetectionVector),
					SolidElevation = elevationDiff,
					AssociatedViewId = associatedView3D.Id.ToString(),
					AssociatedViewName = associatedView3D.Name
				};

				// Serialized with Newtonsoft.Json defaults, and read back with the same library in
				// GetDataFromStorage.
				var storageJson = JsonConvert.SerializeObject(storageData);
				
				using var transaction=new Transaction(_doc);
				// The storage write changes the model, so it is done inside a committed
				// transaction.
				transaction.Start(nameof(T007_Write_Data_To_Storage));
				
				EnvWallLayoutSettingsStorage.StorageWallLayoutJsonData(mainViewElement,storageJson,true);
				
				transaction.Commit();
			}
		}
		
		/// <summary>
		/// Saves the vertical scale choice and a copy of the general options document-wide;
		/// SetupDefaultDataFromStorage reads them back so a new layout starts from the last saved
		/// values.
		/// </summary>
		public void StorageVerticalScaleData()
		{
			// The selected elevation base, line style and spot elevation type must be non-null
			// here, since their Ids are read directly.
			var storageVerticalScaleData = new StorageVerticalScaleData
			{
				VerticalScaleStep = VerticalScaleStepInternal,
              	  	VertivalScaleElevationBaseLevelId = VerticalScaleSelectedElevationBase.Id,
              	  	VerticalScaleLineStyleId = VerticalScaleSelectedLineStyle.Id.ToString(),
              	  	VerticalScaleLeftSpotElevation = VerticalScaleLeftSpotElevation,
              	  	VerticalScaleRightSpotElevation = VerticalScaleRightSpotElevation,
              	  	VerticalScaleSpotElevationTypeId = VerticalScaleSelectedSpotElevationType.Id.ToString(),
              	  	
              	  	JoinWallRegions = JoinWallRegions,
                  	CutWallRegionByFrontLine = CutWallRegionByFrontLine,
                  	AlwaysShowThePreviousPhase = AlwaysShowThePreviousPhase,
                  	ShowVerticalScale = ShowVerticalScale,
              	  	DistanceToFrontLine = DistanceToFrontLineInternal,
              	  	DistanceToBackLine = DistanceToBackLineInternal,
              	  	AdjacentCategoryToposurface = AdjacentCategoryToposurface,
              	  	AdjacentCategoryToposolid = AdjacentCategoryToposolid,
              	  	AdjacentCategoryFloor = AdjacentCategoryFloor,
              	  	AdjacentCategoryRoof = AdjacentCategoryRoof,
              	  	AdjacentCategoryStairsRamp = AdjacentCategoryStairsRamp,
              	  	AdjacentCategoryRoad = AdjacentCategoryRoad,
              	  	AdjacentCategoryHardscape = AdjacentCategoryHardscape,
              	  	AdjacentAnalyzeSurfacesFromLink = AnalyzeAdjacentSurfacesFromLinks
			};
			
			var storageVerticalScaleDataJson = JsonConvert.SerializeObject(storageVerticalScaleData);
			
			using (var transaction = new Transaction(_doc))
			{
				transaction.Start(nameof(T004_Save_Vertical_Scale));
				EnvWallLayoutVerticalScaleSettingsStorage
					.StorageVerticalScaleJsonData(_doc, storageVerticalScaleDataJson, true);
				transaction.Commit();
			}


		}
		
		/// <summary>
		/// Returns null in create mode, when the view has no valid Id, or when the stored string is
		/// empty; otherwise the deserialized per-view data.
		/// </summary>
		private StorageData? GetDataFromStorage()
		{
			StorageData storageData = null;
			if (_elevationView?.Id != null && _elevationView.Id.Equals(ElementId.InvalidElementId) == false)
			{
				var mainViewElement = _doc.GetElement(_elevationView.Id);
				var storageDataJsonString = EnvWallLayoutSettingsStorage.GetWallLayoutJsonData(mainViewElement);
				if (storageDataJsonString != string.Empty)
				{
					storageData = JsonConvert.DeserializeObject<StorageData>(storageDataJsonString);
				}
			}
			
			return storageData;
		}
		
		/// <summary>
		/// Reads the document-wide JSON; an empty string is treated as nothing stored and gives
		/// null.
		/// </summary>
		private StorageVerticalScaleData? GetVerticalScaleDataFromStorage()
		{
			StorageVerticalScaleData storageVerticalScaleData = null;
			var storageVerticalScaleDataJsonString = EnvWallLayoutVerticalScaleSettingsStorage
				.GetVerticalScaleJsonData(_doc);
			if (storageVerticalScaleDataJsonString != string.Empty)
			{
				storageVerticalScaleData = JsonConvert.DeserializeObject<StorageVerticalScaleData>(storageVerticalScaleDataJsonString);
			}

			return storageVerticalScaleData;
		}
		
		/// <summary>
		/// Loads per-view settings into the properties in update mode. With no stored data, the 3D
		/// view, distances and points get empty or zero values and the remaining options keep their
		/// field defaults.
		/// </summary>
		public void SetupUpdateDataFromViewStorage()
		{
			var storageData = GetDataFromStorage();
			if (storageData != null)
			{
				JoinWallRegions = storageData.JoinWallRegions;
				CutWallRegionByFrontLine = storageData.CutWallRegionByFrontLine;
				AlwaysShowThePreviousPhase = storageData.AlwaysShowThePreviousPhase;
				ShowVerticalScale = storageData.ShowVerticalScale;
				
				DistanceToFrontLineInternal = storageData.DistanceToFrontLine;
				DistanceToBackLineInternal = storageData.DistanceToBackLine;
				AdjacentCategoryToposurface = storageData.AdjacentCategoryToposurface;
				AdjacentCategoryToposolid = storageData.AdjacentCategoryToposolid;
				AdjacentCategoryFloor = storageData.AdjacentCategoryFloor;
				AdjacentCategoryRoof = storageData.AdjacentCategoryRoof;
				AdjacentCategoryStairsRamp = storageData.AdjacentCategoryStairsRamp;
				AdjacentCategoryRoad = storageData.AdjacentCategoryRoad;
				AdjacentCategoryHardscape = storageData.AdjacentCategoryHardscape;
				AnalyzeAdjacentSurfacesFromLinks = storageData.AdjacentAnalyzeSurfacesFromLink;
				
				// Converts stored points back to XYZ; the list must exist in the stored data,
				// since it is read without a null check.
				LocationSplineControlPoints = storageData.LocationSplineControlPoints.Select(x => x.ToXYZ()).ToList();
				SideDetectionVector = storageData.SideDetect.ToXYZ();
				SolidElevation = storageData.SolidElevation;
				// ElementId.Parse reads back the string written by ElementId.ToString in
				// StorageViewData.
				Associated3DView = new EnvViewForUpdate
				{
					Id = ElementId.Parse(storageData.AssociatedViewId),
					Name = storageData.AssociatedViewName
				};
			}
			else
			{
				Associated3DView = new EnvViewForUpdate();
				DistanceToFrontLineInternal = 0;
				DistanceToBackLineInternal = 0;
				LocationSplineControlPoints = new List<XYZ>();
			}
		}

		/// <summary>
		/// Used in update mode: fills the vertical scale lists and picks from document storage,
		/// leaving the per-view options untouched. Each list is given one empty placeholder entry
		/// when the document has none, so the pickers always have an item.
		/// </summary>
		public void SetupOnlyVerticalScaleDefaultDataFromStorage()
		{
			var storageVerticalScaleData = GetVerticalScaleDataFromStorage();
			// Helper for unit conversion used below for level elevations and the step default.
			var revitDocumentService = new clOldConnector(_doc);
			VerticalScaleLineStyles = GetAllLinesStyles();
			if (!VerticalScaleLineStyles.Any())
			{
				VerticalScaleLineStyles.Add(new EnvLineStyle());
			}
			
			VerticalScaleSpotElevationTypes =
			( 
				new FilteredElementCollector(_doc).OfClass(typeof(SpotDimensionType))
					?.Cast<SpotDimensionType>().Where(x => x.StyleType == DimensionStyleType.SpotElevation).Select(x => new EnvSpotElevationType(x)).ToList()
			) ?? new List<EnvSpotElevationType> {new ()};
			
			if (!VerticalScaleSpotElevationTypes.Any())
			{
				VerticalScaleSpotElevationTypes.Add(new EnvSpotElevationType());
			}

			// The first three entries are fixed elevation bases identified by their enum names;
			// one entry per level is appended after them.
			var scaleStepSelectedElevationBases = new EnvElevationType[]
			{
				new EnvElevationType(nameof(L_Top_Of_Designed_Wall).Localize(), nameof(SelectedElevationBase.TOP_OF_DESIGNED_WALL), nameof(L_Elevation_Base).Localize()),
				new EnvElevationType(nameof(L_Bottom_Of_Designed_Wall).Localize(), nameof(SelectedElevationBase.BOTTOM_OF_DESIGNED_WALL), nameof(L_Elevation_Base).Localize()),
				new EnvElevationType(nameof(L_Level_Specified).Localize(), nameof(SelectedElevationBase.LEVEL_SPECIFIED), nameof(L_Elevation_Base).Localize())
			}.ToList();
			
			var levelsForElevationBaselInProject = new FilteredElementCollector(_doc).OfClass(typeof(Level)).ToElementIds().ToList();
			foreach (var levelForElevationBase in levelsForElevationBaselInProject)
			{
				var levelObjectForElevationBase = _doc.GetElement(levelForElevationBase);
				var tempLevelForElevationBase = levelObjectForElevationBase as Level;
				// Each level's project elevation is converted to document units and rounded to a
				// whole number for its label. Example: 2999.6 mm gives the label "Level 2: 3000"
				// with the level's Id string as entry Id.
				var levelElevationInDocumentUnitForElection = revitDocumentService.ConvertFromInternalUnits(_doc, tempLevelForElevationBase.ProjectElevation,
					InternalUnitType.UT_Length);
				scaleStepSelectedElevationBases.Add(new EnvElevationType(tempLevelForElevationBase.Name + ": "+
					 round(1, levelElevationInDocumentUnitForElection),tempLevelForElevationBase.Id.ToString(),nameof(L_Elevation_Base).Localize()));
			}

			VerticalScaleElevationBaseLevels = new ListCollectionView(scaleStepSelectedElevationBases);
			((CollectionView)VerticalScaleElevationBaseLevels).GroupDescriptions.Add(new PropertyGroupDescription(nameof(EnvElevationType.GroupName)));
			
			if (storageVerticalScaleData != null)
			{
				// A stored step within 0.00001 of 3.28 is replaced by the result of converting 1.0
				// from meters to feet; any other stored step is used as is.
				if (Math.Abs(storageVerticalScaleData.VerticalScaleStep - 3.28) < 0.00001)
					
				{
					var lengthUnitMetersPropertities = new clLengthUnit(clLengthUnit.UnitsName.METER);
					var lengthUnitFeetPropertities = new clLengthUnit(clLengthUnit.UnitsName.FEET);
					VerticalScaleStepInternal = revitDocumentService.Convert(1.0, lengthUnitMetersPropertities, lengthUnitFeetPropertities);

				}
				else
				{
					VerticalScaleStepInternal = storageVerticalScaleData.VerticalScaleStep;
				}

				// Matches the stored base Id against the entries just built, falling back to the
				// first fixed entry when the level or name is gone.
				VerticalScaleSelectedElevationBase = scaleStepSelectedElevationBases.Where( p => p.Id == storageVerticalScaleData.VertivalScaleElevationBaseLevelId ).FirstOrDefault() ?? scaleStepSelectedElevationBases.FirstOrDefault();
				// Matched by Id string; when nothing matches, the property is left null, unlike
				// the spot elevation type below.
				VerticalScaleSelectedLineStyle = VerticalScaleLineStyles.Where( p => p.Id.ToString() == storageVerticalScaleData.VerticalScaleLineStyleId ).FirstOrDefault();
				VerticalScaleLeftSpotElevation = storageVerticalScaleData.VerticalScaleLeftSpotElevation;
				VerticalScaleRightSpotElevation = storageVerticalScaleData.VerticalScaleRightSpotElevation;
				VerticalScaleSelectedSpotElevationType = VerticalScaleSpotElevationTypes.Where( p => p.Id.ToString() == storageVerticalScaleData.VerticalScaleSpotElevationTypeId ).FirstOrDefault();
				if (VerticalScaleSelectedSpotElevationType == null)
				{
					VerticalScaleSelectedSpotElevationType = VerticalScaleSpotElevationTypes.FirstOrDefault();
				}
				
			}
			else
			{
				// No stored settings: the default step depends on the document's length unit. The
				// metric counts 100 cm, 10 dm, 1 m and 1000 mm all equal one meter, the foot case
				// gives one foot, and an unmatched unit gives 1.0 internal unit.
				var currentUnit = revitDocumentService.GetCurrentUnitForLength(_doc.GetUnits());
				switch (currentUnit)
				{
					case nameof(L_Centimeter_Symbol):
						VerticalScaleStepInternal = revitDocumentService.ConvertToInternalUnits(_doc, 100, InternalUnitType.UT_Length);
						break;
					case nameof(L_Decimeter_Symbol):
						VerticalScaleStepInternal = revitDocumentService.ConvertToInternalUnits(_doc, 10, InternalUnitType.UT_Length);
						break;
					case nameof(L_Meter_Symbol):
						VerticalScaleStepInternal = revitDocumentService.ConvertToInternalUnits(_doc, 1, InternalUnitType.UT_Length);
						break;
					case nameof(L_Millimeter_Symbol):
						VerticalScaleStepInternal = revitDocumentService.ConvertToInternalUnits(_doc, 1000, InternalUnitType.UT_Length);
						break;
					case nameof(L_Foot_Symbol):
						VerticalScaleStepInternal = revitDocumentService.ConvertToInternalUnits(_doc, 1, InternalUnitType.UT_Length);
						break;
					default:
						VerticalScaleStepInternal = 1.0;
						break;
				}
				
				VerticalScaleSelectedElevationBase = scaleStepSelectedElevationBases.FirstOrDefault();
				VerticalScaleSelectedLineStyle = VerticalScaleLineStyles.FirstOrDefault();
				VerticalScaleSelectedSpotElevationType = VerticalScaleSpotElevationTypes.FirstOrDefault();
			}
		}
		
		/// <summary>
		/// Used in create mode: builds the same vertical scale lists as
		/// SetupOnlyVerticalScaleDefaultDataFromStorage and also loads the general options from
		/// document storage, so a new layout starts with the last saved choices.
		/// </summary>
		public void SetupDefaultDataFromStorage()
		{
			var storageVerticalScaleData = GetVerticalScaleDataFromStorage();
			var revitDocumentService = new clOldConnector(_doc);
			VerticalScaleLineStyles = GetAllLinesStyles();
			if (!VerticalScaleLineStyles.Any())
			{
				VerticalScaleLineStyles.Add(new EnvLineStyle());
			}
			
			VerticalScaleSpotElevationTypes =
			( 
				new FilteredElementCollector(_doc).OfClass(typeof(SpotDimensionType))
					?.Cast<SpotDimensionType>().Where(x => x.StyleType == DimensionStyleType.SpotElevation).Select(x => new EnvSpotElevationType(x)).ToList()
			) ?? new List<EnvSpotElevationType> {new ()};
			
			if (!VerticalScaleSpotElevationTypes.Any())
			{
				VerticalScaleSpotElevationTypes.Add(new EnvSpotElevationType());
			}

			var scaleStepSelectedElevationBases = new EnvElevationType[]
			{
				new EnvElevationType(nameof(L_Top_Of_Designed_Wall).Localize(), nameof(SelectedElevationBase.TOP_OF_DESIGNED_WALL), nameof(L_Elevation_Base).Localize()),
				new EnvElevationType(nameof(L_Bottom_Of_Designed_Wall).Localize(), nameof(SelectedElevationBase.BOTTOM_OF_DESIGNED_WALL), nameof(L_Elevation_Base).Localize()),
				new EnvElevationType(nameof(L_Level_Specified).Localize(), nameof(SelectedElevationBase.LEVEL_SPECIFIED), nameof(L_Elevation_Base).Localize())
			}.ToList();
			
			var levelsForElevationBaselInProject = new FilteredElementCollector(_doc).OfClass(typeof(Level)).ToElementIds().ToList();
			foreach (var levelForElevationBase in levelsForElevationBaselInProject)
			{
				var levelObjectForElevationBase = _doc.GetElement(levelForElevationBase);
				var tempLevelForElevationBase = levelObjectForElevationBase as Level;
				var levelElevationInDocumentUnitForElection = revitDocumentService.ConvertFromInternalUnits(_doc, tempLevelForElevationBase.ProjectElevation,
					InternalUnitType.UT_Length);
				scaleStepSelectedElevationBases.Add(new EnvElevationType(tempLevelForElevationBase.Name + ": "+
					 round(1, levelElevationInDocumentUnitForElection),tempLevelForElevationBase.Id.ToString(),nameof(L_Elevation_Base).Localize()));
			}

			VerticalScaleElevationBaseLevels = new ListCollectionView(scaleStepSelectedElevationBases);
			((CollectionView)VerticalScaleElevationBaseLevels).GroupDescriptions.Add(new PropertyGroupDescription(nameof(EnvElevationType.GroupName)));
			
			if (storageVerticalScaleData != null)
			{
				// These general options are those last saved by StorageVerticalScaleData, not a
				// specific view's settings.
				JoinWallRegions = storageVerticalScaleData.JoinWallRegions;
				CutWallRegionByFrontLine = storageVerticalScaleData.CutWallRegionByFrontLine;
				AlwaysShowThePreviousPhase = storageVerticalScaleData.AlwaysShowThePreviousPhase;
				ShowVerticalScale = storageVerticalScaleData.ShowVerticalScale;
				
				DistanceToFrontLineInternal = storageVerticalScaleData.DistanceToFrontLine;
				DistanceToBackLineInternal = storageVerticalScaleData.DistanceToBackLine;
				AdjacentCategoryToposurface = storageVerticalScaleData.AdjacentCategoryToposurface;
				AdjacentCategoryToposolid = storageVerticalScaleData.AdjacentCategoryToposolid;
				AdjacentCategoryFloor = storageVerticalScaleData.AdjacentCategoryFloor;
				AdjacentCategoryRoof = storageVerticalScaleData.AdjacentCategoryRoof;
				AdjacentCategoryStairsRamp = storageVerticalScaleData.AdjacentCategoryStairsRamp;
				AdjacentCategoryRoad = storageVerticalScaleData.AdjacentCategoryRoad;
				AdjacentCategoryHardscape = storageVerticalScaleData.AdjacentCategoryHardscape;
				AnalyzeAdjacentSurfacesFromLinks = storageVerticalScaleData.AdjacentAnalyzeSurfacesFromLink;
				
				// Same step rule as in update mode: a stored value within 0.00001 of 3.28 becomes
				// the meter-to-feet conversion of 1.0.
				if (Math.Abs(storageVerticalScaleData.VerticalScaleStep - 3.28) < 0.00001)
					
				{
					var lengthUnitMetersPropertities = new clLengthUnit(clLengthUnit.UnitsName.METER);
					var lengthUnitFeetPropertities = new clLengthUnit(clLengthUnit.UnitsName.FEET);
					VerticalScaleStepInternal = revitDocumentService.Convert(1.0, lengthUnitMetersPropertities, lengthUnitFeetPropertities);

				}
				else
				{
					VerticalScaleStepInternal = storageVerticalScaleData.VerticalScaleStep;
				}

				VerticalScaleSelectedElevationBase = scaleStepSelectedElevationBases.Where( p => p.Id == storageVerticalScaleData.VertivalScaleElevationBaseLevelId ).FirstOrDefault() ?? scaleStepSelectedElevationBases.FirstOrDefault();
				VerticalScaleSelectedLineStyle = VerticalScaleLineStyles.Where( p => p.Id.ToString() == storageVerticalScaleData.VerticalScaleLineStyleId ).FirstOrDefault();
				VerticalScaleLeftSpotElevation = storageVerticalScaleData.VerticalScaleLeftSpotElevation;
				VerticalScaleRightSpotElevation = storageVerticalScaleData.VerticalScaleRightSpotElevation;
				VerticalScaleSelectedSpotElevationType = VerticalScaleSpotElevationTypes.Where( p => p.Id.ToString() == storageVerticalScaleData.VerticalScaleSpotElevationTypeId ).FirstOrDefault();
				if (VerticalScaleSelectedSpotElevationType == null)
				{
					VerticalScaleSelectedSpotElevationType = VerticalScaleSpotElevationTypes.FirstOrDefault();
				}
				
			}
			else
			{
				// Distances start at zero when nothing is stored; the other options keep their
				// field defaults.
				DistanceToFrontLineInternal = 0;
				DistanceToBackLineInternal = 0;
				
				// Same unit-based default step as in update mode; an unrecognised unit gives 1.0
				// internal unit.
				var currentUnit = revitDocumentService.GetCurrentUnitForLength(_doc.GetUnits());
				switch (currentUnit)
				{
					case nameof(L_Centimeter_Symbol):
						VerticalScaleStepInternal = revitDocumentService.ConvertToInternalUnits(_doc, 100, InternalUnitType.UT_Length);
						break;
					case nameof(L_Decimeter_Symbol):
						VerticalScaleStepInternal = revitDocumentService.ConvertToInternalUnits(_doc, 10, InternalUnitType.UT_Length);
						break;
					case nameof(L_Meter_Symbol):
						VerticalScaleStepInternal = revitDocumentService.ConvertToInternalUnits(_doc, 1, InternalUnitType.UT_Length);
						break;
					case nameof(L_Millimeter_Symbol):
						VerticalScaleStepInternal = revitDocumentService.ConvertToInternalUnits(_doc, 1000, InternalUnitType.UT_Length);
						break;
					case nameof(L_Foot_Symbol):
						VerticalScaleStepInternal = revitDocumentService.ConvertToInternalUnits(_doc, 1, InternalUnitType.UT_Length);
						break;
					default:
						VerticalScaleStepInternal = 1.0;
						break;
				}
				
				// Selects the first fixed elevation base, the first line style and the first spot
				// type, each present because of the placeholders added above.
				VerticalScaleSelectedElevationBase = scaleStepSelectedElevationBases.FirstOrDefault();
				VerticalScaleSelectedLineStyle = VerticalScaleLineStyles.FirstOrDefault();
				VerticalScaleSelectedSpotElevationType = VerticalScaleSpotElevationTypes.FirstOrDefault();
			}
		}
		
		/// <summary>
		/// Rounds z to the nearest multiple of accuracy. Math.Round without a mode rounds halves to
		/// even, so with accuracy 1 the value 2.5 gives 2 and 3.5 gives 4.
		/// </summary>
		private static double round(double accuracy, double z) => Math.Round(z / accuracy, 0) * accuracy;
		
		public event PropertyChangedEventHandler? PropertyChanged;

		/// <summary>
		/// CallerMemberName supplies the caller's name when no argument is given, though each
		/// setter here passes the name explicitly.
		/// </summary>
		protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) =>
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
