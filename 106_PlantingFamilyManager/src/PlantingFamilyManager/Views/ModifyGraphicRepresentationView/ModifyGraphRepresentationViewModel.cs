/*
 * Drives a WPF dialog in a Revit add-in that picks, per view type and detail level, the geometry
 * shown for a planting family type, along with its plan symbol size, filled region color and
 * center mark. Radio-style flags set Selected3dLibrary or Selected2dLibrary, whose setters load
 * and cache one ListCollectionView per library and expose it as Planting3dGeometries or
 * Planting2dGeometries. A pick in that list is copied into per-library and per-detail-level
 * selections unless _IsFired is off. The setup methods and RestoreGraphicState read stored state
 * back, and StorageData writes it as JSON to every type of the owning family.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Commands;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Storages;
using PlantingFamilyManager.Entities;
using Newtonsoft.Json;
using PlantingFamilyManager.Main;
using System.IO;
using System.ComponentModel;
using PlantingFamilyManager.Entities.BaseEntities;
using PlantingFamilyManager.Entities.EnvFamilyElements;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using System.Windows.Media;
using System.Windows.Controls;
using PlantingFamilyManager.Handlers;
using System.Windows.Data;
using PlantingFamilyManager.Enums;
using PlantingFamilyManager.Common;
using System.Windows;
using EnvironmentTextBox;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using Microsoft.Win32;
using clLengthUnit = ValidatorForBigValues.Modules.clLengthUnit; // which 071 holds

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView
{
    /// <summary>
    /// Nearly every setter raises PropertyChanged so bound controls refresh. Several setters also
    /// have side effects: registry writes, library loading, center mark clamping and selection
    /// propagation. Assigning a property is therefore not the same as assigning its field, and the
    /// setup methods write fields directly wherever those side effects must not run.
    /// </summary>
    public class ModifyGraphRepresentationViewModel :
        INotifyPropertyChanged
    {
        /// <summary>
        /// Active Revit document. Every storage read and write, each Transaction and each library
        /// load goes through it, and AddNewShapeAction refuses to run while its PathName is empty.
        /// </summary>
        private Document _Doc;
        private int _SelectedTabIndex;
        /// <summary>
        /// Never assigned on its own: SelectedTabIndex derives it, so it stays in step with the
        /// visible tab.
        /// </summary>
        private ViewType _SelectedViewType;
        /// <summary>
        /// When false, one geometry serves all three detail levels: ControlElementsOfNotNeedDetails
        /// and the else branches of UpdateAll3DSelectedItems and UpdateAll2DSelectedItems copy it
        /// across.
        /// </summary>
        private bool _NeedDetails;
        /// <summary>
        /// Each detail tab index is paired with a level field that its setter derives: 0 gives
        /// Coarse, 1 gives Medium and 2 gives Fine.
        /// </summary>
        private int _Selected3dDetailsTabIndex;
        private ViewDetailLevel _Selected3dDetailLevel;
        private int _Selected2dDetailsTabIndex;
        private ViewDetailLevel _Selected2dDetailLevel;
        /// <summary>
        /// The constructor seeds this from the registry by writing the field, not the property, so
        /// start-up neither writes the registry back nor reloads the custom collections.
        /// </summary>
        private string _CustomCollectionFolderPath;
        /// <summary>
        /// Holds the selection in the currently shown 3D list. The next fields keep the last pick
        /// per library (solid, line, default 2D, custom 3D and 2D, RPC), and the Coarse/Medium/Fine
        /// fields below keep what is stored per detail level.
        /// </summary>
        private EnvViewGeometryEntity _SelectedPlantingGeometry3d;
        private EnvViewGeometryEntity _SelectedPlantingGeometry2d;
        private EnvViewGeometryEntity _SelectedPlantingGeometrySolidShape3d;
        private EnvViewGeometryEntity _SelectedPlantingGeometryLineShape3d;
        private EnvViewGeometryEntity _SelectedPlantingGeometryDefault2d;
        private EnvViewGeometryEntity _SelectedPlantingGeometryCustom3d;
        private EnvViewGeometryEntity _SelectedPlantingGeometryCustom2d;
        private EnvViewGeometryEntity _SelectedPlantingGeometryRPC3d;
        private EnvPlantingParameter _SelectedImageParameter;
        private ObservableCollection<EnvPlantingParameter> _ImageParameters;
        /// <summary>
        /// When true, the plan symbol size is treated as set, which turns on the center mark
        /// clamping and the validation in the two Additional*Action methods.
        /// </summary>
        private bool _IsPlanSymbolSizeSetted;
        /// <summary>
        /// Compared directly with _CenterMarkSizeInPlan and divided into it, so both must be in the
        /// same unit.
        /// </summary>
        private double _PlanSymbolSize;
        /// <summary>
        /// These two fields mirror each other: each property setter converts its value through
        /// Converters.ColorConverter and writes the other field directly, so neither setter calls
        /// the other.
        /// </summary>
        private Autodesk.Revit.DB.Color _RevitColor;
        private Brush _ButtonBrush;
        /// <summary>
        /// Fixed list built in the constructor; SelectedCenterMark must be one of these entries for
        /// storage to round-trip.
        /// </summary>
        private List<EnvCenterMark> _CenterMarks;
        private EnvCenterMark _SelectedCenterMark;
        /// <summary>
        /// Size of the center mark in plan, in the same unit as _PlanSymbolSize. The ratio between
        /// the two drives every radius computed for the preview.
        /// </summary>
        private double _CenterMarkSizeInPlan;
        /// <summary>
        /// The fields from here to _VerticalEndPoint hold preview geometry for the center mark.
        /// UpdateCenterMarkGeometry recomputes them all together from the same radius.
        /// </summary>
        private double _DotRadX;
        private double _DotRadY;
        private Rect _BoxRect;
        private System.Windows.Point _HorizontalStartPoint;
        private System.Windows.Point _HorizontalEndPoint;
        private System.Windows.Point _VerticalStartPoint;
        private System.Windows.Point _VerticalEndPoint;
        /// <summary>
        /// These six per-level selections are what StorageDetailLevelActiveData serializes and
        /// RestoreGraphicState fills back. SetupGeometryPreviews first seeds them with previews of
        /// the current symbol.
        /// </summary>
        private EnvViewGeometryEntity _SelectedPlantingGeometry3dCoarse;
        private EnvViewGeometryEntity _SelectedPlantingGeometry2dCoarse;
        private EnvViewGeometryEntity _SelectedPlantingGeometry3dMedium;
        private EnvViewGeometryEntity _SelectedPlantingGeometry2dMedium;
        private EnvViewGeometryEntity _SelectedPlantingGeometry3dFine;
        private EnvViewGeometryEntity _SelectedPlantingGeometry2dFine;
        /// <summary>
        /// The first two fields point at one of the per-library views that follow and are swapped
        /// whenever a library is chosen. The per-library views are loaded on first use and then
        /// reused.
        /// </summary>
        private ListCollectionView _Planting3dGeometries;
        private ListCollectionView _Planting2dGeometries;
        private ListCollectionView _Planting3dSolidShapeGeometries;
        private ListCollectionView _Planting3dLineShapeGeometries;
        private ListCollectionView _Planting3dCustomGeometries;
        private ListCollectionView _Planting3dRpcGeometries;
        private ListCollectionView _Planting2dDefaultGeometries;
        private ListCollectionView _Planting2dCustomGeometries;
        private ListCollectionView _Planting2dFilledRegionGeometries;
        /// <summary>
        /// Which library feeds each active list. Assigning either property runs Setupselected3drb
        /// or Setupselected2drb.
        /// </summary>
        private LibraryOption3D _Selected3dLibrary;
        private LibraryOption2D _Selected2dLibrary;
        /// <summary>
        /// Commands other than the color picker are created lazily on first read of their property
        /// and cached in these fields.
        /// </summary>
        private ICommand _AddNewShapeCommand;
        private ICommand _BrowseCustomCollectionFolderCommand;
        private Commands.RelayCommand _ShowColorPickerCommand;
        private ICommand _DeleteImageCommand;
        private ICommand _ChangeImageCommand;
        private ICommand _CreateImageParameterCommand;
        private ICommand _AdditionalActionSymbolSizeCommand;
        private ICommand _AdditionalActionCenterSymbolSizeCommand;
        private bool _IsSucceed = false;
        /// <summary>
        /// While false, setting SelectedPlantingGeometry3d or SelectedPlantingGeometry2d stores the
        /// value without propagating it. The list setters and RestoreGraphicState clear it so that
        /// selection writes made during their work do not overwrite the per-library and per-level
        /// picks.
        /// </summary>
        private bool _IsFired = true;
        /// <summary>
        /// Created once in the constructor and reused by every BrowseCustomCollectionFolderAction
        /// call.
        /// </summary>
        private FolderPicker _FolderPicker = null;
        /// <summary>
        /// Set without a change notification. UpdateCustomCollections, Setupselected2drb and
        /// AddNewShapeAction may set it, and InitiateVariables resets it to false.
        /// </summary>
        private bool _IsSetted2dGraphic = false;
        private bool _ApplyFilledRegion = false;
        private bool _IsMasking = false;
        /// <summary>
        /// Initial center mark state; SetupViewModelData overwrites these from storage or with its
        /// own defaults.
        /// </summary>
        private bool _ShowCenterMark = true;
        private bool _CenterMarkFilled = true;
        /// <summary>
        /// Shape flags mirrored from SelectedCenterMark so the view can bind each shape's
        /// visibility separately.
        /// </summary>
        private bool _IsDot = false;
        private bool _IsBox = false;
        private bool _IsCrossed = false;
        private bool _IsPlus = false;
        /// <summary>
        /// The setters keep exactly one 3D flag and one 2D flag true. The initializers leave two 3D
        /// flags true until the constructor's IsSelected3dCustomLibrary assignment clears them.
        /// </summary>
        private bool _IsSelected3dSolidShapeLibrary = true;
        private bool _IsSelected3dLineShapeLibrary = true;
        private bool _IsSelected3dCustomLibrary = false;
        private bool _IsSelected3dRPCLibrary = false;
        private bool _IsSelected2dDefaultLibrary = true;
        private bool _IsSelected2dCustomLibrary = false;
        private bool _IsSelected2dFilledRegionLibrary = false;

        public ModifyGraphRepresentationViewModel(Document activeDoc)
        {
            _Doc = activeDoc;
            // Created eagerly here, unlike the other commands, and exposed through a settable
            // property.
            ShowColorPickerCommand = new Commands.RelayCommand(ShowColorPicker);
            _FolderPicker = new FolderPicker();
            _FolderPicker.Title = "Select folder with custom families";
            // CenterMarkName is what StorageFilledRegionData writes and SetupViewModelData
            // matches, so these Messages texts act as stored keys. Changing one makes stored data
            // fall back to the first mark, the dot. Only the crossed and plus marks start
            // unfilled.
            CenterMarks = new List<EnvCenterMark>()
            {
                new EnvCenterMark() { CenterMarkName = Messages.CenterMarkDot, IsDot = true },
                new EnvCenterMark() { CenterMarkName = Messages.CenterMarkBox, IsBox = true },
                new EnvCenterMark() { CenterMarkName = Messages.CenterMarkCrossed, IsFilled = false, IsCrossed = true },
                new EnvCenterMark() { CenterMarkName = Messages.CenterMarkPlus, IsFilled = false, IsPlus = true }
            };
            // The folder is read before the library flags are set because
            // IsSelected3dCustomLibrary may run Setupselected3drb, which loads the custom
            // collection from _CustomCollectionFolderPath. An empty registry value leaves the path
            // null.
            string registryFolderPath = FileSystemBL.ReadRegistryValue();
            if (!string.IsNullOrEmpty(registryFolderPath))
            {
                _CustomCollectionFolderPath = registryFolderPath;
            }
            // Through the setters: when a library is not already Custom, this assigns
            // Selected3dLibrary or Selected2dLibrary and loads that library's view.
            IsSelected3dCustomLibrary = true;
            IsSelected2dCustomLibrary = true;
            // Assigned through the setters so that the derived fields get set: index 0 gives
            // ThreeD and Coarse for both detail levels.
            SelectedTabIndex = 0;
            Selected2dDetailsTabIndex = 0;
            Selected3dDetailsTabIndex = 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// AddNewShapeAction raises this with the prepared selector view model. Afterwards it reads
        /// FamilyDocument, Setting2d and IsSucceed from that model, so the handler's work decides
        /// the outcome.
        /// </summary>
        public event Action<FamilyGraphicSelectorViewModel> RunFamilySelectorView;

        /// <summary>
        /// Setupselected3drb invokes this on the first choice of the RPC library. With no handler
        /// or a null result, Planting3dGeometries becomes null and the load is tried again on the
        /// next RPC choice.
        /// </summary>
        public event Func<Document, ListCollectionView> RunRPCLoaderView;

        /// <summary>
        /// Its SelectedFamilySymbol supplies the element id for all storage reads and writes, and
        /// SetupSymbolSize reads its parameters. SetupDataImageAndPreviews assigns it.
        /// </summary>
        public PlantingFamilyViewModel OwnerPlantingFamilyViewModel { get; set; }

        public bool IsSetted2dGraphic
        {
            get
            {
                return _IsSetted2dGraphic;
            }
            set
            {
                _IsSetted2dGraphic = value;
            }
        }

        
        public bool IsSucceed
        {
            get
            {
                return _IsSucceed;
            }
            set
            {
                _IsSucceed = value;
                OnPropertyChanged(nameof(IsSucceed));
            }
        }

        public Document Doc
        {
            get { return _Doc; }
            set
            {
                _Doc = value;
                OnPropertyChanged(nameof(Doc));
            }
        }

        /// <summary>
        /// Turning this on clamps the center mark size, but only when the filled region is applied
        /// and the center mark is shown. ApplyFilledRegion and ShowCenterMark repeat the same clamp
        /// when they are turned on. The preview is refreshed in every case.
        /// </summary>
        public bool IsPlanSymbolSizeSetted
        {
            get { return _IsPlanSymbolSizeSetted; }
            set
            {
                _IsPlanSymbolSizeSetted = value;
                if (_IsPlanSymbolSizeSetted)
                {
                    if (_ApplyFilledRegion)
                    {
                        if (_ShowCenterMark)
                        {
                            // A center mark at least as large as the plan symbol is pulled just
                            // below it.
                            if (_CenterMarkSizeInPlan >= _PlanSymbolSize)
                            {
                                // Example: a plan size of 5000 with a center mark of 6000 gives
                                // 4884.6, so the radius formula gives 65 × 0.97692 = 63.5. A
                                // non-positive plan size leaves the value unchanged.
                                double adjustedCenterMarkSizeInPlan = _PlanSymbolSize * 0.9769230769230769;
                                if (adjustedCenterMarkSizeInPlan > 0)
                                {
                                    _CenterMarkSizeInPlan = adjustedCenterMarkSizeInPlan;
                                    OnPropertyChanged(nameof(CenterMarkSizeInPlan));
                                }
                            }
                            else
                            {
                                double centerMarkRelationInPercent = _CenterMarkSizeInPlan / _PlanSymbolSize;
                                // 0.065 × 1000 = 65, so the radius is 65 times the center-to-plan
                                // ratio. It is ≤ 1 whenever the center mark is at most 1/65 of the
                                // plan size; for example, 50 against 5000 gives 0.65.
                                double currentRad = 0.065 * 1000 * centerMarkRelationInPercent;
                                if (currentRad <= 1)
                                {
                                    // This factor sets the ratio to 0.023077, so the radius
                                    // becomes 65 × 0.023077 = 1.5, just above the limit. A plan
                                    // size of 5000 then yields a center mark of about 115.4.
                                    double adjustedCenterMarkSizeInPlan = _PlanSymbolSize * 0.023076923076923078;
                                    if (adjustedCenterMarkSizeInPlan > 0)
                                    {
                                        _CenterMarkSizeInPlan = adjustedCenterMarkSizeInPlan;
                                        OnPropertyChanged(nameof(CenterMarkSizeInPlan));
                                    }
                                }
                            }
                        }
                    }
                }
                // Runs whether or not the clamp fired, so the preview always reflects the new
                // flag.
                UpdateCenterMarkGeometry();
                OnPropertyChanged(nameof(IsPlanSymbolSizeSetted));
            }
        }

        /// <summary>
        /// The names of the region families that the plan size links to its own parameter (the
        /// figure, the canopy, the canopy's main region and the border region of planting items):
        /// resource texts of the manager, so their keys.
        /// </summary>
        public string FigureRegionText => PlantingFamilyManager.Properties.Resources.FigureRegionText;
        public string CanopyRegionText => PlantingFamilyManager.Properties.Resources.CanopyRegionText;
        public string CanopyMainRegionText => PlantingFamilyManager.Properties.Resources.CanopyMainRegionText;
        public string BorderMainRegionForPlantingItemsText => PlantingFamilyManager.Properties.Resources.BorderMainRegionForPlantingItemsText;

        /// <summary>
        /// No clamping here: the value is stored as given and only the preview is refreshed.
        /// AdditionalSymbolSizeAction is where a size is checked against the center mark.
        /// </summary>
        public double PlanSymbolSize
        {
            get { return _PlanSymbolSize; }
            set
            {
                _PlanSymbolSize = value;
                OnPropertyChanged(nameof(PlanSymbolSize));
                UpdateCenterMarkGeometry();
            }
        }

        /// <summary>
        /// Also rebuilds the button brush so a color chosen in ShowColorPicker shows on the button.
        /// Notifications are raised for both properties.
        /// </summary>
        public Autodesk.Revit.DB.Color RevitColor
        {
            get { return _RevitColor; }
            set
            {
                _RevitColor = value;
                _ButtonBrush = Converters.ColorConverter.RevitColorToBrush(_RevitColor);
                OnPropertyChanged(nameof(ButtonBrush));
                OnPropertyChanged(nameof(RevitColor));
            }
        }

        /// <summary>
        /// Inverse of RevitColor: the brush is converted back to a Revit color. SetupViewModelData
        /// uses this path to set its default green.
        /// </summary>
        public Brush ButtonBrush
        {
            get { return _ButtonBrush; }
            set
            {
                _ButtonBrush = value;
                _RevitColor = Converters.ColorConverter.BrushToRevitColor(_ButtonBrush as SolidColorBrush);
                OnPropertyChanged(nameof(ButtonBrush));
                OnPropertyChanged(nameof(RevitColor));
            }
        }

        public List<EnvCenterMark> CenterMarks
        {
            get { return _CenterMarks; }
            set
            {
                _CenterMarks = value;
                OnPropertyChanged(nameof(CenterMarks));
            }
        }

        /// <summary>
        /// Copies the mark's shape into the four Is* flags, testing dot, box, plus and crossed in
        /// that order. A mark with none of them set leaves the previous flags as they were.
        /// </summary>
        public EnvCenterMark SelectedCenterMark
        {
            get { return _SelectedCenterMark; }
            set
            {
                _SelectedCenterMark = value;
                if (_SelectedCenterMark.IsDot)
                {
                    IsDot = true;
                    IsBox = false;
                    IsPlus = false;
                    IsCrossed = false;
                }
                else if (_SelectedCenterMark.IsBox)
                {
                    IsDot = false;
                    IsBox = true;
                    IsPlus = false;
                    IsCrossed = false;
                }
                else if (_SelectedCenterMark.IsPlus)
                {
                    IsDot = false;
                    IsBox = false;
                    IsPlus = true;
                    IsCrossed = false;
                }
                else if (_SelectedCenterMark.IsCrossed)
                {
                    IsDot = false;
                    IsBox = false;
                    IsPlus = false;
                    IsCrossed = true;
                }
                OnPropertyChanged(nameof(SelectedCenterMark));
            }
        }

        /// <summary>
        /// Not clamped here; AdditionalCenterSymbolSizeAction is where a center size is checked
        /// against the plan size. The preview refreshes after each assignment.
        /// </summary>
        public double CenterMarkSizeInPlan
        {
            get { return _CenterMarkSizeInPlan; }
            set
            {
                _CenterMarkSizeInPlan = value;
                OnPropertyChanged(nameof(CenterMarkSizeInPlan));
                UpdateCenterMarkGeometry();
            }
        }

        /// <summary>
        /// Turning this on applies the clamp described at IsPlanSymbolSizeSetted, provided the
        /// center mark is shown and the plan size is set. Turning it off changes no size, and the
        /// preview is then left as it was.
        /// </summary>
        public bool ApplyFilledRegion
        {
            get
            {
                return _ApplyFilledRegion;
            }
            set
            {
                _ApplyFilledRegion = value;
                if (_ApplyFilledRegion)
                {
                    if (_ShowCenterMark)
                    {
                        if (_IsPlanSymbolSizeSetted)
                        {
                            if (_CenterMarkSizeInPlan >= _PlanSymbolSize)
                            {
                                double adjustedCenterMarkSizeInPlan = _PlanSymbolSize * 0.9769230769230769;
                                if (adjustedCenterMarkSizeInPlan > 0)
                                {
                                    _CenterMarkSizeInPlan = adjustedCenterMarkSizeInPlan;
                                    OnPropertyChanged(nameof(CenterMarkSizeInPlan));
                                }
                            }
                            else
                            {
                                double centerMarkRelationInPercent = _CenterMarkSizeInPlan / _PlanSymbolSize;
                                double currentRad = 0.065 * 1000 * centerMarkRelationInPercent;
                                if (currentRad <= 1)
                                {
                                    double adjustedCenterMarkSizeInPlan = _PlanSymbolSize * 0.023076923076923078;
                                    if (adjustedCenterMarkSizeInPlan > 0)
                                    {
                                        _CenterMarkSizeInPlan = adjustedCenterMarkSizeInPlan;
                                        OnPropertyChanged(nameof(CenterMarkSizeInPlan));
                                    }
                                }
                            }
                        }
                    }
                }
                UpdateCenterMarkGeometry();
                OnPropertyChanged(nameof(ApplyFilledRegion));
            }
        }

        public bool IsMasking
        {
            get { return _IsMasking; }
            set
            {
                _IsMasking = value;
                OnPropertyChanged(nameof(IsMasking));
            }
        }

        /// <summary>
        /// Unlike the other two clamp triggers, this one does not test _ApplyFilledRegion. The
        /// center mark size can therefore be adjusted even while UpdateCenterMarkGeometry leaves
        /// the preview untouched because the filled region is off.
        /// </summary>
        public bool ShowCenterMark
        {
            get { return _ShowCenterMark; }
            set
            {
                _ShowCenterMark = value;
                if (_ShowCenterMark)
                {
                    if (_IsPlanSymbolSizeSetted)
                    {
                        if (_CenterMarkSizeInPlan >= _PlanSymbolSize)
                        {
                            double adjustedCenterMarkSizeInPlan = _PlanSymbolSize * 0.9769230769230769;
                            if (adjustedCenterMarkSizeInPlan > 0)
                            {
                                _CenterMarkSizeInPlan = adjustedCenterMarkSizeInPlan;
                                OnPropertyChanged(nameof(CenterMarkSizeInPlan));
                            }
                        }
                        else
                        {
                            double centerMarkRelationInPercent = _CenterMarkSizeInPlan / _PlanSymbolSize;
                            double currentRad = 0.065 * 1000 * centerMarkRelationInPercent;
                            if (currentRad <= 1)
                            {
                                double adjustedCenterMarkSizeInPlan = _PlanSymbolSize * 0.023076923076923078;
                                if (adjustedCenterMarkSizeInPlan > 0)
                                {
                                    _CenterMarkSizeInPlan = adjustedCenterMarkSizeInPlan;
                                    OnPropertyChanged(nameof(CenterMarkSizeInPlan));
                                }
                            }
                        }
                    }
                }
                OnPropertyChanged(nameof(ShowCenterMark));
                UpdateCenterMarkGeometry();
            }
        }

        public bool CenterMarkFilled
        {
            get { return _CenterMarkFilled; }
            set
            {
                _CenterMarkFilled = value;
                OnPropertyChanged(nameof(CenterMarkFilled));
            }
        }

        /// <summary>
        /// DotRadX and DotRadY are always equal: UpdateCenterMarkGeometry writes the same radius to
        /// both.
        /// </summary>
        public double DotRadX
        {
            get { return _DotRadX; }
            set
            {
                _DotRadX = value;
                OnPropertyChanged(nameof(DotRadX));
            }
        }

        public double DotRadY
        {
            get { return _DotRadY; }
            set
            {
                _DotRadY = value;
                OnPropertyChanged(nameof(DotRadY));
            }
        }

        /// <summary>
        /// A square of side 2 × radius centered on the origin, for the box mark.
        /// </summary>
        public Rect BoxRect
        {
            get { return _BoxRect; }
            set
            {
                _BoxRect = value;
                OnPropertyChanged(nameof(BoxRect));
            }
        }

        /// <summary>
        /// As computed, the Horizontal pair lies on x = 0 and spans y from −radius to +radius,
        /// while the Vertical pair lies on y = 0 and spans x. Together they draw the plus mark.
        /// </summary>
        public System.Windows.Point HorizontalStartPoint
        {
            get { return _HorizontalStartPoint; }
            set
            {
                _HorizontalStartPoint = value;
                OnPropertyChanged(nameof(HorizontalStartPoint));
            }
        }

        public System.Windows.Point HorizontalEndPoint
        {
            get { return _HorizontalEndPoint; }
            set
            {
                _HorizontalEndPoint = value;
                OnPropertyChanged(nameof(HorizontalEndPoint));
            }
        }

        public System.Windows.Point VerticalStartPoint
        {
            get { return _VerticalStartPoint; }
            set
            {
                _VerticalStartPoint = value;
                OnPropertyChanged(nameof(VerticalStartPoint));
            }
        }

        public System.Windows.Point VerticalEndPoint
        {
            get { return _VerticalEndPoint; }
            set
            {
                _VerticalEndPoint = value;
                OnPropertyChanged(nameof(VerticalEndPoint));
            }
        }

        public bool IsDot
        {
            get { return _IsDot; }
            set
            {
                _IsDot = value;
                OnPropertyChanged(nameof(IsDot));
            }
        }

        public bool IsBox
        {
            get { return _IsBox; }
            set
            {
                _IsBox = value;
                OnPropertyChanged(nameof(IsBox));
            }
        }

        public bool IsCrossed
        {
            get { return _IsCrossed; }
            set
            {
                _IsCrossed = value;
                OnPropertyChanged(nameof(IsCrossed));
            }
        }

        public bool IsPlus
        {
            get { return _IsPlus; }
            set
            {
                _IsPlus = value;
                OnPropertyChanged(nameof(IsPlus));
            }
        }

        /// <summary>
        /// DeleteImageAction and ChangeImageAction both act on this parameter, and both do nothing
        /// while it is null.
        /// </summary>
        public EnvPlantingParameter SelectedImageParameter
        {
            get { return _SelectedImageParameter; }
            set
            {
                _SelectedImageParameter = value;
                OnPropertyChanged(nameof(SelectedImageParameter));
            }
        }

        public ObservableCollection<EnvPlantingParameter> ImageParameters
        {
            get { return _ImageParameters; }
            set
            {
                _ImageParameters = value;
                OnPropertyChanged(nameof(ImageParameters));
            }
        }

        /// <summary>
        /// Maps 0 to ThreeD, 1 to FloorPlan and 2 to Rendering. Any other index keeps the previous
        /// view type, while the index itself is still stored.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return _SelectedTabIndex; }
            set
            {
                _SelectedTabIndex = value;
                OnPropertyChanged(nameof(SelectedTabIndex));
                switch (_SelectedTabIndex)
                {
                    case 0:
                        _SelectedViewType = ViewType.ThreeD;
                        break;
                    case 1:
                        _SelectedViewType = ViewType.FloorPlan;
                        break;
                    case 2:
                        _SelectedViewType = ViewType.Rendering;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Read-only. AddNewShapeAction, RemovePlantingGeometry and RemoveGeometryIfExists branch
        /// only on ThreeD and FloorPlan, so on the Rendering tab their list work is skipped.
        /// </summary>
        public ViewType SelectedViewType
        {
            get { return _SelectedViewType; }
        }

        /// <summary>
        /// Switching off copies the coarse picks into medium and fine for both views; switching on
        /// leaves the per-level picks as they are.
        /// </summary>
        public bool NeedDetails
        {
            get { return _NeedDetails; }
            set
            {
                _NeedDetails = value;
                OnPropertyChanged(nameof(NeedDetails));
                if (_NeedDetails == false)
                {
                    ControlElementsOfNotNeedDetails();
                }
            }
        }

        /// <summary>
        /// Any index outside 0–2 keeps the previous detail level. UpdateAll3DSelectedItems and
        /// RestoreGraphicState read the derived level, not the index.
        /// </summary>
        public int Selected3dDetailsTabIndex
        {
            get { return _Selected3dDetailsTabIndex; }
            set
            {
                _Selected3dDetailsTabIndex = value;
                OnPropertyChanged(nameof(Selected3dDetailsTabIndex));
                switch (_Selected3dDetailsTabIndex)
                {
                    case 0:
                        _Selected3dDetailLevel = ViewDetailLevel.Coarse;
                        break;
                    case 1:
                        _Selected3dDetailLevel = ViewDetailLevel.Medium;
                        break;
                    case 2:
                        _Selected3dDetailLevel = ViewDetailLevel.Fine;
                        break;
                    default:
                        break;
                }
            }
        }

        public ViewDetailLevel Selected3dDetailLevel
        {
            get { return _Selected3dDetailLevel; }
        }

        /// <summary>
        /// Same mapping as Selected3dDetailsTabIndex, used by UpdateAll2DSelectedItems and
        /// RestoreGraphicState.
        /// </summary>
        public int Selected2dDetailsTabIndex
        {
            get { return _Selected2dDetailsTabIndex; }
            set
            {
                _Selected2dDetailsTabIndex = value;
                OnPropertyChanged(nameof(Selected2dDetailsTabIndex));
                switch (_Selected2dDetailsTabIndex)
                {
                    case 0:
                        _Selected2dDetailLevel = ViewDetailLevel.Coarse;
                        break;
                    case 1:
                        _Selected2dDetailLevel = ViewDetailLevel.Medium;
                        break;
                    case 2:
                        _Selected2dDetailLevel = ViewDetailLevel.Fine;
                        break;
                    default:
                        break;
                }
            }
        }

        public ViewDetailLevel Selected2dDetailLevel
        {
            get { return _Selected2dDetailLevel; }
        }

        /// <summary>
        /// Bound to the active 3D list. Each assignment is pushed to the matching library field and
        /// detail level by UpdateAll3DSelectedItems, except while _IsFired is false.
        /// </summary>
        public EnvViewGeometryEntity SelectedPlantingGeometry3d
        {
            get
            {
                return _SelectedPlantingGeometry3d;
            }
            set
            {
                _SelectedPlantingGeometry3d = value;
                OnPropertyChanged(nameof(SelectedPlantingGeometry3d));
                if (_IsFired)
                {
                    UpdateAll3DSelectedItems();
                }
            }
        }

        /// <summary>
        /// 2D counterpart of SelectedPlantingGeometry3d, propagated by UpdateAll2DSelectedItems.
        /// </summary>
        public EnvViewGeometryEntity SelectedPlantingGeometry2d
        {
            get
            {
                return _SelectedPlantingGeometry2d;
            }
            set
            {
                _SelectedPlantingGeometry2d = value;
                OnPropertyChanged(nameof(SelectedPlantingGeometry2d));
                if (_IsFired)
                {
                    UpdateAll2DSelectedItems();
                }
            }
        }

        /// <summary>
        /// Per-library memory of the last pick. UpdateAll3DSelectedItems and
        /// UpdateAll2DSelectedItems write these; nothing in this class reads them back into the
        /// active selection.
        /// </summary>
        public EnvViewGeometryEntity SelectedPlantingGeometrySolidShape3d
        {
            get { return _SelectedPlantingGeometrySolidShape3d; }
            set
            {
                _SelectedPlantingGeometrySolidShape3d = value;
                OnPropertyChanged(nameof(SelectedPlantingGeometrySolidShape3d));
            }
        }

        public EnvViewGeometryEntity SelectedPlantingGeometryLineShape3d
        {
            get { return _SelectedPlantingGeometryLineShape3d; }
            set
            {
                _SelectedPlantingGeometryLineShape3d = value;
                OnPropertyChanged(nameof(SelectedPlantingGeometryLineShape3d));
            }
        }

        public EnvViewGeometryEntity SelectedPlantingGeometryDefault2d
        {
            get { return _SelectedPlantingGeometryDefault2d; }
            set
            {
                _SelectedPlantingGeometryDefault2d = value;
                OnPropertyChanged(nameof(SelectedPlantingGeometryDefault2d));
            }
        }

        public EnvViewGeometryEntity SelectedPlantingGeometryCustom3d
        {
            get { return _SelectedPlantingGeometryCustom3d; }
            set
            {
                _SelectedPlantingGeometryCustom3d = value;
                OnPropertyChanged(nameof(SelectedPlantingGeometryCustom3d));
            }
        }

        public EnvViewGeometryEntity SelectedPlantingGeometryCustom2d
        {
            get { return _SelectedPlantingGeometryCustom2d; }
            set
            {
                _SelectedPlantingGeometryCustom2d = value;
                OnPropertyChanged(nameof(SelectedPlantingGeometryCustom2d));
            }
        }

        public EnvViewGeometryEntity SelectedPlantingGeometryRPC3d
        {
            get { return _SelectedPlantingGeometryRPC3d; }
            set
            {
                _SelectedPlantingGeometryRPC3d = value;
                OnPropertyChanged(nameof(SelectedPlantingGeometryRPC3d));
            }
        }

        /// <summary>
        /// Each assignment writes the registry and reloads the custom collections, even when the
        /// path is unchanged. BrowseCustomCollectionFolderAction is the caller here.
        /// </summary>
        public string CustomCollectionFolderPath
        {
            get { return _CustomCollectionFolderPath; }
            set
            {
                _CustomCollectionFolderPath = value;
                OnPropertyChanged(nameof(CustomCollectionFolderPath));
                FileSystemBL.WriteRegistryValue(_CustomCollectionFolderPath);
                UpdateCustomCollections();
            }
        }

        /// <summary>
        /// Stored per detail level. StorageDetailLevelActiveData serializes all six, and
        /// ControlElementsOfNotNeedDetails copies Coarse into Medium and Fine.
        /// </summary>
        public EnvViewGeometryEntity SelectedPlantingGeometry3dCoarse
        {
            get
            {
                return _SelectedPlantingGeometry3dCoarse;
            }
            set
            {
                _SelectedPlantingGeometry3dCoarse = value;
                OnPropertyChanged(nameof(SelectedPlantingGeometry3dCoarse));
            }
        }

        public EnvViewGeometryEntity SelectedPlantingGeometry2dCoarse
        {
            get
            {
                return _SelectedPlantingGeometry2dCoarse;
            }
            set
            {
                _SelectedPlantingGeometry2dCoarse = value;
                OnPropertyChanged(nameof(SelectedPlantingGeometry2dCoarse));
            }
        }

        public EnvViewGeometryEntity SelectedPlantingGeometry3dMedium
        {
            get
            {
                return _SelectedPlantingGeometry3dMedium;
            }
            set
            {
                _SelectedPlantingGeometry3dMedium = value;
                OnPropertyChanged(nameof(SelectedPlantingGeometry3dMedium));
            }
        }

        public EnvViewGeometryEntity SelectedPlantingGeometry2dMedium
        {
            get { return _SelectedPlantingGeometry2dMedium; }
            set
            {
                _SelectedPlantingGeometry2dMedium = value;
                OnPropertyChanged(nameof(SelectedPlantingGeometry2dMedium));
            }
        }

        public EnvViewGeometryEntity SelectedPlantingGeometry3dFine
        {
            get { return _SelectedPlantingGeometry3dFine; }
            set
            {
                _SelectedPlantingGeometry3dFine = value;
                OnPropertyChanged(nameof(SelectedPlantingGeometry3dFine));
            }
        }

        public EnvViewGeometryEntity SelectedPlantingGeometry2dFine
        {
            get { return _SelectedPlantingGeometry2dFine; }
            set
            {
                _SelectedPlantingGeometry2dFine = value;
                OnPropertyChanged(nameof(SelectedPlantingGeometry2dFine));
            }
        }

        /// <summary>
        /// _IsFired is cleared around the notification so that any write to
        /// SelectedPlantingGeometry3d made while the list is swapped is stored without overwriting
        /// the per-library and per-level picks.
        /// </summary>
        public ListCollectionView Planting3dGeometries
        {
            get { return _Planting3dGeometries; }
            set
            {
                _IsFired = false;
                _Planting3dGeometries = value;
                OnPropertyChanged(nameof(Planting3dGeometries));
                _IsFired = true;
            }
        }

        public ListCollectionView Planting2dGeometries
        {
            get { return _Planting2dGeometries; }
            set
            {
                _IsFired = false;
                _Planting2dGeometries = value;
                OnPropertyChanged(nameof(Planting2dGeometries));
                _IsFired = true;
            }
        }

        /// <summary>
        /// Each per-library view is filled once by Setupselected3drb or Setupselected2drb, sorted
        /// by Name, and kept for later switches. UpdateCustomCollections replaces the two custom
        /// views.
        /// </summary>
        public ListCollectionView Planting3dSolidShapeGeometries
        {
            get { return _Planting3dSolidShapeGeometries; }
            set
            {
                _Planting3dSolidShapeGeometries = value;
                OnPropertyChanged(nameof(Planting3dSolidShapeGeometries));
            }
        }

        public ListCollectionView Planting3dLineShapeGeometries
        {
            get { return _Planting3dLineShapeGeometries; }
            set
            {
                _Planting3dLineShapeGeometries = value;
                OnPropertyChanged(nameof(Planting3dLineShapeGeometries));
            }
        }

        public ListCollectionView Planting3dCustomGeometries
        {
            get { return _Planting3dCustomGeometries; }
            set
            {
                _Planting3dCustomGeometries = value;
                OnPropertyChanged(nameof(Planting3dCustomGeometries));
            }
        }

        public ListCollectionView Planting3dRpcGeometries
        {
            get { return _Planting3dRpcGeometries; }
            set
            {
                _Planting3dRpcGeometries = value;
                OnPropertyChanged(nameof(Planting3dRpcGeometries));
            }
        }

        public ListCollectionView Planting2dDefaultGeometries
        {
            get { return _Planting2dDefaultGeometries; }
            set
            {
                _Planting2dDefaultGeometries = value;
                OnPropertyChanged(nameof(Planting2dDefaultGeometries));
            }
        }

        public ListCollectionView Planting2dCustomGeometries
        {
            get { return _Planting2dCustomGeometries; }
            set
            {
                _Planting2dCustomGeometries = value;
                OnPropertyChanged(nameof(Planting2dCustomGeometries));
            }
        }

        public ListCollectionView Planting2dFilledRegionGeometries
        {
            get { return _Planting2dFilledRegionGeometries; }
            set
            {
                _Planting2dFilledRegionGeometries = value;
                OnPropertyChanged(nameof(Planting2dFilledRegionGeometries));
            }
        }

        /// <summary>
        /// The equality guard keeps a repeated assignment from reloading. Setupselected3drb swaps
        /// Planting3dGeometries before Selected3dLibrary is announced.
        /// </summary>
        public LibraryOption3D Selected3dLibrary
        {
            get
            {
                LibraryOption3D __result = _Selected3dLibrary;
                return __result;
            }
            set
            {
                if (_Selected3dLibrary != value)
                {
                    _Selected3dLibrary = value;
                    Setupselected3drb();
                    OnPropertyChanged(nameof(Selected3dLibrary));
                }
            }
        }

        /// <summary>
        /// Assigning false does nothing; only true switches library, clearing the other three
        /// flags. Assigning Selected3dLibrary inside may load the library, and the last flag is
        /// announced only after that.
        /// </summary>
        public bool IsSelected3dSolidShapeLibrary
        {
            get
            {
                bool __result = _IsSelected3dSolidShapeLibrary;
                return __result;
            }
            set
            {
                bool __value = value;
                if (__value)
                {
                    _IsSelected3dSolidShapeLibrary = value;
                    _IsSelected3dLineShapeLibrary = false;
                    _IsSelected3dCustomLibrary = false;
                    _IsSelected3dRPCLibrary = false;
                    OnPropertyChanged(nameof(IsSelected3dSolidShapeLibrary));
                    OnPropertyChanged(nameof(IsSelected3dLineShapeLibrary));
                    OnPropertyChanged(nameof(IsSelected3dRPCLibrary));
                    if (Selected3dLibrary != LibraryOption3D.SolidShape)
                    {
                        Selected3dLibrary = LibraryOption3D.SolidShape;
                    }
                    OnPropertyChanged(nameof(IsSelected3dCustomLibrary));
                }
            }
        }

        /// <summary>
        /// Same pattern as IsSelected3dSolidShapeLibrary, selecting the line shape library.
        /// </summary>
        public bool IsSelected3dLineShapeLibrary
        {
            get
            {
                bool __result = _IsSelected3dLineShapeLibrary;
                return __result;
            }
            set
            {
                bool __value = value;
                if (__value)
                {
                    _IsSelected3dLineShapeLibrary = value;
                    _IsSelected3dSolidShapeLibrary = false;
                    _IsSelected3dCustomLibrary = false;
                    _IsSelected3dRPCLibrary = false;
                    OnPropertyChanged(nameof(IsSelected3dLineShapeLibrary));
                    OnPropertyChanged(nameof(IsSelected3dCustomLibrary));
                    OnPropertyChanged(nameof(IsSelected3dRPCLibrary));
                    if (Selected3dLibrary != LibraryOption3D.LineShape)
                    {
                        Selected3dLibrary = LibraryOption3D.LineShape;
                    }
                    OnPropertyChanged(nameof(IsSelected3dSolidShapeLibrary));
                }
            }
        }

        /// <summary>
        /// Same pattern, selecting the custom library loaded from _CustomCollectionFolderPath.
        /// </summary>
        public bool IsSelected3dCustomLibrary
        {
            get
            {
                bool __result = _IsSelected3dCustomLibrary;
                return __result;
            }
            set
            {
                bool __value = value;
                if (__value)
                {
                    _IsSelected3dCustomLibrary = value;
                    _IsSelected3dSolidShapeLibrary = false;
                    _IsSelected3dLineShapeLibrary = false;
                    _IsSelected3dRPCLibrary = false;
                    OnPropertyChanged(nameof(IsSelected3dCustomLibrary));
                    OnPropertyChanged(nameof(IsSelected3dSolidShapeLibrary));
                    OnPropertyChanged(nameof(IsSelected3dRPCLibrary));
                    if (Selected3dLibrary != LibraryOption3D.Custom)
                    {
                        Selected3dLibrary = LibraryOption3D.Custom;
                    }
                    OnPropertyChanged(nameof(IsSelected3dLineShapeLibrary));
                }
            }
        }

        /// <summary>
        /// Same pattern, selecting RPC. The first selection runs RunRPCLoaderView through
        /// Setupselected3drb.
        /// </summary>
        public bool IsSelected3dRPCLibrary
        {
            get
            {
                bool __result = _IsSelected3dRPCLibrary;
                return __result;
            }
            set
            {
                bool __value = value;
                if (__value)
                {
                    _IsSelected3dRPCLibrary = value;
                    _IsSelected3dSolidShapeLibrary = false;
                    _IsSelected3dLineShapeLibrary = false;
                    _IsSelected3dCustomLibrary = false;
                    OnPropertyChanged(nameof(IsSelected3dRPCLibrary));
                    OnPropertyChanged(nameof(IsSelected3dSolidShapeLibrary));
                    OnPropertyChanged(nameof(IsSelected3dCustomLibrary));
                    if (Selected3dLibrary != LibraryOption3D.RPC)
                    {
                        Selected3dLibrary = LibraryOption3D.RPC;
                    }
                    OnPropertyChanged(nameof(IsSelected3dLineShapeLibrary));
                }
            }
        }

        /// <summary>
        /// 2D counterpart of Selected3dLibrary, with the same equality guard.
        /// </summary>
        public LibraryOption2D Selected2dLibrary
        {
            get
            {
                LibraryOption2D __result = _Selected2dLibrary;
                return __result;
            }
            set
            {
                if (_Selected2dLibrary != value)
                {
                    _Selected2dLibrary = value;
                    Setupselected2drb();
                    OnPropertyChanged(nameof(Selected2dLibrary));
                }
            }
        }

        /// <summary>
        /// Assigning false does nothing. The three 2D flags are exclusive in the same way as the 3D
        /// ones.
        /// </summary>
        public bool IsSelected2dDefaultLibrary
        {
            get
            {
                bool __result = _IsSelected2dDefaultLibrary;
                return __result;
            }
            set
            {
                bool __value = value;
                if (__value)
                {
                    _IsSelected2dDefaultLibrary = value;
                    _IsSelected2dCustomLibrary = false;
                    _IsSelected2dFilledRegionLibrary = false;
                    OnPropertyChanged(nameof(IsSelected2dDefaultLibrary));
                    OnPropertyChanged(nameof(IsSelected2dFilledRegionLibrary));
                    if (Selected2dLibrary != LibraryOption2D.Default)
                    {
                        Selected2dLibrary = LibraryOption2D.Default;
                    }
                    OnPropertyChanged(nameof(IsSelected2dCustomLibrary));
                }
            }
        }

        public bool IsSelected2dCustomLibrary
        {
            get
            {
                bool __result = _IsSelected2dCustomLibrary;
                return __result;
            }
            set
            {
                bool __value = value;
                if (__value)
                {
                    _IsSelected2dCustomLibrary = value;
                    _IsSelected2dDefaultLibrary = false;
                    _IsSelected2dFilledRegionLibrary = false;
                    OnPropertyChanged(nameof(IsSelected2dCustomLibrary));
                    OnPropertyChanged(nameof(IsSelected2dFilledRegionLibrary));
                    if (Selected2dLibrary != LibraryOption2D.Custom)
                    {
                        Selected2dLibrary = LibraryOption2D.Custom;
                    }
                    OnPropertyChanged(nameof(IsSelected2dDefaultLibrary));
                }
            }
        }

        public bool IsSelected2dFilledRegionLibrary
        {
            get
            {
                bool __result = _IsSelected2dFilledRegionLibrary;
                return __result;
            }
            set
            {
                bool __value = value;
                if (__value)
                {
                    // Selecting FilledRegion makes Setupselected2drb leave Planting2dGeometries on
                    // whatever list it showed before.
                    _IsSelected2dFilledRegionLibrary = value;
                    _IsSelected2dDefaultLibrary = false;
                    _IsSelected2dCustomLibrary = false;
                    OnPropertyChanged(nameof(IsSelected2dFilledRegionLibrary));
                    OnPropertyChanged(nameof(IsSelected2dCustomLibrary));
                    if (Selected2dLibrary != LibraryOption2D.FilledRegion)
                    {
                        Selected2dLibrary = LibraryOption2D.FilledRegion;
                    }
                    OnPropertyChanged(nameof(IsSelected2dDefaultLibrary));
                }
            }
        }

        public ICommand AddNewShapeCommand
        {
            get
            {
                return _AddNewShapeCommand ?? (_AddNewShapeCommand = new ModifyGraphicButtonClick(() =>
                {
                    AddNewShapeAction();
                }, true));
            }
        }

        /// <summary>
        /// Adds a family chosen from disk to the custom list of the current view. It requires a
        /// saved project and a custom folder, asks before overwriting a same-named entry, hands the
        /// work to the selector view, and saves the result only when that view reports success.
        /// </summary>
        public void AddNewShapeAction()
        {
            // An unsaved document has an empty PathName, which is answered with a warning.
            if (!string.IsNullOrEmpty(Doc.PathName))
            {
                if (!string.IsNullOrEmpty(_CustomCollectionFolderPath))
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog()
                    {
                        Filter = "Rfa files|*.rfa",
                        Multiselect = false,
                        ReadOnlyChecked = true,
                        Title = "Select element...rfa...to create a new Family"
                    };
                    if (openFileDialog.ShowDialog() == true)
                    {
                        // For a file Oak.rfa, FullName becomes "Oak.rfa" and Name becomes "Oak".
                        // Name is what the duplicate check below compares.
                        EnvPlantingGeometry plantingGeomety = new EnvPlantingGeometry()
                        {
                            Path = openFileDialog.FileName,
                            FullName = Path.GetFileName(openFileDialog.FileName),
                            Name = Path.GetFileNameWithoutExtension(openFileDialog.FileName)
                        };
                        string extension = string.Empty;
                        bool rfaNameTwiceOccured = false;
                        EnvPlantingGeometry envPlantingGeometry = null;
                        // The duplicate check compares Name case-sensitively with the custom list
                        // of the current view only. On any other view type the extension stays
                        // empty and no check runs.
                        switch (SelectedViewType)
                        {
                            case ViewType.ThreeD:
                                extension = ".RFA";
                                rfaNameTwiceOccured = Planting3dCustomGeometries.SourceCollection.Cast<EnvPlantingGeometry>().Any(x => x.Name == plantingGeomety.Name);
                                if (rfaNameTwiceOccured == true)
                                {
                                    envPlantingGeometry = Planting3dCustomGeometries.SourceCollection.Cast<EnvPlantingGeometry>().Where(y => y.Name == plantingGeomety.Name).First();
                                }
                                break;
                            case ViewType.FloorPlan:
                                extension = ".RFA";
                                rfaNameTwiceOccured = Planting2dCustomGeometries.SourceCollection.Cast<EnvPlantingGeometry>().Any(x => x.Name == plantingGeomety.Name);
                                if (rfaNameTwiceOccured == true)
                                {
                                    envPlantingGeometry = Planting2dCustomGeometries.SourceCollection.Cast<EnvPlantingGeometry>().Where(y => y.Name == plantingGeomety.Name).First();
                                }
                                break;
                            default:
                                break;
                        }
                        // Answering anything but Yes in the dialog, including cancelling it,
                        // abandons the addition.
                        bool workToContinue = true;
                        if (rfaNameTwiceOccured == true)
                        {
                            TaskDialog taskDialog = new TaskDialog(Messages.WarningMissachType);
                            taskDialog.MainInstruction = Messages.AreYouSureWantToRewiteExistingFamily;
                            taskDialog.AllowCancellation = true;
                            taskDialog.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No;
                            TaskDialogResult res = taskDialog.Show();
                            if (res != TaskDialogResult.Yes)
                            {
                                workToContinue = false;
                            }
                        }
                        if (workToContinue == true)
                        {
                            // The saved name gets a "-1" suffix and the upper-case extension:
                            // "Oak" becomes "Oak-1.RFA".
                            plantingGeomety.NewExtensionFullName = plantingGeomety.Name + "-" + "1" + extension;
                            FamilyGraphicSelectorViewModel famSelectorVm = new FamilyGraphicSelectorViewModel(_Doc, SelectedViewType, plantingGeomety, OwnerPlantingFamilyViewModel);
                            if (famSelectorVm.FamilyDocument != null)
                            {
                                // Continues only when plantingGeomety.Geometries has items once
                                // the selector view model has been built with it.
                                if (CollectionHelper.HasItems<EnvGeometryObject>(plantingGeomety.Geometries))
                                {
                                    RunFamilySelectorView?.Invoke(famSelectorVm);
                                    if (famSelectorVm.FamilyDocument != null)
                                    {
                                        if (famSelectorVm.FamilyDocument.IsValidObject)
                                        {
                                            // Close(false) closes the family document without
                                            // saving it. Any exception from closing is ignored, so
                                            // the flow continues to IsSucceed.
                                            try
                                            {
                                                famSelectorVm.FamilyDocument.Close(false);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                    IsSetted2dGraphic = famSelectorVm.Setting2d;
                                    if (famSelectorVm.IsSucceed)
                                    {
                                        // The family is saved to disk before the list changes. An
                                        // existing same-named entry is then removed, and the new
                                        // one is added through AddNewItem and CommitNew on the
                                        // view.
                                        FileSystemBL.SaveNewlyCreatedFamily(_CustomCollectionFolderPath, plantingGeomety, famSelectorVm, extension);
                                        switch (SelectedViewType)
                                        {
                                            case ViewType.ThreeD:
                                                if (envPlantingGeometry != null)
                                                {
                                                    Planting3dCustomGeometries.Remove(envPlantingGeometry);
                                                }
                                                Planting3dCustomGeometries.AddNewItem(plantingGeomety);
                                                Planting3dCustomGeometries.CommitNew();
                                                break;
                                            case ViewType.FloorPlan:
                                                if (envPlantingGeometry != null)
                                                {
                                                    Planting2dCustomGeometries.Remove(envPlantingGeometry);
                                                }
                                                Planting2dCustomGeometries.AddNewItem(plantingGeomety);
                                                Planting2dCustomGeometries.CommitNew();
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    TaskDialog.Show(Messages.Warning, Messages.FirstSpecifyFamilyLibrary);
                }
            }
            else
            {
                TaskDialog.Show(Messages.Warning, Messages.UnableToProcessWithUnsavedProject);
            }
        }

        public ICommand BrowseCustomCollectionFolderCommand
        {
            get
            {
                return _BrowseCustomCollectionFolderCommand ?? (_BrowseCustomCollectionFolderCommand = new ModifyGraphicButtonClick(() =>
                {
                    BrowseCustomCollectionFolderAction();
                }, true));
            }
        }

        /// <summary>
        /// Passing IntPtr.Zero gives the picker no owner window. A cancelled dialog leaves the path
        /// and the collections unchanged.
        /// </summary>
        public void BrowseCustomCollectionFolderAction()
        {
            var result = _FolderPicker.ShowDialog(IntPtr.Zero, false);
            if (result == true)
            {
                CustomCollectionFolderPath = _FolderPicker.ResultPath;
            }
        }

        public Commands.RelayCommand ShowColorPickerCommand
        {
            get { return _ShowColorPickerCommand; }
            set { _ShowColorPickerCommand = value; }
        }

        public ICommand DeleteImageCommand
        {
            get
            {
                return _DeleteImageCommand ?? (_DeleteImageCommand = new ModifyGraphicButtonClick(() =>
                {
                    DeleteImageAction();
                }, true));
            }
        }

        /// <summary>
        /// The image is cleared by assigning an empty image object, not null. Without a selected
        /// image parameter nothing happens.
        /// </summary>
        public void DeleteImageAction()
        {
            if (SelectedImageParameter == null)
            {
                return;
            }

            EnvAssociatedImage tagImage = new EnvAssociatedImage()
            {
                Name = null,
                Path = null,
                ImageSource = null,
                RelativePath = false,
                ImageTypeId = null
            };
            SelectedImageParameter.ImageValue = tagImage;
        }

        public ICommand ChangeImageCommand
        {
            get
            {
                return _ChangeImageCommand ?? (_ChangeImageCommand = new ModifyGraphicButtonClick(() =>
                {
                    ChangeImageAction();
                }, true));
            }
        }

        /// <summary>
        /// Accepts one PNG file and stores an absolute path with RelativePath false. A cancelled
        /// dialog or a file that no longer exists leaves the parameter as it was.
        /// </summary>
        public void ChangeImageAction()
        {
            if (SelectedImageParameter == null)
            {
                return;
            }

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image Files(.png)|*.PNG";
            openFileDialog.Multiselect = false;
            openFileDialog.ReadOnlyChecked = true;
            openFileDialog.Title = Messages.OpenNewImage;
            if (openFileDialog.ShowDialog() == true)
            {
                if (File.Exists(openFileDialog.FileName))
                {
                    EnvAssociatedImage newTagImage = new EnvAssociatedImage()
                    {
                        Name = Path.GetFileName(openFileDialog.FileName),
                        Path = openFileDialog.FileName,
                        ImageSource = FileSystemBL.GetImageFromFile(openFileDialog.FileName),
                        RelativePath = false,
                        ImageTypeId = null
                    };
                    SelectedImageParameter.ImageValue = newTagImage;
                }
            }
        }

        public ICommand CreateImageParameterCommand
        {
            get
            {
                return _CreateImageParameterCommand ?? (_CreateImageParameterCommand = new ModifyGraphicButtonClick(() =>
                {
                    CreateImageParameterAction();
                }, true));
            }
        }

        public void CreateImageParameterAction()
        {
            CreateNewDataParameter();
        }

        public ICommand AdditionalActionSymbolSizeCommand
        {
            get
            {
                return _AdditionalActionSymbolSizeCommand ?? (_AdditionalActionSymbolSizeCommand = new RelayCommandWithResult(
                    (d) => { return AdditionalSymbolSizeAction(d); }
                ));
            }
        }

        /// <summary>
        /// Validates a plan symbol size typed in the view; false means the value fails. With the
        /// size flag off every value passes. A non-positive size fails. With the filled region and
        /// center mark on, the size must exceed the center mark and keep 65 × center / size above
        /// 1. Example: center 500 and size 5000 give 6.5, which passes, while size 40000 gives
        /// 0.8125, which fails.
        /// </summary>
        public bool AdditionalSymbolSizeAction(double internalSymbolSize)
        {
            bool onWhichErrorCheckThePropertyReact = true;
            if (_IsPlanSymbolSizeSetted)
            {
                if (internalSymbolSize > 0)
                {
                    if (_ApplyFilledRegion)
                    {
                        if (_ShowCenterMark)
                        {
                            // Together with the check below, the size must lie strictly between
                            // the center mark size and 65 times it.
                            if (internalSymbolSize > _CenterMarkSizeInPlan)
                            {
                                double centerMarkRelationInPercent = _CenterMarkSizeInPlan / internalSymbolSize;
                                double currentRad = 0.065 * 1000 * centerMarkRelationInPercent;
                                onWhichErrorCheckThePropertyReact = currentRad > 1;
                            }
                            else
                            {
                                onWhichErrorCheckThePropertyReact = false;
                            }
                        }
                    }
                }
                else
                {
                    onWhichErrorCheckThePropertyReact = false;
                }
            }
            return onWhichErrorCheckThePropertyReact;
        }

        public ICommand AdditionalActionCenterSymbolSizeCommand
        {
            get
            {
                return _AdditionalActionCenterSymbolSizeCommand ?? (_AdditionalActionCenterSymbolSizeCommand = new RelayCommandWithResult(
                    (d) => { return AdditionalCenterSymbolSizeAction(d); }
                ));
            }
        }

        /// <summary>
        /// Validates a center mark size; false means the value fails. Everything passes while the
        /// plan size is not set or the center mark is hidden. Otherwise the value must be positive,
        /// below the plan size and above 1/65 of it. Example: plan 5000 accepts 100 (radius 1.3)
        /// and rejects 50 (radius 0.65).
        /// </summary>
        public bool AdditionalCenterSymbolSizeAction(double internalCenterSymbolSize)
        {
            bool onWhichErrorCheckThePropertyReact;
            if (_IsPlanSymbolSizeSetted)
            {
                if (_ShowCenterMark)
                {
                    if (internalCenterSymbolSize > 0)
                    {
                        if (internalCenterSymbolSize < _PlanSymbolSize)
                        {
                            double centerMarkRelationInPercent = internalCenterSymbolSize / PlanSymbolSize;
                            double currentRad = 0.065 * 1000 * centerMarkRelationInPercent;
                            onWhichErrorCheckThePropertyReact = currentRad > 1;
                        }
                        else
                        {
                            onWhichErrorCheckThePropertyReact = false;
                        }
                    }
                    else
                    {
                        onWhichErrorCheckThePropertyReact = false;
                    }
                }
                else
                {
                    onWhichErrorCheckThePropertyReact = true;
                }
            }
            else
            {
                onWhichErrorCheckThePropertyReact = true;
            }
            return onWhichErrorCheckThePropertyReact;
        }

        /// <summary>
        /// Reloads only custom views that already exist, so a library never opened stays unloaded.
        /// The active list is swapped only when Custom is the selected library. The isGeneric
        /// result of the 2D load overwrites that of the 3D load before it decides
        /// IsSetted2dGraphic.
        /// </summary>
        public void UpdateCustomCollections()
        {
            bool isGeneric = false;
            if (Planting3dCustomGeometries != null)
            {
                Planting3dCustomGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(Doc, _CustomCollectionFolderPath, ViewType.ThreeD, OwnerPlantingFamilyViewModel, null, out isGeneric, false);
                Planting3dCustomGeometries.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                bool result = Selected3dLibrary.Equals(LibraryOption3D.Custom);
                if (result == true)
                {
                    Planting3dGeometries = Planting3dCustomGeometries;
                }
            }
            if (Planting2dCustomGeometries != null)
            {
                Planting2dCustomGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(Doc, _CustomCollectionFolderPath, ViewType.FloorPlan, OwnerPlantingFamilyViewModel, null, out isGeneric, false);
                Planting2dCustomGeometries.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                bool result = Selected2dLibrary.Equals(LibraryOption2D.Custom);
                if (result == true)
                {
                    Planting2dGeometries = Planting2dCustomGeometries;
                }
            }
            if (isGeneric == true)
            {
                IsSetted2dGraphic = true;
            }
        }

        /// <summary>
        /// Example: with the Custom library, NeedDetails on and the Medium tab, the pick goes to
        /// SelectedPlantingGeometryCustom3d and SelectedPlantingGeometry3dMedium. With NeedDetails
        /// off it goes to all three levels instead.
        /// </summary>
        public void UpdateAll3DSelectedItems()
        {
            EnvViewGeometryEntity dependLibraries = null;
            switch (Selected3dLibrary)
            {
                case LibraryOption3D.SolidShape:
                    SelectedPlantingGeometrySolidShape3d = SelectedPlantingGeometry3d;
                    dependLibraries = SelectedPlantingGeometrySolidShape3d;
                    break;
                case LibraryOption3D.LineShape:
                    SelectedPlantingGeometryLineShape3d = SelectedPlantingGeometry3d;
                    dependLibraries = SelectedPlantingGeometryLineShape3d;
                    break;
                case LibraryOption3D.Custom:
                    SelectedPlantingGeometryCustom3d = SelectedPlantingGeometry3d;
                    dependLibraries = SelectedPlantingGeometryCustom3d;
                    break;
                case LibraryOption3D.RPC:
                    SelectedPlantingGeometryRPC3d = SelectedPlantingGeometry3d;
                    dependLibraries = SelectedPlantingGeometryRPC3d;
                    break;
                default:
                    break;
            }
            if (NeedDetails == true)
            {
                switch (Selected3dDetailLevel)
                {
                    case ViewDetailLevel.Undefined:
                        break;
                    case ViewDetailLevel.Coarse:
                        SelectedPlantingGeometry3dCoarse = dependLibraries;
                        break;
                    case ViewDetailLevel.Medium:
                        SelectedPlantingGeometry3dMedium = dependLibraries;
                        break;
                    case ViewDetailLevel.Fine:
                        SelectedPlantingGeometry3dFine = dependLibraries;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                SelectedPlantingGeometry3dCoarse = dependLibraries;
                SelectedPlantingGeometry3dMedium = dependLibraries;
                SelectedPlantingGeometry3dFine = dependLibraries;
            }
        }

        /// <summary>
        /// Only the Default and Custom libraries are mapped. With FilledRegion selected,
        /// dependLibraries stays null, and with NeedDetails off all three 2D levels are set to
        /// null.
        /// </summary>
        public void UpdateAll2DSelectedItems()
        {
            EnvViewGeometryEntity dependLibraries = null;
            switch (Selected2dLibrary)
            {
                case LibraryOption2D.Default:
                    SelectedPlantingGeometryDefault2d = SelectedPlantingGeometry2d;
                    dependLibraries = SelectedPlantingGeometryDefault2d;
                    break;
                case LibraryOption2D.Custom:
                    SelectedPlantingGeometryCustom2d = SelectedPlantingGeometry2d;
                    dependLibraries = SelectedPlantingGeometryCustom2d;
                    break;
                default:
                    break;
            }
            if (NeedDetails == true)
            {
                switch (Selected2dDetailLevel)
                {
                    case ViewDetailLevel.Undefined:
                        break;
                    case ViewDetailLevel.Coarse:
                        SelectedPlantingGeometry2dCoarse = dependLibraries;
                        break;
                    case ViewDetailLevel.Medium:
                        SelectedPlantingGeometry2dMedium = dependLibraries;
                        break;
                    case ViewDetailLevel.Fine:
                        SelectedPlantingGeometry2dFine = dependLibraries;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                SelectedPlantingGeometry2dCoarse = dependLibraries;
                SelectedPlantingGeometry2dMedium = dependLibraries;
                SelectedPlantingGeometry2dFine = dependLibraries;
            }
        }

        /// <summary>
        /// Coarse is the source because it is the level that UpdateAll3DSelectedItems and
        /// UpdateAll2DSelectedItems fill when details are off.
        /// </summary>
        private void ControlElementsOfNotNeedDetails()
        {
            SelectedPlantingGeometry3dMedium = SelectedPlantingGeometry3dCoarse;
            SelectedPlantingGeometry3dFine = SelectedPlantingGeometry3dCoarse;
            SelectedPlantingGeometry2dMedium = SelectedPlantingGeometry2dCoarse;
            SelectedPlantingGeometry2dFine = SelectedPlantingGeometry2dCoarse;
        }

        /// <summary>
        /// Removes the entry from the active list, which is the same view object as the cached
        /// library, so the cached library loses it too.
        /// </summary>
        public void RemovePlantingGeometry(EnvPlantingGeometry plantingGeometryToDelete)
        {
            switch (SelectedViewType)
            {
                case ViewType.ThreeD:
                    Planting3dGeometries.Remove(plantingGeometryToDelete);
                    break;
                case ViewType.FloorPlan:
                    Planting2dGeometries.Remove(plantingGeometryToDelete);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Matches on Path ignoring case and removes only the first match. The Rendering tab and a
        /// missing match both leave the lists unchanged.
        /// </summary>
        public void RemoveGeometryIfExists(string newFilePath)
        {
            EnvPlantingGeometry envPlantingGeometry = null;
            switch (SelectedViewType)
            {
                case ViewType.ThreeD:
                    envPlantingGeometry = Planting3dGeometries.SourceCollection.Cast<EnvPlantingGeometry>().Where(i => i.Path.Equals(newFilePath, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if  (envPlantingGeometry != null)
                    {
                        Planting3dGeometries.Remove(envPlantingGeometry);
                    }
                    break;
                case ViewType.FloorPlan:
                    envPlantingGeometry = Planting2dGeometries.SourceCollection.Cast<EnvPlantingGeometry>().Where(i => i.Path.Equals(newFilePath, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if (envPlantingGeometry != null)
                    {
                        Planting2dGeometries.Remove(envPlantingGeometry);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Loads a library on first use and swaps it into Planting3dGeometries. Both built-in shape
        /// libraries come from ApplicationSettings.GeometryDefaultLibrary, told apart by the
        /// "SolidShape" or "LineShape" argument. The custom library comes from the user folder. The
        /// isGeneric result is not used on the 3D side.
        /// </summary>
        private void Setupselected3drb()
        {
            bool isGeneric = false;
            switch (_Selected3dLibrary)
            {
                case LibraryOption3D.SolidShape:
                    if (Planting3dSolidShapeGeometries == null)
                    {
                        Planting3dSolidShapeGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(Doc, ApplicationSettings.GeometryDefaultLibrary, ViewType.ThreeD, OwnerPlantingFamilyViewModel, "SolidShape", out isGeneric, true);
                        Planting3dSolidShapeGeometries.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    }
                    Planting3dGeometries = Planting3dSolidShapeGeometries;
                    break;
                case LibraryOption3D.LineShape:
                    if (Planting3dLineShapeGeometries == null)
                    {
                        Planting3dLineShapeGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(Doc, ApplicationSettings.GeometryDefaultLibrary, ViewType.ThreeD, OwnerPlantingFamilyViewModel, "LineShape", out isGeneric, true);
                        Planting3dLineShapeGeometries.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    }
                    Planting3dGeometries = Planting3dLineShapeGeometries;
                    break;
                case LibraryOption3D.Custom:
                    if (Planting3dCustomGeometries == null)
                    {
                        Planting3dCustomGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(Doc, _CustomCollectionFolderPath, ViewType.ThreeD, OwnerPlantingFamilyViewModel, null, out isGeneric, false);
                        Planting3dCustomGeometries.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    }
                    Planting3dGeometries = Planting3dCustomGeometries;
                    break;
                case LibraryOption3D.RPC:
                    if (Planting3dRpcGeometries == null) 
                    {
                        // Called lazily because RPC loading can be slow. A null result leaves the
                        // field null, so the next RPC choice calls again.
                        Planting3dRpcGeometries = RunRPCLoaderView?.Invoke(Doc);//this should be get if option RPC is  selected, because in extreme cases this may be slow to load
                        if (Planting3dRpcGeometries != null)
                        {
                            Planting3dRpcGeometries.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                        }
                    }
                    Planting3dGeometries = Planting3dRpcGeometries;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Like Setupselected3drb, but only a load made in this call can set isGeneric. So
        /// IsSetted2dGraphic is raised only the first time a 2D library that reports generic
        /// content is opened.
        /// </summary>
        private void Setupselected2drb()
        {
            bool isGeneric = false;
            switch (_Selected2dLibrary)
            {
                case LibraryOption2D.Default:
                    if (Planting2dDefaultGeometries == null)
                    {
                        Planting2dDefaultGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(Doc, ApplicationSettings.GeometryDefaultLibrary, ViewType.FloorPlan, OwnerPlantingFamilyViewModel, null, out isGeneric, true);
                        Planting2dDefaultGeometries.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

                    }
                    Planting2dGeometries = Planting2dDefaultGeometries;
                    break;
                case LibraryOption2D.Custom:
                    if (Planting2dCustomGeometries == null)
                    {
                        Planting2dCustomGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(Doc, _CustomCollectionFolderPath, ViewType.FloorPlan, OwnerPlantingFamilyViewModel, null, out isGeneric, false);
                        Planting2dCustomGeometries.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    }
                    Planting2dGeometries = Planting2dCustomGeometries;
                    break;
                case LibraryOption2D.FilledRegion:
                    break;
                default:
                    break;
            }
            if (isGeneric == true)
            {
                IsSetted2dGraphic = true;
            }
        }

        /// <summary>
        /// Opens the Revit color dialog preset to the clicked button's background, when that is a
        /// solid brush. A cancel keeps the current color, and the dialog is disposed on every path
        /// through the finally.
        /// </summary>
        private void ShowColorPicker(object control)
        {
            ColorSelectionDialog dialog = new ColorSelectionDialog();
            try
            {
                SolidColorBrush buttonBrush = (control as Button).Background as SolidColorBrush;
                if (buttonBrush != null)
                {
                    dialog.OriginalColor = Converters.ColorConverter.BrushToRevitColor(buttonBrush);
                }
                if (ItemSelectionDialogResult.Canceled == dialog.Show())
                {
                    return; 
                }
                RevitColor = dialog.SelectedColor;
            }
            finally
            {
                ((IDisposable)dialog).Dispose();
            }
        }

        /// <summary>
        /// Acts only while the filled region is applied and the center mark is shown; otherwise
        /// every preview value keeps its last state. Example: plan 5000 and center 500 give a ratio
        /// of 0.1 and a radius of 6.5, so BoxRect is (−6.5, −6.5, 13, 13). A zero or negative size
        /// also leaves the preview as it was.
        /// </summary>
        internal void UpdateCenterMarkGeometry()
        {
            if (_ApplyFilledRegion == true)
            {
                if (_ShowCenterMark == true)
                {
                    if (_IsPlanSymbolSizeSetted == true)
                    {
                        if ((_CenterMarkSizeInPlan > 0) && (_PlanSymbolSize > 0))
                        {
                            var relation = _CenterMarkSizeInPlan / _PlanSymbolSize;
                            DotRadX = 0.065 * 1000 * relation;//0.065 is dot rad if center mark size is 1000 mm
                            DotRadY = 0.065 * 1000 * relation;
                            BoxRect = new Rect(-DotRadX, -DotRadY, 2 * DotRadX, 2 * DotRadY);
                            HorizontalStartPoint = new System.Windows.Point(0, -DotRadY);
                            HorizontalEndPoint = new System.Windows.Point(0, DotRadY);
                            VerticalStartPoint = new System.Windows.Point(-DotRadX, 0);
                            VerticalEndPoint = new System.Windows.Point(DotRadX, 0);
                        }
                    }
                    else
                    {
                        // With no plan size set, a fixed radius of 0.065 × 150 = 9.75 is used
                        // instead of a ratio.
                        DotRadX = 0.065 * 150;//product of 0.065 (according to description of dot radius) and minimum available center mark size
                        DotRadY = 0.065 * 150;//product of 0.065 (according to description of dot radius) and minimum available center mark size
                        BoxRect = new Rect(-DotRadX, -DotRadY, 2 * DotRadX, 2 * DotRadY);
                        HorizontalStartPoint = new System.Windows.Point(0, -DotRadY);
                        HorizontalEndPoint = new System.Windows.Point(0, DotRadY);
                        VerticalStartPoint = new System.Windows.Point(-DotRadX, 0);
                        VerticalEndPoint = new System.Windows.Point(DotRadX, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Names are trimmed and must pass NamingUtils.IsValidName. An invalid name or a closed
        /// dialog does nothing, with no message. A name taken by an existing image parameter shows
        /// a warning. Otherwise the new shared parameter is added to ImageParameters and selected.
        /// </summary>
        private void CreateNewDataParameter()
        {
            string tagName;
            Views.ModifyGraphicRepresentationView.ChildViews.RenameDialog renameDialog = new Views.ModifyGraphicRepresentationView.ChildViews.RenameDialog(Messages.DataParameterName, Messages.NameOfNewDataParameter);
            renameDialog.ShowDialog();
            if (renameDialog.OkClicked)
            {
                tagName = renameDialog.NameTextBox.Text.Trim();
                if (NamingUtils.IsValidName(tagName))
                {
                    bool IMGParameterExist = ParametersBL.CheckIfSharedParameterWithThisNameAlreadyExists(Doc, ImageParameters.Where(c => c.ParameterDataType == EnvDataType.Img), tagName);
                    if (IMGParameterExist)
                    {
                        TaskDialog.Show(Messages.Warning, Messages.ImgParameterWithSuchNameAlreadyExists + EnvSpaces.Space + tagName
                            + EnvSpaces.Space + Messages.AlreadyExistInCurrentProject_ + Messages.EnvNewLine5Spaces + Messages.PleaseTypeAnotherName);
                    }
                    else
                    {
                        EnvPlantingParameter newParameter = ParametersBL.CreateNewImageSharedParameter(Doc, tagName);
                        ImageParameters.Add(newParameter);
                        SelectedImageParameter = newParameter;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the view back to the 3D tab and reloads any custom collections that are already
        /// loaded, picking up changes in the user folder.
        /// </summary>
        public void InitiateVariables()
        {
            IsSetted2dGraphic = false;
            SelectedTabIndex = 0;
            UpdateCustomCollections();
        }

        /// <summary>
        /// Needs OwnerPlantingFamilyViewModel with a SelectedFamilySymbol, because SetupSymbolSize
        /// reads its parameters. Sizes and flags are written to fields so that the clamping setters
        /// do not run during loading. A single UpdateCenterMarkGeometry call at the end builds the
        /// preview from the final values.
        /// </summary>
        public void SetupViewModelData()
        {
            clOldConnector cLengthUnitConvertor = new clOldConnector(Doc);
            SetupSymbolSize(OwnerPlantingFamilyViewModel?.SelectedFamilySymbol, cLengthUnitConvertor);
            StorageDataFilledRegion storageDataFilledRegion = GetFilledRegionDataFromStorage();
            if (storageDataFilledRegion != null)
            {
                _ApplyFilledRegion = true;
                // The color is stored as the decimal string of an ARGB integer. For example,
                // "-16744448" is 0xFF008000, which gives R 0, G 128, B 0. Alpha is dropped when
                // the Revit color is built.
                var read20 = Convert.ToInt32(storageDataFilledRegion.Color);
                var color = System.Drawing.Color.FromArgb(read20);
                RevitColor = new Autodesk.Revit.DB.Color(color.R, color.G, color.B);
                // Matched by display name. An unknown name falls back to the first mark, the dot,
                // and each assignment goes through SelectedCenterMark so the shape flags follow.
                EnvCenterMark tagCenterMark = CenterMarks.Where(i => i.CenterMarkName == storageDataFilledRegion.CenterMarkType).FirstOrDefault();
                if (tagCenterMark != null)
                {
                    SelectedCenterMark = tagCenterMark;
                }
                else
                {
                    SelectedCenterMark = CenterMarks.First();
                }
                // Restored last and directly into the fields, so the stored center mark size is
                // taken as is, without the clamp.
                _ShowCenterMark = storageDataFilledRegion.ShowCenterMark;
                _CenterMarkFilled = storageDataFilledRegion.IsFilledCenterMark;
                _CenterMarkSizeInPlan = storageDataFilledRegion.CenterSizeInPlanDouble;
            }
            else
            {
                // Defaults when nothing is stored: green color, dot mark, center mark hidden and
                // unfilled, and size set to 0.5 converted by clOldConnector from the meter unit to
                // the millimeter unit.
                _ApplyFilledRegion = false;
                ButtonBrush = new SolidColorBrush(Colors.Green);
                SelectedCenterMark = CenterMarks.First();
                double internalUnit = cLengthUnitConvertor.Convert(0.5, new clLengthUnit(clLengthUnit.UnitsName.SI_meter), new clLengthUnit(clLengthUnit.UnitsName.DUT_millimeter));
                _CenterMarkSizeInPlan = internalUnit;
                _ShowCenterMark = false;
                _CenterMarkFilled = false;
            }
            UpdateCenterMarkGeometry();
        }

        /// <summary>
        /// Builds the previews first, then lists the symbol's image parameters.
        /// OwnerPlantingFamilyViewModel is assigned last, so the previews use the argument rather
        /// than the property.
        /// </summary>
        public void SetupDataImageAndPreviews(EnvPlantingFamilySymbol selectedFamilySymbol, PlantingFamilyViewModel plantingFamilyViewModel)
        {
            SetupGeometryPreviews(plantingFamilyViewModel);
            IEnumerable<EnvPlantingParameter> imagesFromSymbol = selectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().Where(i => i.ParameterDataType == EnvDataType.Img);
            UpdateImageParameters(imagesFromSymbol, selectedFamilySymbol.SelectedImageParameter);
            OwnerPlantingFamilyViewModel = plantingFamilyViewModel;
        }

        /// <summary>
        /// The plan size comes from the symbol's parameter named
        /// Messages.PlanSymbolSizeParameterName when one exists; otherwise it is 5.0 converted from
        /// the meter unit to the millimeter unit. Whether it counts as set depends only on the
        /// storage flag read through GetSymbolSizeDataFromStorage.
        /// </summary>
        private void SetupSymbolSize(EnvPlantingFamilySymbol selectedSymbol, clOldConnector cLengthUnitConvertor)
        {
            EnvPlantingParameter storedPlanSynbolSize = selectedSymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().Where(i => i.Name == Messages.PlanSymbolSizeParameterName).FirstOrDefault();
            double internalUnit;
            if (storedPlanSynbolSize != null)
            {
                _PlanSymbolSize = storedPlanSynbolSize.DoubleValue;
            }
            else
            {
                internalUnit = cLengthUnitConvertor.Convert(5.0, new clLengthUnit(clLengthUnit.UnitsName.SI_meter), new clLengthUnit(clLengthUnit.UnitsName.DUT_millimeter));
                _PlanSymbolSize = internalUnit;
            }
            bool isSymbolSize = GetSymbolSizeDataFromStorage();
            if (isSymbolSize == true)
            {
                _IsPlanSymbolSizeSetted = true;
            }
            else
            {
                _IsPlanSymbolSizeSetted = false;
            }
        }

        /// <summary>
        /// One preview object is shared by all three levels of each view: a rendered image of the
        /// temporary 3D view for 3D and the owner's 2D preview control for plan.
        /// </summary>
        private void SetupGeometryPreviews(PlantingFamilyViewModel plantingFamilyViewModel)
        {
            ImageSource imageSource3D = CommonRevitBL.CreateImagePreviewForSpecificView(Doc, ApplicationSettings.TempViews.View3DFamilyId);
            EnvViewGeometryEntity plantingGeometry3DPreview = new EnvViewGeometryEntity(imageSource3D);
            SelectedPlantingGeometry3dCoarse = plantingGeometry3DPreview;
            SelectedPlantingGeometry3dMedium = plantingGeometry3DPreview;
            SelectedPlantingGeometry3dFine = plantingGeometry3DPreview;
            EnvViewGeometryEntity plantingGeometry2DPreview = new EnvViewGeometryEntity(plantingFamilyViewModel.PreviewControl2D);
            SelectedPlantingGeometry2dCoarse = plantingGeometry2DPreview;
            SelectedPlantingGeometry2dMedium = plantingGeometry2DPreview;
            SelectedPlantingGeometry2dFine = plantingGeometry2DPreview;
        }

        /// <summary>
        /// An empty sequence leaves ImageParameters empty with no selection. The given selected
        /// parameter is used as it is, without checking that it belongs to imagesFromSymbol; a null
        /// one falls back to the first entry.
        /// </summary>
        public void UpdateImageParameters(IEnumerable<EnvPlantingParameter> imagesFromSymbol, EnvPlantingParameter selectedImageParameter)
        {
            ImageParameters = new ObservableCollection<EnvPlantingParameter>(imagesFromSymbol);
            bool result = false;
            if (ImageParameters != null)
            {
                if (ImageParameters.Any())
                {
                    result = true;
                    if (selectedImageParameter != null)
                    {
                        SelectedImageParameter = selectedImageParameter;
                    }
                    else
                    {
                        SelectedImageParameter = ImageParameters.FirstOrDefault();
                    }
                }
            }
            if (result == false)
            {
                SelectedImageParameter = null;
            }
        }

        /// <summary>
        /// The symbol id comes from RecoveryStorage when one is present, as in the other storage
        /// methods. The same dialog state is written to every type of the owning family, each write
        /// in its own Transaction, so no other transaction may be open on Doc.
        /// </summary>
        public void StorageData()
        {
            ElementId symbolId = null;
            if (OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage != null) //for cases when we don't have valid previews, and during this process we used temporary views, so the symbol_Id will bi used as temporary, so in this case the cached symbol_Id must be used
            {
                symbolId = OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage?.SymbolIdForPreview;
            }
            else 
            {
                symbolId = OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.Id;
            }
            FamilySymbol selectedSymbol = Doc.GetElement(symbolId) as FamilySymbol;
            Family ownerFamily = selectedSymbol.Family;
            if (ownerFamily != null)
            {
                IEnumerable<ElementId> symbolIds = ownerFamily.GetFamilySymbolIds();
                foreach (ElementId item in symbolIds)
                {
                    StorageFilledRegionData(item);
                    StorageSymbolSizeExistingData(item);
                    StorageDetailLevelActiveData(item);
                }
            }

        }

        /// <summary>
        /// Writes the filled region settings as JSON when applied, and clears any earlier record
        /// otherwise. The color is written as the ARGB integer of an opaque color, the form
        /// SetupViewModelData reads back, for example G 128 alone giving "-16744448".
        /// </summary>
        public void StorageFilledRegionData(ElementId symbolId)
        {
            if (_ApplyFilledRegion == true)
            {
                string backToRead = System.Drawing.Color.FromArgb(RevitColor.Red, RevitColor.Green, RevitColor.Blue).ToArgb().ToString();
                StorageDataFilledRegion infoToStore = new StorageDataFilledRegion() { 
                Color = backToRead,
                CenterMarkType = SelectedCenterMark.CenterMarkName,
                IsFilledCenterMark = CenterMarkFilled,
                ShowCenterMark = ShowCenterMark,
                CenterSizeInPlanDouble = CenterMarkSizeInPlan
                };
                string dataObject = JsonConvert.SerializeObject(infoToStore);
                using (Transaction t = new Transaction(Doc))
                {
                    t.Start(Messages.StoreFilledRegionTransaction);
                    EnvPlantingManagerFilledRegionStorage.StorageJsonData(Doc, symbolId, dataObject, true);
                    t.Commit();
                }
            }
            else
            {
                using (Transaction t = new Transaction(Doc))
                {
                    t.Start(Messages.CleanUpStorageTransaction);
                    EnvPlantingManagerFilledRegionStorage.CleanStorage(Doc, symbolId);//clear info if it was stored but then minimized 
                    t.Commit();
                }
            }
        }

        /// <summary>
        /// Only a flag is stored here; the size itself lives in the symbol parameter that
        /// SetupSymbolSize reads.
        /// </summary>
        public void StorageSymbolSizeExistingData(ElementId symbolId)
        {
            if (_IsPlanSymbolSizeSetted == true)
            {
                using (Transaction t = new Transaction(Doc))
                {
                    t.Start(Messages.SetPlantingSymbolSizeExistingTransaction);
                    EnvPlantingManagerSymbolSize.SetSymbolSizeExisting(Doc, symbolId, true);
                    t.Commit();
                }
            }
            else
            {
                using (Transaction t = new Transaction(Doc))
                {
                    t.Start(Messages.SymbolSizeDataStorageCleanUpTransaction);
                    EnvPlantingManagerSymbolSize.CleanStorage(Doc, symbolId);
                    t.Commit();
                }
            }
        }

        /// <summary>
        /// Each level stores a library name and a geometry key. Example: a custom tree named Oak at
        /// all levels gives Library3DCoarse "Custom" and Geometry3DCoarse "Oak". Preview
        /// placeholders, marked by InitialSymbolGeometry, store null and so are skipped on restore.
        /// The 2D keys are also built with ConvertEnvView3VMToString.
        /// </summary>
        public void StorageDetailLevelActiveData(ElementId symbolId)
        {
            string geometryCoarse3D = ConvertEnvLib3VMToString(SelectedPlantingGeometry3dCoarse);
            string geometryMedium3D = ConvertEnvLib3VMToString(SelectedPlantingGeometry3dMedium);
            string geometryFine3D = ConvertEnvLib3VMToString(SelectedPlantingGeometry3dFine);
            string geometryCoarse2D = ConvertEnvLib2VMToString(SelectedPlantingGeometry2dCoarse);
            string geometryMedium2D = ConvertEnvLib2VMToString(SelectedPlantingGeometry2dMedium);
            string geometryFine2D = ConvertEnvLib2VMToString(SelectedPlantingGeometry2dFine);
            // The active library recorded is the fine level's when details are on and the coarse
            // level's otherwise.
            string activeGeometry3D = _NeedDetails ? geometryFine3D : geometryCoarse3D;
            string activeGeometry2D = _NeedDetails ? geometryFine2D : geometryCoarse2D;
            GraphicStateSnapshot storageDetailLevels = new GraphicStateSnapshot() { 
            NeedDetails = NeedDetails, 
            ActiveLibrary3D = activeGeometry3D,
            Library3DCoarse = geometryCoarse3D,
            Geometry3DCoarse = ConvertEnvView3VMToString(SelectedPlantingGeometry3dCoarse),
            Library3DMedium = geometryMedium3D,
            Geometry3DMedium = ConvertEnvView3VMToString(SelectedPlantingGeometry3dMedium),
            Library3DFine = geometryFine3D,
            Geometry3DFine = ConvertEnvView3VMToString(SelectedPlantingGeometry3dFine),
            ActiveLibrary2D = activeGeometry2D,
            Library2DCoarse = geometryCoarse2D,
            Geometry2DCoarse = ConvertEnvView3VMToString(SelectedPlantingGeometry2dCoarse),
            Library2DMedium = geometryMedium2D,
            Geometry2DMedium = ConvertEnvView3VMToString(SelectedPlantingGeometry2dMedium),
            Library2DFine = geometryFine2D,
            Geometry2DFine = ConvertEnvView3VMToString(SelectedPlantingGeometry2dFine)
            };
            string serelialized = JsonConvert.SerializeObject(storageDetailLevels);
            using (Transaction t = new Transaction(Doc))
            {
                t.Start(Messages.DetailLevelStorageTransaction);
                ExtensibleStorageHelper.SetStoredValue(Doc, symbolId, serelialized);
                t.Commit();
            }
        }

        /// <summary>
        /// An empty stored string means no record and yields null, which SetupViewModelData treats
        /// as the filled region being off.
        /// </summary>
        public StorageDataFilledRegion GetFilledRegionDataFromStorage()
        {
            StorageDataFilledRegion infoToReturn = null;
            ElementId symbolId = null;
            if (OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage != null) //for cases when we don't have valid previews, and during this process we used temporary views, so the symbol_Id will bi used as temporary, so in this case the cached symbol_Id must be used
            {
                symbolId = OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage?.SymbolIdForPreview;
            }
            else
            {
                symbolId = OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.Id;
            }
            var storedFilledRegionJson = EnvPlantingManagerFilledRegionStorage.GetJsonData(Doc, symbolId);
            if (storedFilledRegionJson != string.Empty)
            {
                infoToReturn = JsonConvert.DeserializeObject<StorageDataFilledRegion>(storedFilledRegionJson);
            }
            return infoToReturn;
        }

        public bool GetSymbolSizeDataFromStorage()
        {
            bool isSymbolSize = false;
            ElementId symbolId = null;
            if (OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage != null) //for cases when we don't have valid previews, and during this process we used temporary views, so the symbol_Id will bi used as temporary, so in this case the cached symbol_Id must be used
            {
                symbolId = OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage?.SymbolIdForPreview;
            }
            else
            {
                symbolId = OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.Id;
            }
            isSymbolSize = EnvPlantingManagerSymbolSize.IsSymbolSizeExists(Doc, symbolId);
            return isSymbolSize;
        }

        /// <summary>
        /// Reapplies a snapshot written by StorageDetailLevelActiveData. _IsFired stays false
        /// throughout, so the selection writes do not copy into other levels, and the finally
        /// resets it even on an exception. Restoring NeedDetails false runs
        /// ControlElementsOfNotNeedDetails before any geometry is set.
        /// </summary>
        public void RestoreGraphicState()
        {
            ElementId symbolId = OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage != null ? OwnerPlantingFamilyViewModel.SelectedFamilySymbol.RecoveryStorage.SymbolIdForPreview : OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.Id;
            string json = ExtensibleStorageHelper.GetStoredValue(Doc, symbolId);

            if (!string.IsNullOrEmpty(json))
            {
                GraphicStateSnapshot loadedEnvLevel = JsonConvert.DeserializeObject<GraphicStateSnapshot>(json);
                if (loadedEnvLevel == null)
                {
                    return;
                }
                _IsFired = false;
                try
                {
                    NeedDetails = loadedEnvLevel.NeedDetails;

                    if (Enum.TryParse(loadedEnvLevel.ActiveLibrary3D, out LibraryOption3D libraryOption3D))
                    {
                        // Each lookup also sets Selected3dLibrary to that level's library, which
                        // loads the library so the lookup has a source. The active library is
                        // assigned afterwards and wins.
                        EnvViewGeometryEntity geometry3DCoarse = GetEnvViewGeometry3dEntityFromString(loadedEnvLevel.Library3DCoarse, loadedEnvLevel.Geometry3DCoarse);
                        EnvViewGeometryEntity geometry3DMedium = GetEnvViewGeometry3dEntityFromString(loadedEnvLevel.Library3DMedium, loadedEnvLevel.Geometry3DMedium);
                        EnvViewGeometryEntity geometry3DFine = GetEnvViewGeometry3dEntityFromString(loadedEnvLevel.Library3DFine, loadedEnvLevel.Geometry3DFine);
                        if (geometry3DCoarse != null)
                        {
                            SelectedPlantingGeometry3dCoarse = geometry3DCoarse;
                        }
                        if (geometry3DMedium != null)
                        {
                            SelectedPlantingGeometry3dMedium = geometry3DMedium;
                        }
                        if (geometry3DFine != null)
                        {
                            SelectedPlantingGeometry3dFine = geometry3DFine;
                        }
                        // Parses the same ActiveLibrary3D string as the outer test, so whenever
                        // the outer test passes, so does this one.
                        if (Enum.TryParse(loadedEnvLevel.ActiveLibrary3D, out LibraryOption3D envLibraryOption3D))
                        {
                            Selected3dLibrary = envLibraryOption3D;
                            SetupRadioButtonsFromLastSaveState(envLibraryOption3D);
                        }
                        // The visible selection follows the current detail tab. Since _IsFired is
                        // off, it is stored without being copied to the library and level fields.
                        if (NeedDetails == true)
                        {
                            if (Selected3dDetailLevel == ViewDetailLevel.Coarse)
                            {
                                SelectedPlantingGeometry3d = geometry3DCoarse;
                            }
                            else if (Selected3dDetailLevel == ViewDetailLevel.Medium)
                            {
                                SelectedPlantingGeometry3d = geometry3DMedium;
                            }
                            else if (Selected3dDetailLevel == ViewDetailLevel.Fine)
                            {
                                SelectedPlantingGeometry3d = geometry3DFine;
                            }
                        }
                        else
                        {
                            SelectedPlantingGeometry3d = geometry3DCoarse;
                        }
                    }
                    if (Enum.TryParse(loadedEnvLevel.ActiveLibrary2D, out LibraryOption2D libraryOption2D))
                    {
                        EnvViewGeometryEntity geometry2DCoarse = GetEnvViewGeometry2dEntityFromString(loadedEnvLevel.Library2DCoarse, loadedEnvLevel.Geometry2DCoarse);
                        EnvViewGeometryEntity geometry2DMedium = GetEnvViewGeometry2dEntityFromString(loadedEnvLevel.Library2DMedium, loadedEnvLevel.Geometry2DMedium);
                        EnvViewGeometryEntity geometry2DFine = GetEnvViewGeometry2dEntityFromString(loadedEnvLevel.Library2DFine, loadedEnvLevel.Geometry2DFine);
                        if (geometry2DCoarse != null)
                        {
                            SelectedPlantingGeometry2dCoarse = geometry2DCoarse;
                        }
                        if (geometry2DMedium != null)
                        {
                            SelectedPlantingGeometry2dMedium = geometry2DMedium;
                        }
                        if (geometry2DFine != null)
                        {
                            SelectedPlantingGeometry2dFine = geometry2DFine;
                        }
                        if (Enum.TryParse(loadedEnvLevel.ActiveLibrary2D, out LibraryOption2D envLibraryOption))
                        {
                            Selected2dLibrary = envLibraryOption;
                            setupEnvLibrary2dRBN(envLibraryOption);
                        }
                        if (NeedDetails == true)
                        {
                            if (Selected2dDetailLevel == ViewDetailLevel.Coarse)
                            {
                                SelectedPlantingGeometry2d = geometry2DCoarse;
                            }
                            else if (Selected2dDetailLevel == ViewDetailLevel.Medium)
                            {
                                SelectedPlantingGeometry2d = geometry2DMedium;
                            }
                            else if (Selected2dDetailLevel == ViewDetailLevel.Fine)
                            {
                                SelectedPlantingGeometry2d = geometry2DFine;
                            }
                        }
                        else
                        {
                            SelectedPlantingGeometry2d = geometry2DCoarse;
                        }
                    }
                }
                finally
                {
                    _IsFired = true;
                }
            }
        }

        /// <summary>
        /// Produces the key that identifies a geometry in storage: Messages.None for the none
        /// entry, Name for a planting geometry, and NewExtensionFullName for an RPC geometry. Null
        /// input and preview placeholders give null.
        /// </summary>
        private string ConvertEnvView3VMToString(EnvViewGeometryEntity geometryEntity)
        {
            string messageToReturn;
            if ((geometryEntity != null) && (!geometryEntity.InitialSymbolGeometry))
            {
                if (geometryEntity.NoneListItem)
                {
                    messageToReturn = Messages.None;
                }
                else if (geometryEntity is EnvPlantingGeometry envPlantingGeometry)
                {
                    messageToReturn = envPlantingGeometry.Name;
                }
                else if (geometryEntity is EnvRPCGeometry envRPCGeometry)
                {
                    messageToReturn = envRPCGeometry.NewExtensionFullName;
                }
                else
                {
                    messageToReturn = null;
                }
            }
            else
            {
                messageToReturn = null;
            }
            return messageToReturn;
        }

        /// <summary>
        /// Empty or unparsable input gives null. A successful parse changes Selected3dLibrary as a
        /// side effect, which can load that library and swap the active list.
        /// </summary>
        private EnvViewGeometryEntity GetEnvViewGeometry3dEntityFromString(string storedLibraryAsString, string storedGeometryAsString)
        {
            if ((string.IsNullOrEmpty(storedLibraryAsString)) || (string.IsNullOrEmpty(storedGeometryAsString)))
            {
                return null;
            }
            if (Enum.TryParse(storedLibraryAsString, out LibraryOption3D libraryOption))
            {
                Selected3dLibrary = libraryOption;
                return understandEnvVMElementFromString(GetLibrary3DFromString(libraryOption), storedGeometryAsString);
            }
            return null;
        }

        private EnvViewGeometryEntity GetEnvViewGeometry2dEntityFromString(string storedLibraryAsString, string storedGeometryAsString)
        {
            if ((string.IsNullOrEmpty(storedLibraryAsString)) || (string.IsNullOrEmpty(storedGeometryAsString)))
            {
                return null;
            }
            if (Enum.TryParse(storedLibraryAsString, out LibraryOption2D libraryOption))
            {
                Selected2dLibrary = libraryOption;
                return understandEnvVMElementFromString(GetLibrary2DFromString(libraryOption), storedGeometryAsString);
            }
            return null;
        }

        /// <summary>
        /// Finds the entry whose key, rebuilt by ConvertEnvView3VMToString, equals the stored one;
        /// the first match wins. A geometry renamed or removed since storing is not found and
        /// yields null, so the caller keeps the current value.
        /// </summary>
        private EnvViewGeometryEntity understandEnvVMElementFromString(ListCollectionView source, string storedGeometryAsString)
        {
            if ((source == null) || string.IsNullOrEmpty(storedGeometryAsString))
            {
                return null;
            }
            if (storedGeometryAsString == Messages.None)
            {
                return source.SourceCollection.Cast<EnvViewGeometryEntity>().Where(j => j.NoneListItem == true).FirstOrDefault();
            }
            else
            {
                return source.SourceCollection.Cast<EnvViewGeometryEntity>().FirstOrDefault(i => ConvertEnvView3VMToString(i) == storedGeometryAsString);
            }
        }

        /// <summary>
        /// Returns the cached view, which is null for any library not loaded yet.
        /// </summary>
        private ListCollectionView GetLibrary3DFromString(LibraryOption3D libraryOption3D)
        {
            switch (libraryOption3D)
            {
                case LibraryOption3D.SolidShape:
                    return Planting3dSolidShapeGeometries;
                case LibraryOption3D.LineShape:
                    return Planting3dLineShapeGeometries;
                case LibraryOption3D.Custom:
                    return Planting3dCustomGeometries;
                case LibraryOption3D.RPC:
                    return Planting3dRpcGeometries;
                default:
                    return null;
            }
        }

        /// <summary>
        /// FilledRegion has no list, so its stored geometry always resolves to null.
        /// </summary>
        private ListCollectionView GetLibrary2DFromString(LibraryOption2D libraryOption2D)
        {
            switch (libraryOption2D)
            {
                case LibraryOption2D.Default:
                    return Planting2dDefaultGeometries;
                case LibraryOption2D.Custom:
                    return Planting2dCustomGeometries;
                default:
                    return null;
            }
        }

        /// <summary>
        /// False assignments are ignored by the flag setters, so only the line whose comparison is
        /// true changes anything.
        /// </summary>
        private void SetupRadioButtonsFromLastSaveState(LibraryOption3D envAdapterLibrary3D)
        {
            IsSelected3dSolidShapeLibrary = envAdapterLibrary3D == LibraryOption3D.SolidShape;
            IsSelected3dLineShapeLibrary = envAdapterLibrary3D == LibraryOption3D.LineShape;
            IsSelected3dCustomLibrary = envAdapterLibrary3D == LibraryOption3D.Custom;
            IsSelected3dRPCLibrary = envAdapterLibrary3D == LibraryOption3D.RPC;
        }

        private void setupEnvLibrary2dRBN(LibraryOption2D envAdapterLibrary2D)
        {
            IsSelected2dDefaultLibrary = envAdapterLibrary2D == LibraryOption2D.Default;
            IsSelected2dCustomLibrary = envAdapterLibrary2D == LibraryOption2D.Custom;
            IsSelected2dFilledRegionLibrary = envAdapterLibrary2D == LibraryOption2D.FilledRegion;
        }

        /// <summary>
        /// Infers a library from a geometry: the none entry counts as SolidShape and RPC geometries
        /// as RPC. A non-default planting geometry counts as Custom; a default one is LineShape
        /// when its path contains "LineShape" in any case, and SolidShape otherwise.
        /// </summary>
        private string ConvertEnvLib3VMToString(EnvViewGeometryEntity geometryEntity)
        {
            string messageToReturn;
            if ((geometryEntity != null) && (!geometryEntity.InitialSymbolGeometry))
            {
                if (geometryEntity.NoneListItem)
                {
                    messageToReturn = LibraryOption3D.SolidShape.ToString();
                }
                else if (geometryEntity is EnvRPCGeometry)
                {
                    messageToReturn = LibraryOption3D.RPC.ToString();
                }
                else if (geometryEntity is EnvPlantingGeometry envPlantingGeometry)
                {
                    if (envPlantingGeometry.IsDefaultGeometry != true)
                    {
                        messageToReturn = LibraryOption3D.Custom.ToString();
                    }
                    else
                    {
                        if (envPlantingGeometry.EnvironmentGeometryPath != null && envPlantingGeometry.EnvironmentGeometryPath.IndexOf("LineShape", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            messageToReturn = LibraryOption3D.LineShape.ToString();
                        }
                        else
                        {
                            messageToReturn = LibraryOption3D.SolidShape.ToString();
                        }
                    }
                }
                else
                {
                    messageToReturn = null;
                }
            }
            else
            {
                messageToReturn = null;
            }
            return messageToReturn;
        }

        /// <summary>
        /// 2D counterpart of ConvertEnvLib3VMToString: the none entry and default geometries map to
        /// Default, and other planting geometries to Custom.
        /// </summary>
        private string ConvertEnvLib2VMToString(EnvViewGeometryEntity geometryEntity)
        {
            string messageToReturn;
            if ((geometryEntity != null) && (!geometryEntity.InitialSymbolGeometry))
            {
                if (geometryEntity.NoneListItem)
                {
                    messageToReturn = LibraryOption2D.Default.ToString();
                }
                else if (geometryEntity is EnvPlantingGeometry envPlantingGeometry)
                {
                    if (envPlantingGeometry.IsDefaultGeometry != true)
                    {
                        messageToReturn = LibraryOption2D.Custom.ToString();
                    }
                    else
                    {
                        messageToReturn = LibraryOption2D.Default.ToString();
                    }
                }
                else
                {
                    messageToReturn = null;
                }
            }
            else
            {
                messageToReturn = null;
            }
            return messageToReturn;
        }

        #region INotifyPropertyChanged Members

        private void OnPropertyChanged(string p)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));
        }

        #endregion
    }
}
