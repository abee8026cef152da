/*
 * Edits how a Revit planting family symbol is drawn in 3D and plan views. It keeps the candidate
 * geometry lists, the selected geometry per library and per detail level, the plan filled-region
 * and center-mark settings, and the symbol's image parameters. SetupDataImageAndPreviews,
 * SetupViewModelData and RestoreGraphicState load this state from the owner's selected symbol and
 * its stored JSON. Bound properties and commands change it, and StorageData writes it back to
 * every type of that symbol's family inside Revit transactions. Library choices lazily load and
 * cache ListCollectionViews. A list selection is copied into per-library and per-detail slots
 * unless _isUpdatingSyncedItems is off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Entities;
using PlantingFamilyManager.Storages;
using PlantingFamilyManager.Enums;
using PlantingFamilyManager.Models;
using PlantingFamilyManager.Models.Enums;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Commands;
using ViewGeometryEntity = PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities.EnvViewGeometryEntity;
using PlantingParameter = PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvPlantingParameter;
using PlantingFamilySymbol = PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.EnvPlantingFamilySymbol;
using Color = Autodesk.Revit.DB.Color;
using Point = System.Windows.Point;
using ColorConverter = PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Converters.ColorConverter;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using Newtonsoft.Json;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Converters;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews;
using PlantingFamilyManager.Main.AreaCommands;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using PlantingFamilyManager.Common.MessageHandling;
using PlantingFamilyManager.Handlers;
namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView
{
    /// <summary>
    /// Raises PropertyChanged synchronously through OnPropertyChanged. Many setters write the
    /// backing fields of other properties directly and announce them by name, so a renamed property
    /// needs every matching string literal updated too. Setters that assign fields without
    /// announcing them, such as SetupViewModelData's, leave bound controls showing old values until
    /// some later notification.
    /// </summary>
    public class ModifyGraphRepresentationViewModel : INotifyPropertyChanged
    {
        #region Global Variables

        private bool _isSucceed = false;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// AddNewShapeAction invokes this with a selector view model for the chosen .rfa. Right
        /// after the call it reads FamilyDocument, Setting2d and IsSucceed, so whatever the handler
        /// decides must be set on the selector before the handler returns. With no subscriber
        /// nothing is shown, and the flags are read in their initial state.
        /// </summary>
        public event Action<FamilyGraphicSelectorViewModel> RunFamilySelectorView;
        /// <summary>
        /// Update3dGeometryLibrary calls this the first time the RPC library is chosen and caches
        /// the returned view as Planting3dRpcGeometries. With no subscriber, or a handler that
        /// returns null, the cache stays null and the next RPC selection asks again.
        /// </summary>
        public event Func<Document, ListCollectionView> RunRPCLoaderView;
        private Document _activeDoc;
        /// <summary>
        /// Gate for the copying done by the SelectedPlantingGeometry3d and
        /// SelectedPlantingGeometry2d setters. It starts true. The two list setters and
        /// RestoreGraphicState clear it while they work, so selection writes made during a list
        /// swap or a restore change only the list selection and leave the per-library and
        /// per-detail slots alone.
        /// </summary>
        private bool _isUpdatingSyncedItems = true;
        private PlantingFamilyViewModel _ownerPlantingFamilyViewModel;
        /// <summary>
        /// Created in the constructor with a localized title and reused for every browse, so the
        /// dialog keeps its own state between uses.
        /// </summary>
        private FolderPicker _customCollectionFolderPicker = null;
        /// <summary>
        /// Copied from the selector's Setting2d after a shape is added. It is forced true when a
        /// directory scan reports an empty family document, and InitiateVariables resets it to
        /// false. Its property raises no change notification.
        /// </summary>
        private bool _isSetted2dGraphic = false;

        #endregion

        /// <summary>
        /// Order matters here. The registry path is written to the field, not the property, so
        /// loading it neither writes the registry back nor triggers UpdateCustomCollections. It
        /// must be in place before IsSelected3dCustomLibrary and IsSelected2dCustomLibrary are set,
        /// because those setters switch the active library to Custom when it differs and load the
        /// custom lists from CustomCollectionFolderPath.
        /// </summary>
        public ModifyGraphRepresentationViewModel(Document activeDoc)
        {
            _activeDoc = activeDoc;
            // The command parameter is handed to ShowColorPickerAction, which casts it to a Button
            // and reads its background to seed the dialog.
            ShowColorPickerCommand = new RelayCommand(param => ShowColorPickerAction(param));
            _customCollectionFolderPicker = new FolderPicker();
            _customCollectionFolderPicker.Title = StringTable.jc(521912097);

            // Four choices, each with exactly one shape flag set, which the SelectedCenterMark
            // setter copies into IsDot, IsBox, IsCrossed or IsPlus. Names pass through Localizer,
            // and SetupViewModelData matches stored CenterMarkType text against these localized
            // names.
            CenterMarks = new List<EnvCenterMark>()
            {
                new EnvCenterMark()
                {
                    CenterMarkName = Localizer.jm("Dot"),
                    IsDot = true
                },
                new EnvCenterMark()
                {
                    CenterMarkName = Localizer.jm("Box"),
                    IsBox = true
                },
                new EnvCenterMark()
                {
                    CenterMarkName = Localizer.jm("Crossed"),
                    IsFilled = false,
                    IsCrossed = true
                },
                new EnvCenterMark()
                {
                    CenterMarkName = Localizer.jm("Plus"),
                    IsFilled = false,
                    IsPlus = true
                }
            };

            var registryFolderPath = FileSystemBL.ReadRegistryValue();

            // A null or empty registry value leaves _customCollectionFolderPath null, and the
            // custom libraries are then scanned with a null folder.
            if (!string.IsNullOrEmpty(registryFolderPath))
            {
                _customCollectionFolderPath = registryFolderPath;
            }

            IsSelected3dCustomLibrary = true;
            IsSelected2dCustomLibrary = true;
            // Tab 0 also sets the selected view type to ThreeD, and detail tab 0 selects Coarse
            // for both the 3D and 2D levels.
            SelectedTabIndex = 0;
            Selected2dDetailsTabIndex = 0;
            Selected3dDetailsTabIndex = 0;
        }

        #region Generical Properties
        /// <summary>
        /// Supplies the selected family symbol that the storage readers, StorageData and
        /// SetupViewModelData dereference. SetupDataImageAndPreviews assigns it as its last step.
        /// The setter raises no notification.
        /// </summary>
        public PlantingFamilyViewModel OwnerPlantingFamilyViewModel
        {
            get
            {
                return _ownerPlantingFamilyViewModel;
            }

            set
            {
                _ownerPlantingFamilyViewModel = value;
            }
        }
        /// <summary>
        /// Plain flag without notification; see _isSetted2dGraphic for who writes it.
        /// </summary>
        public bool IsSetted2dGraphic
        {
            get
            {
                return _isSetted2dGraphic;
            }

            set
            {
                _isSetted2dGraphic = value;
            }
        }

        public bool IsSucceed
        {
            get
            {
                return _isSucceed;
            }

            set
            {
                _isSucceed = value;
                OnPropertyChanged("IsSucceed");
            }
        }

        /// <summary>
        /// Same field as the constructor argument. Storage, transactions, parameter creation and
        /// directory scans all use this document.
        /// </summary>
        public Document Doc
        {
            get
            {
                return _activeDoc;
            }

            set
            {
                _activeDoc = value;
                OnPropertyChanged("Doc");
            }
        }
        #endregion



        #region 2D and CutPlan Details Properties 0

        /// <summary>
        /// True when the selected symbol has a stored symbol-size record (set in
        /// SetupPlanSymbolSize) or when the user turns it on. StorageSymbolSizeExistingData writes
        /// or clears that record from this value.
        /// </summary>
        private bool _isPlanSymbolSizeSetted = false;

        /// <summary>
        /// Turning the flag on re-applies the center-mark size bounds when a filled region is
        /// applied and the mark is shown. ApplyFilledRegion and ShowCenterMark repeat the same
        /// check, so whichever condition becomes true last enforces the bounds. The geometry is
        /// refreshed on every assignment, on or off.
        /// </summary>
        public bool IsPlanSymbolSizeSetted
        {
            get
            {
                return _isPlanSymbolSizeSetted;
            }

            set
            {
                _isPlanSymbolSizeSetted = value;

                if (_isPlanSymbolSizeSetted)
                {

                    if (_isApplyFilledRegion)
                    {
                        if (_showCenterMark)
                        {
                            // Case one: the mark is at least as large as the symbol, so it is
                            // shrunk to about 97.7 % of it. Plan 100 and center 120 give 97.69,
                            // and 65 × 97.69 / 100 = 63.5. The > 0 test skips the change when the
                            // plan size is zero or negative.
                            if (_centerMarkSizeInPlan >= _planSymbolSize)
                            {
                                var maxCorrectedPlanSize =
                                    _planSymbolSize * 0.9769230769230769;

                                if (maxCorrectedPlanSize > 0)
                                {
                                    _centerMarkSizeInPlan = maxCorrectedPlanSize;
                                    OnPropertyChanged("CenterMarkSizeInPlan");
                                }
                            }
                            else
                            {
                                // Case two: a smaller mark. The same 65 × ratio that
                                // UpdateCenterMarkGeometry draws as the radius must exceed 1. Plan
                                // 100 and center 1 give 0.65, so the mark is raised to 100 ×
                                // 0.0230769 = 2.31, whose scaled value is 1.5. Both corrected
                                // values pass AdditionalCenterSymbolSizeAction.
                                var centerToPlanSizeRatio = _centerMarkSizeInPlan / _planSymbolSize;
                                var centerToSymbol3DSizeRatio = 65 * centerToPlanSizeRatio;

                                if (centerToSymbol3DSizeRatio <= 1)
                                {
                                    var minCorrectedPlanSize = _planSymbolSize *
                                                          0.023076923076923078;

                                    if (minCorrectedPlanSize > 0)
                                    {
                                        _centerMarkSizeInPlan = minCorrectedPlanSize;
                                        OnPropertyChanged("CenterMarkSizeInPlan");
                                    }
                                }
                            }
                        }

                    }
                }

                // Runs even when the flag turns off, so a shown mark switches to the fixed-radius
                // branch of UpdateCenterMarkGeometry.
                UpdateCenterMarkGeometry();
                OnPropertyChanged("IsPlanSymbolSizeSetted");
            }
        }



        /// <summary>
        /// Denominator of every center-to-plan ratio. It is filled from the SYMBOL_SIZE parameter
        /// or the activeApp.Convert fallback in SetupPlanSymbolSize.
        /// </summary>
        private double _planSymbolSize;

        /// <summary>
        /// This setter does not re-apply the center-mark bounds and refreshes only the drawn
        /// geometry. The range check for a new typed size is AdditionalSymbolSizeAction, reached
        /// through AdditionalActionSymbolSizeCommand.
        /// </summary>
        public double PlanSymbolSize
        {
            get
            {
                return _planSymbolSize;
            }

            set
            {
                _planSymbolSize = value;
                OnPropertyChanged("PlanSymbolSize");



                UpdateCenterMarkGeometry();
            }
        }


        /// <summary>
        /// The fill color is kept in two forms: RevitColor for storage and ButtonBrush for display.
        /// Setting this one rebuilds the brush and announces both.
        /// </summary>
        private Color _revitColor;
        public Color RevitColor
        {
            get
            {
                return _revitColor;
            }

            set
            {
                _revitColor = value;
                _buttonBrush = ColorConverter.RevitColorToBrush(_revitColor);
                OnPropertyChanged("RevitColor");
                OnPropertyChanged("ButtonBrush");
            }
        }

        private Brush _buttonBrush;

        /// <summary>
        /// Converts back through ColorConverter.BrushToRevitColor after an as SolidColorBrush cast,
        /// and announces only ButtonBrush, not RevitColor. SetupViewModelData uses this setter with
        /// a solid green brush when no record exists.
        /// </summary>
        public Brush ButtonBrush
        {
            get
            {
                return _buttonBrush;
            }
            set
            {
                _buttonBrush = value;
                _revitColor = ColorConverter.BrushToRevitColor(_buttonBrush as SolidColorBrush);
                OnPropertyChanged("ButtonBrush");
            }
        }


        private List<EnvCenterMark> _centerMarks;
        public List<EnvCenterMark> CenterMarks
        {
            get
            {
                return _centerMarks;
            }

            set
            {
                _centerMarks = value;
                OnPropertyChanged("CenterMarks");
            }
        }


        private EnvCenterMark _selectedCenterMark;
        /// <summary>
        /// Copies the chosen mark's shape into the four shape flags, testing Dot, Box, Plus and
        /// Crossed in that order. Exactly one ends up true, and a mark with none of the four set
        /// leaves the flags as they were. The entry's IsFilled value is not copied to
        /// CenterMarkFilled.
        /// </summary>
        public EnvCenterMark SelectedCenterMark
        {
            get
            {

                return _selectedCenterMark;
            }
            set
            {
                _selectedCenterMark = value;

                if (_selectedCenterMark.IsDot)
                {
                    IsDot = true;
                    IsBox = false;
                    IsPlus = false;
                    IsCrossed = false;
                }
                else if (_selectedCenterMark.IsBox)
                {
                    IsDot = false;
                    IsBox = true;
                    IsPlus = false;
                    IsCrossed = false;
                }
                else if (_selectedCenterMark.IsPlus)
                {
                    IsDot = false;
                    IsBox = false;
                    IsPlus = true;
                    IsCrossed = false;
                }
                else if (_selectedCenterMark.IsCrossed)
                {
                    IsDot = false;
                    IsBox = false;
                    IsPlus = false;
                    IsCrossed = true;
                }

                OnPropertyChanged("SelectedCenterMark");
            }
        }




        /// <summary>
        /// Center-mark size in the same units as _planSymbolSize. The three flag setters may
        /// overwrite it with a clamped value, and StorageFilledRegionData persists it as
        /// CenterSizeInPlanDouble.
        /// </summary>
        private double _centerMarkSizeInPlan;

        /// <summary>
        /// Assigns without clamping, then redraws. The range check for a typed value is
        /// AdditionalCenterSymbolSizeAction, reached through
        /// AdditionalActionCenterSymbolSizeCommand.
        /// </summary>
        public double CenterMarkSizeInPlan
        {
            get
            {
                return _centerMarkSizeInPlan;
            }

            set
            {
                _centerMarkSizeInPlan = value;
                OnPropertyChanged("CenterMarkSizeInPlan");


                UpdateCenterMarkGeometry();
            }
        }


        /// <summary>
        /// Decides whether StorageFilledRegionData writes or clears the filled-region record. It
        /// also gates UpdateCenterMarkGeometry entirely: with it off, the drawn mark is never
        /// recomputed.
        /// </summary>
        private bool _isApplyFilledRegion = false;

        /// <summary>
        /// Applies the same bounds as IsPlanSymbolSizeSetted, nested as mark shown and then size
        /// set, with the same worked numbers.
        /// </summary>
        public bool ApplyFilledRegion
        {
            get
            {
                return _isApplyFilledRegion;
            }

            set
            {
                _isApplyFilledRegion = value;

                if (_isApplyFilledRegion)
                {

                    if (_showCenterMark)
                    {
                        if (_isPlanSymbolSizeSetted)
                        {
                            if (_centerMarkSizeInPlan >= _planSymbolSize)
                            {
                                var maxCorrectedPlanSize =
                                    _planSymbolSize * 0.9769230769230769;

                                if (maxCorrectedPlanSize > 0)
                                {
                                    _centerMarkSizeInPlan = maxCorrectedPlanSize;
                                    OnPropertyChanged("CenterMarkSizeInPlan");
                                }
                            }
                            else
                            {
                                var centerToPlanSizeRatio = _centerMarkSizeInPlan / _planSymbolSize;
                                var centerToSymbol3DSizeRatio = 65 * centerToPlanSizeRatio;

                                if (centerToSymbol3DSizeRatio <= 1)
                                {
                                    var minCorrectedPlanSize = _planSymbolSize *
                                        0.023076923076923078;

                                    if (minCorrectedPlanSize > 0)
                                    {
                                        _centerMarkSizeInPlan = minCorrectedPlanSize;
                                        OnPropertyChanged("CenterMarkSizeInPlan");
                                    }
                                }

                            }
                        }

                    }
                }

                UpdateCenterMarkGeometry();
                OnPropertyChanged("ApplyFilledRegion");
            }
        }


        private bool _isMasking = false;

        public bool IsMasking
        {
            get
            {
                return _isMasking;
            }

            set
            {
                _isMasking = value;
                OnPropertyChanged("IsMasking");
            }
        }

        /// <summary>
        /// The initial true is overwritten by SetupViewModelData, either from the stored record or
        /// with false when no record exists.
        /// </summary>
        private bool _showCenterMark = true;

        public bool ShowCenterMark
        {
            get
            {
                return _showCenterMark;
            }

            // Unlike the other two bound-enforcing setters, this one does not test
            // ApplyFilledRegion. Showing the mark with a set symbol size clamps the mark size even
            // while no filled region is applied. Notification is raised before the geometry
            // refresh.
            set
            {
                _showCenterMark = value;

                if (_showCenterMark)
                {
                    if (_isPlanSymbolSizeSetted)
                    {
                        if (_centerMarkSizeInPlan >= _planSymbolSize)
                        {
                            var maxCorrectedPlanSize =
                                _planSymbolSize * 0.9769230769230769;

                            if (maxCorrectedPlanSize > 0)
                            {
                                _centerMarkSizeInPlan = maxCorrectedPlanSize;
                                OnPropertyChanged("CenterMarkSizeInPlan");
                            }
                        }
                        else
                        {
                            var centerToPlanSizeRatio = _centerMarkSizeInPlan / _planSymbolSize;
                            var centerToSymbol3DSizeRatio = 65 * centerToPlanSizeRatio;

                            if (centerToSymbol3DSizeRatio <= 1)
                            {
                                var minCorrectedPlanSize = _planSymbolSize *
                                                           0.023076923076923078;

                                if (minCorrectedPlanSize > 0)
                                {
                                    _centerMarkSizeInPlan = minCorrectedPlanSize;
                                    OnPropertyChanged("CenterMarkSizeInPlan");
                                }
                            }

                        }
                    }

                }

                OnPropertyChanged("ShowCenterMark");


                UpdateCenterMarkGeometry();
            }
        }




        /// <summary>
        /// Persisted as IsFilledCenterMark. It is independent of the IsFilled values on the
        /// CenterMarks entries.
        /// </summary>
        private bool _centerMarkFilled = true;

        public bool CenterMarkFilled
        {
            get
            {
                return _centerMarkFilled;
            }

            set
            {
                _centerMarkFilled = value;
                OnPropertyChanged("CenterMarkFilled");
            }
        }






        /// <summary>
        /// Drawn radius of the mark, written only by UpdateCenterMarkGeometry, which always sets
        /// DotRadY to the same value. The box and the two line segments are derived from these two
        /// radii.
        /// </summary>
        private double _dotRadX;

        public double DotRadX
        {
            get
            {
                return _dotRadX;
            }

            set
            {
                _dotRadX = value;
                OnPropertyChanged("DotRadX");
            }
        }

        private double _dotRadY;

        public double DotRadY
        {
            get
            {
                return _dotRadY;
            }

            set
            {
                _dotRadY = value;
                OnPropertyChanged("DotRadY");
            }
        }

        /// <summary>
        /// Square centred on the origin with side 2 × radius. For radius 6.5 it is (-6.5, -6.5, 13,
        /// 13).
        /// </summary>
        private Rect _boxRect;

        public Rect BoxRect
        {
            get
            {
                return _boxRect;
            }

            set
            {
                _boxRect = value;
                OnPropertyChanged("BoxRect");
            }
        }

        /// <summary>
        /// UpdateCenterMarkGeometry sets this pair to (0, -r) and (0, r), a segment along the
        /// y-axis. The Vertical pair gets (-r, 0) and (r, 0). Together the two segments form the
        /// plus and cross marks.
        /// </summary>
        private Point _horitontalStartPoint;

        public Point HorizontalStartPoint
        {
            get
            {
                return _horitontalStartPoint;
            }

            set
            {
                _horitontalStartPoint = value;
                OnPropertyChanged("HorizontalStartPoint");
            }
        }

        private Point _horitontalEndPoint;

        public Point HorizontalEndPoint
        {
            get
            {
                return _horitontalEndPoint;
            }

            set
            {

                _horitontalEndPoint = value;


                OnPropertyChanged("HorizontalEndPoint");
            }
        }


        private Point _verticalStartPoint;

        public Point VerticalStartPoint
        {
            get
            {
                return _verticalStartPoint;
            }

            set
            {
                _verticalStartPoint = value;
                OnPropertyChanged("VerticalStartPoint");
            }
        }

        private Point _verticalEndPoint;

        public Point VerticalEndPoint
        {
            get
            {
                return _verticalEndPoint;
            }

            set
            {
                _verticalEndPoint = value;
                OnPropertyChanged("VerticalEndPoint");
            }
        }

        /// <summary>
        /// The SelectedCenterMark setter keeps exactly one of IsDot, IsBox, IsCrossed and IsPlus
        /// true. These individual setters do not clear the others, so assigning one directly can
        /// leave two true.
        /// </summary>
        private bool _isDot = false;

        public bool IsDot
        {
            get
            {
                return _isDot;
            }

            set
            {
                _isDot = value;
                OnPropertyChanged("IsDot");
            }
        }

        private bool _isBox = false;

        public bool IsBox
        {
            get
            {
                return _isBox;
            }

            set
            {
                _isBox = value;
                OnPropertyChanged("IsBox");
            }
        }

        private bool _isCrossed = false;

        public bool IsCrossed
        {
            get
            {
                return _isCrossed;
            }

            set
            {
                _isCrossed = value;
                OnPropertyChanged("IsCrossed");
            }
        }

        private bool _isPlus = false;

        public bool IsPlus
        {
            get
            {
                return _isPlus;
            }

            set
            {
                _isPlus = value;
                OnPropertyChanged("IsPlus");
            }
        }

        /// <summary>
        /// Target of DeleteImageAction and ChangeImageAction, both of which return without effect
        /// while it is null.
        /// </summary>
        private PlantingParameter _selectedImageParameter;
        public PlantingParameter SelectedImageParameter
        {
            get
            {
                return _selectedImageParameter;
            }
            set
            {
                _selectedImageParameter = value;
                OnPropertyChanged("SelectedImageParameter");
            }
        }

        /// <summary>
        /// UpdateImageParameters replaces this collection wholesale. AddNewImageParam appends to it
        /// in place, so a new parameter appears in the bound list without a rebuild.
        /// </summary>
        private ObservableCollection<PlantingParameter> _imageParameters;
        public ObservableCollection<PlantingParameter> ImageParameters
        {
            get
            {
                return _imageParameters;
            }
            set
            {
                _imageParameters = value;
                OnPropertyChanged("ImageParameters");
            }
        }
        #endregion


        #region _3DAnd2DViewTypeTabs 1


        private int _selectedTabIndex;

        /// <summary>
        /// Maps tabs 0, 1 and 2 to ThreeD, FloorPlan and Rendering; any other index keeps the
        /// previous view type. SelectedViewType has no setter or notification of its own.
        /// AddNewShapeAction, RemovePlantingGeometry and RemoveGeometryIfExists branch on it.
        /// </summary>
        public int SelectedTabIndex
        {
            get
            {
                return _selectedTabIndex;
            }

            set
            {
                _selectedTabIndex = value;
                OnPropertyChanged("SelectedTabIndex");

                switch (_selectedTabIndex)
                {
                    case 0:
                        _selectedViewType = ViewType.ThreeD;
                        break;
                    case 1:
                        _selectedViewType = ViewType.FloorPlan;
                        break;
                    case 2:
                        _selectedViewType = ViewType.Rendering;
                        break;
                }
            }
        }


        private ViewType _selectedViewType;

        public ViewType SelectedViewType
        {
            get
            {
                return _selectedViewType;
            }
        }

        private bool _needDetails;

        /// <summary>
        /// When false, one geometry serves every detail level. Turning it off copies the Coarse
        /// slots into Medium and Fine through UpdateAllDetails. Turning it on copies nothing, and
        /// each slot keeps its value until the user picks per level.
        /// </summary>
        public bool NeedDetails
        {
            get
            {
                return _needDetails;
            }

            set
            {
                _needDetails = value;
                OnPropertyChanged("NeedDetails");

                if (!_needDetails)
                {
                    UpdateAllDetails();
                }
            }
        }


        private int _selected3dDetailsTabIndex;

        /// <summary>
        /// Indices 0, 1 and 2 map to Coarse, Medium and Fine; other indices keep the previous
        /// level. The level matters only to UpdateAll3DSelectedItems and RestoreGraphicState, and
        /// only while NeedDetails is true.
        /// </summary>
        public int Selected3dDetailsTabIndex
        {
            get
            {
                return _selected3dDetailsTabIndex;
            }

            set
            {
                _selected3dDetailsTabIndex = value;
                OnPropertyChanged("Selected3dDetailsTabIndex");

                switch (_selected3dDetailsTabIndex)
                {
                    case 0:
                        _selected3dDetailLevel = ViewDetailLevel.Coarse;
                        break;
                    case 1:
                        _selected3dDetailLevel = ViewDetailLevel.Medium;
                        break;
                    case 2:
                        _selected3dDetailLevel = ViewDetailLevel.Fine;
                        break;
                }
            }
        }


        private ViewDetailLevel _selected3dDetailLevel;

        public ViewDetailLevel Selected3dDetailLevel
        {
            get
            {
                return _selected3dDetailLevel;
            }


        }






        private int _selected2dDetailsTabIndex;

        /// <summary>
        /// 2D counterpart of Selected3dDetailsTabIndex, with the same index mapping;
        /// UpdateAll2DSelectedItems and RestoreGraphicState read the resulting level.
        /// </summary>
        public int Selected2dDetailsTabIndex
        {
            get
            {
                return _selected2dDetailsTabIndex;
            }

            set
            {
                _selected2dDetailsTabIndex = value;
                OnPropertyChanged("Selected2dDetailsTabIndex");

                switch (_selected2dDetailsTabIndex)
                {
                    case 0:
                        _selected2dDetailLevel = ViewDetailLevel.Coarse;
                        break;
                    case 1:
                        _selected2dDetailLevel = ViewDetailLevel.Medium;
                        break;
                    case 2:
                        _selected2dDetailLevel = ViewDetailLevel.Fine;
                        break;
                }
            }
        }


        private ViewDetailLevel _selected2dDetailLevel;

        public ViewDetailLevel Selected2dDetailLevel
        {
            get
            {
                return _selected2dDetailLevel;
            }


        }

        #endregion


        #region _3DPlantGeometryEntities 2 
        /// <summary>
        /// Item selected in the currently shown 3D list. It is a working selection; the values
        /// StorageDetailLevelActiveData persists are the three 3D detail slots.
        /// </summary>
        private ViewGeometryEntity _selectedPlantingGeometry3d;

        /// <summary>
        /// While syncing is on, every selection is copied into the active library's slot and into
        /// one or all detail slots by UpdateAll3DSelectedItems. A null selection is copied as well.
        /// </summary>
        public ViewGeometryEntity SelectedPlantingGeometry3d
        {
            get
            {
                return _selectedPlantingGeometry3d;
            }

            set
            {
                _selectedPlantingGeometry3d = value;
                OnPropertyChanged("SelectedPlantingGeometry3d");


                if (_isUpdatingSyncedItems)
                {
                    UpdateAll3DSelectedItems();
                }
            }
        }

        /// <summary>
        /// 2D working selection. While syncing is on, it is copied by UpdateAll2DSelectedItems in
        /// the same way as the 3D one.
        /// </summary>
        private ViewGeometryEntity _selectedPlantingGeometry2d;

        public ViewGeometryEntity SelectedPlantingGeometry2d
        {
            get
            {
                return _selectedPlantingGeometry2d;
            }

            set
            {
                _selectedPlantingGeometry2d = value;
                OnPropertyChanged("SelectedPlantingGeometry2d");

                if (_isUpdatingSyncedItems)
                {
                    UpdateAll2DSelectedItems();
                }
            }
        }




        /// <summary>
        /// The four 3D per-library slots (SolidShape, LineShape, Custom, RPC) are written by
        /// UpdateAll3DSelectedItems for whichever library is active when a selection is made.
        /// </summary>
        private ViewGeometryEntity _selectedPlantingGeometrySolidShape3d;

        public ViewGeometryEntity SelectedPlantingGeometrySolidShape3d
        {
            get
            {
                return _selectedPlantingGeometrySolidShape3d;
            }

            set
            {
                _selectedPlantingGeometrySolidShape3d = value;
                OnPropertyChanged("SelectedPlantingGeometrySolidShape3d");

            }
        }

        private ViewGeometryEntity _selectedPlantingGeometryLineShape3d;

        public ViewGeometryEntity SelectedPlantingGeometryLineShape3d
        {
            get
            {
                return _selectedPlantingGeometryLineShape3d;
            }

            set
            {
                _selectedPlantingGeometryLineShape3d = value;
                OnPropertyChanged("SelectedPlantingGeometryLineShape3d");

            }
        }



        /// <summary>
        /// The Default and Custom 2D slots are written by UpdateAll2DSelectedItems; the
        /// FilledRegion library has no slot of its own.
        /// </summary>
        private ViewGeometryEntity _selectedPlantingGeometryDefault2d;

        public ViewGeometryEntity SelectedPlantingGeometryDefault2d
        {
            get
            {
                return _selectedPlantingGeometryDefault2d;
            }

            set
            {
                _selectedPlantingGeometryDefault2d = value;
                OnPropertyChanged("SelectedPlantingGeometryDefault2d");

            }
        }



        private ViewGeometryEntity _selectedPlantingGeometryCustom3d;

        public ViewGeometryEntity SelectedPlantingGeometryCustom3d
        {
            get
            {
                return _selectedPlantingGeometryCustom3d;
            }

            set
            {
                _selectedPlantingGeometryCustom3d = value;
                OnPropertyChanged("SelectedPlantingGeometryCustom3d");

            }
        }



        private ViewGeometryEntity _selectedPlantingGeometryCustom2d;

        public ViewGeometryEntity SelectedPlantingGeometryCustom2d
        {
            get
            {
                return _selectedPlantingGeometryCustom2d;
            }

            set
            {
                _selectedPlantingGeometryCustom2d = value;
                OnPropertyChanged("SelectedPlantingGeometryCustom2d");

            }
        }








        private ViewGeometryEntity _selectedPlantingGeometryRPC3d;

        public ViewGeometryEntity SelectedPlantingGeometryRPC3d
        {
            get
            {
                return _selectedPlantingGeometryRPC3d;
            }

            set
            {
                _selectedPlantingGeometryRPC3d = value;
                OnPropertyChanged("SelectedPlantingGeometryRPC3d");

            }
        }



        /// <summary>
        /// Folder holding the custom geometry families. AddNewShapeAction saves new families into
        /// it and refuses to run while it is null or empty.
        /// </summary>
        private string _customCollectionFolderPath;
        public string CustomCollectionFolderPath
        {
            get
            {
                return _customCollectionFolderPath;
            }

            // Each assignment writes the path to the registry and then rescans the custom lists
            // that are already loaded. Assigning the same path again still writes and rescans. The
            // constructor bypasses all of this by writing the field directly.
            set
            {
                _customCollectionFolderPath = value;
                OnPropertyChanged("CustomCollectionFolderPath");
                FileSystemBL.WriteRegistryValue(_customCollectionFolderPath);

                UpdateCustomCollections();
            }
        }


        /// <summary>
        /// The six detail slots (3D and 2D × Coarse, Medium, Fine) are what
        /// StorageDetailLevelActiveData persists and RestoreGraphicState fills back in.
        /// SetInitialPreviews first loads them with preview entities.
        /// </summary>
        private ViewGeometryEntity _selectedPlantingGeometry3dCoarse;

        public ViewGeometryEntity SelectedPlantingGeometry3dCoarse
        {
            get
            {
                return _selectedPlantingGeometry3dCoarse;
            }

            set
            {
                _selectedPlantingGeometry3dCoarse = value;
                OnPropertyChanged("SelectedPlantingGeometry3dCoarse");

            }
        }


        private ViewGeometryEntity _selectedPlantingGeometry2dCoarse;

        public ViewGeometryEntity SelectedPlantingGeometry2dCoarse
        {
            get
            {
                return _selectedPlantingGeometry2dCoarse;
            }

            set
            {
                _selectedPlantingGeometry2dCoarse = value;
                OnPropertyChanged("SelectedPlantingGeometry2dCoarse");

            }
        }







        private ViewGeometryEntity _selectedPlantingGeometry3dMedium;

        public ViewGeometryEntity SelectedPlantingGeometry3dMedium
        {
            get
            {
                return _selectedPlantingGeometry3dMedium;
            }

            set
            {
                _selectedPlantingGeometry3dMedium = value;
                OnPropertyChanged("SelectedPlantingGeometry3dMedium");

            }
        }




        private ViewGeometryEntity _selectedPlantingGeometry2dMedium;

        public ViewGeometryEntity SelectedPlantingGeometry2dMedium
        {
            get
            {
                return _selectedPlantingGeometry2dMedium;
            }

            set
            {
                _selectedPlantingGeometry2dMedium = value;
                OnPropertyChanged("SelectedPlantingGeometry2dMedium");

            }
        }







        private ViewGeometryEntity _selectedPlantingGeometry3dFine;

        public ViewGeometryEntity SelectedPlantingGeometry3dFine
        {
            get
            {
                return _selectedPlantingGeometry3dFine;
            }

            set
            {
                _selectedPlantingGeometry3dFine = value;
                OnPropertyChanged("SelectedPlantingGeometry3dFine");

            }
        }


        private ViewGeometryEntity _selectedPlantingGeometry2dFine;

        public ViewGeometryEntity SelectedPlantingGeometry2dFine
        {
            get
            {
                return _selectedPlantingGeometry2dFine;
            }

            set
            {
                _selectedPlantingGeometry2dFine = value;
                OnPropertyChanged("SelectedPlantingGeometry2dFine");

            }
        }
        #endregion


        #region CollectionViews 3

        /// <summary>
        /// List the 3D view shows. It is the same object as one of the cached library views, not a
        /// copy, so removals through it also change that cache.
        /// </summary>
        private ListCollectionView _planting3dGeometries;

        public ListCollectionView Planting3dGeometries
        {
            get
            {
                return _planting3dGeometries;
            }

            // Syncing is paused while the change is announced. A selection written back while
            // listeners rebind to the new list therefore only sets SelectedPlantingGeometry3d.
            set
            {
                _isUpdatingSyncedItems = false;
                _planting3dGeometries = value;
                OnPropertyChanged("Planting3dGeometries");
                _isUpdatingSyncedItems = true;
            }
        }

        private ListCollectionView _planting2dGeometries;

        public ListCollectionView Planting2dGeometries
        {
            get
            {
                return _planting2dGeometries;
            }

            set
            {
                _isUpdatingSyncedItems = false;
                _planting2dGeometries = value;
                OnPropertyChanged("Planting2dGeometries");
                _isUpdatingSyncedItems = true;
            }
        }



        /// <summary>
        /// Per-library caches filled on first use by Update3dGeometryLibrary; null means not loaded
        /// yet. UpdateCustomCollections refreshes only the custom caches, and only those already
        /// loaded.
        /// </summary>
        private ListCollectionView _planting3dSolidShapeGeometries;

        public ListCollectionView Planting3dSolidShapeGeometries
        {
            get
            {
                return _planting3dSolidShapeGeometries;
            }

            set
            {
                _planting3dSolidShapeGeometries = value;
                OnPropertyChanged("Planting3dSolidShapeGeometries");

            }
        }


        private ListCollectionView _planting3dLineShapeGeometries;

        public ListCollectionView Planting3dLineShapeGeometries
        {
            get
            {
                return _planting3dLineShapeGeometries;
            }

            set
            {
                _planting3dLineShapeGeometries = value;
                OnPropertyChanged("Planting3dLineShapeGeometries");

            }
        }




        private ListCollectionView _planting3dCustomGeometries;

        public ListCollectionView Planting3dCustomGeometries
        {
            get
            {
                return _planting3dCustomGeometries;
            }

            set
            {
                _planting3dCustomGeometries = value;
                OnPropertyChanged("Planting3dCustomGeometries");

            }
        }





        /// <summary>
        /// Filled from the RunRPCLoaderView handler rather than from a directory scan. It stays
        /// null until a handler returns a view.
        /// </summary>
        private ListCollectionView _planting3dRpcGeometries;

        public ListCollectionView Planting3dRpcGeometries
        {
            get
            {
                return _planting3dRpcGeometries;
            }

            set
            {
                _planting3dRpcGeometries = value;
                OnPropertyChanged("Planting3dRpcGeometries");

            }
        }




        /// <summary>
        /// 2D caches follow the same rule as the 3D ones: loaded on first selection by
        /// Update2dGeometryLibrary, with the custom one refreshed by UpdateCustomCollections.
        /// </summary>
        private ListCollectionView _planting2dDefaultGeometries;

        public ListCollectionView Planting2dDefaultGeometries
        {
            get
            {
                return _planting2dDefaultGeometries;
            }

            set
            {
                _planting2dDefaultGeometries = value;
                OnPropertyChanged("Planting2dDefaultGeometries");

            }
        }


        private ListCollectionView _planting2dCustomGeometries;

        public ListCollectionView Planting2dCustomGeometries
        {
            get
            {
                return _planting2dCustomGeometries;
            }

            set
            {
                _planting2dCustomGeometries = value;
                OnPropertyChanged("Planting2dCustomGeometries");

            }
        }


        private ListCollectionView _planting2dFilledRegionGeometries;

        public ListCollectionView Planting2dFilledRegionGeometries
        {
            get
            {
                return _planting2dFilledRegionGeometries;
            }

            set
            {
                _planting2dFilledRegionGeometries = value;
                OnPropertyChanged("Planting2dFilledRegionGeometries");

            }
        }

        #endregion

        #region Others Select Libraries options  4 


        private LibraryOption3D _selected3dLibrary;
        public LibraryOption3D Selected3dLibrary
        {
            get
            {
                return _selected3dLibrary;
            }
            // Loads or reuses the list only when the value actually changes, and announces after
            // the load, so listeners see the new Planting3dGeometries first.
            // Get3DGeometryWithPreload relies on this setter to make a stored library's list
            // available before searching it.
            set
            {
                if (_selected3dLibrary != value)
                {
                    _selected3dLibrary = value;
                    Update3dGeometryLibrary();
                    OnPropertyChanged("Selected3dLibrary");
                }

            }
        }

        private bool _isSelected3dSolidShapeLibrary = true;
        public bool IsSelected3dSolidShapeLibrary
        {
            get
            {
                return _isSelected3dSolidShapeLibrary;
            }
            // Behaves as one radio button of four: only true is acted on, and false assignments
            // are ignored. Turning it on clears and announces the three others, switches
            // Selected3dLibrary when needed, and announces itself last. Set3dLibraryState relies
            // on false being ignored when it assigns all four flags.
            set
            {
                if (value)
                {
                    _isSelected3dSolidShapeLibrary = value;
                    _isSelected3dLineShapeLibrary = false;
                    _isSelected3dCustomLibrary = false;
                    _isSelected3dRPCLibrary = false;
                    OnPropertyChanged("IsSelected3dLineShapeLibrary");
                    OnPropertyChanged("IsSelected3dCustomLibrary");
                    OnPropertyChanged("IsSelected3dRPCLibrary");

                    if (Selected3dLibrary != LibraryOption3D.SolidShape)
                    {
                        Selected3dLibrary = LibraryOption3D.SolidShape;
                    }
                    OnPropertyChanged("IsSelected3dSolidShapeLibrary");
                }


            }
        }


        private bool _isSelected3dLineShapeLibrary = false;
        public bool IsSelected3dLineShapeLibrary
        {
            get
            {
                return _isSelected3dLineShapeLibrary;
            }
            // Same radio pattern as IsSelected3dSolidShapeLibrary, selecting the LineShape
            // library.
            set
            {
                if (value)
                {
                    _isSelected3dLineShapeLibrary = value;
                    _isSelected3dSolidShapeLibrary = false;
                    _isSelected3dCustomLibrary = false;
                    _isSelected3dRPCLibrary = false;
                    OnPropertyChanged("IsSelected3dSolidShapeLibrary");
                    OnPropertyChanged("IsSelected3dCustomLibrary");
                    OnPropertyChanged("IsSelected3dRPCLibrary");

                    if (Selected3dLibrary != LibraryOption3D.LineShape)
                    {
                        Selected3dLibrary = LibraryOption3D.LineShape;
                    }
                    OnPropertyChanged("IsSelected3dLineShapeLibrary");
                }


            }
        }


        private bool _isSelected3dCustomLibrary = false;

        public bool IsSelected3dCustomLibrary
        {
            get
            {
                return _isSelected3dCustomLibrary;
            }
            // Same radio pattern, selecting the Custom library. The constructor uses it, which
            // loads the custom 3D list from the registry folder.
            set
            {
                if (value)
                {
                    _isSelected3dCustomLibrary = value;
                    _isSelected3dSolidShapeLibrary = false;
                    _isSelected3dLineShapeLibrary = false;
                    _isSelected3dRPCLibrary = false;
                    OnPropertyChanged("IsSelected3dSolidShapeLibrary");
                    OnPropertyChanged("IsSelected3dLineShapeLibrary");
                    OnPropertyChanged("IsSelected3dRPCLibrary");

                    if (Selected3dLibrary != LibraryOption3D.Custom)
                    {
                        Selected3dLibrary = LibraryOption3D.Custom;
                    }
                    OnPropertyChanged("IsSelected3dCustomLibrary");
                }

            }
        }

        private bool _isSelected3dRPCLibrary = false;

        public bool IsSelected3dRPCLibrary
        {
            get
            {
                return _isSelected3dRPCLibrary;
            }
            // Same radio pattern, selecting RPC. The first selection goes through RunRPCLoaderView
            // via Update3dGeometryLibrary.
            set
            {
                if (value)
                {
                    _isSelected3dRPCLibrary = value;

                    _isSelected3dSolidShapeLibrary = false;
                    _isSelected3dLineShapeLibrary = false;
                    _isSelected3dCustomLibrary = false;
                    OnPropertyChanged("IsSelected3dSolidShapeLibrary");
                    OnPropertyChanged("IsSelected3dLineShapeLibrary");
                    OnPropertyChanged("IsSelected3dCustomLibrary");

                    if (Selected3dLibrary != LibraryOption3D.RPC)
                    {
                        Selected3dLibrary = LibraryOption3D.RPC;
                    }
                    OnPropertyChanged("IsSelected3dRPCLibrary");
                }

            }
        }


        #endregion

        #region Others Radius Buttons options  5


        private LibraryOption2D _selected2dLibrary;

        public LibraryOption2D Selected2dLibrary
        {
            get
            {
                return _selected2dLibrary;
            }
            // Change-only, like Selected3dLibrary. The load runs before the notification, so
            // Planting2dGeometries is already replaced when listeners react.
            set
            {
                if (_selected2dLibrary != value)
                {
                    _selected2dLibrary = value;
                    Update2dGeometryLibrary();
                    OnPropertyChanged("Selected2dLibrary");
                }

            }
        }

        private bool _isSelected2dDefaultLibrary = true;
        public bool IsSelected2dDefaultLibrary
        {
            get
            {
                return _isSelected2dDefaultLibrary;
            }
            // Three-way radio behavior for the 2D libraries, with the same rule that only true
            // assignments are acted on.
            set
            {
                if (value)
                {
                    _isSelected2dDefaultLibrary = value;
                    _isSelected2dCustomLibrary = false;
                    _isSelected2dFilledRegionLibrary = false;
                    OnPropertyChanged("IsSelected2dCustomLibrary");
                    OnPropertyChanged("IsSelected2dFilledRegionLibrary");

                    if (Selected2dLibrary != LibraryOption2D.Default)
                    {
                        Selected2dLibrary = LibraryOption2D.Default;
                    }
                    OnPropertyChanged("IsSelected2dDefaultLibrary");
                }


            }
        }

        private bool _isSelected2dCustomLibrary = false;

        public bool IsSelected2dCustomLibrary
        {
            get
            {
                return _isSelected2dCustomLibrary;
            }
            set
            {
                if (value)
                {
                    _isSelected2dCustomLibrary = value;
                    _isSelected2dDefaultLibrary = false;
                    _isSelected2dFilledRegionLibrary = false;
                    OnPropertyChanged("IsSelected2dDefaultLibrary");
                    OnPropertyChanged("IsSelected2dFilledRegionLibrary");

                    if (Selected2dLibrary != LibraryOption2D.Custom)
                    {
                        Selected2dLibrary = LibraryOption2D.Custom;
                    }
                    OnPropertyChanged("IsSelected2dCustomLibrary");
                }

            }
        }

        private bool _isSelected2dFilledRegionLibrary = false;

        public bool IsSelected2dFilledRegionLibrary
        {
            get
            {
                return _isSelected2dFilledRegionLibrary;
            }
            set
            {
                // Choosing FilledRegion updates Selected2dLibrary, but Update2dGeometryLibrary
                // loads nothing for it, so Planting2dGeometries keeps the previous library's list.
                if (value)
                {
                    _isSelected2dFilledRegionLibrary = value;
                    _isSelected2dDefaultLibrary = false;
                    _isSelected2dCustomLibrary = false;
                    OnPropertyChanged("IsSelected2dDefaultLibrary");
                    OnPropertyChanged("IsSelected2dCustomLibrary");

                    if (Selected2dLibrary != LibraryOption2D.FilledRegion)
                    {
                        Selected2dLibrary = LibraryOption2D.FilledRegion;
                    }
                    OnPropertyChanged("IsSelected2dFilledRegionLibrary");
                }

            }
        }

        #endregion

        #region AddShapeButton

        private ICommand _addNewShapeCommand;
        public ICommand AddNewShapeCommand
        {
            get
            {
                // Created once on first read and then reused; the other commands in this class use
                // the same lazy pattern.
                _addNewShapeCommand = _addNewShapeCommand ??
                                          new ModifyGraphicButtonClick(param => AddNewShapeAction(), true);
                return _addNewShapeCommand;
            }
        }

        /// <summary>
        /// Imports an .rfa into the custom library for the current view. It checks the
        /// preconditions, picks the file, asks before replacing a same-named entry, and lets the
        /// selector view choose geometry. Only when the selector reports success does it save the
        /// family into the custom folder and update the shown custom list.
        /// </summary>
        public void AddNewShapeAction()
        {

            // A saved project (non-empty PathName) is required first, then a custom collection
            // folder. Each missing precondition shows its own message and stops.
            if (!string.IsNullOrEmpty(Doc.PathName))
            {
                if (!string.IsNullOrEmpty(_customCollectionFolderPath))
                {
                    var dialog = new Microsoft.Win32.OpenFileDialog
                        {Filter = "Family Files (*.rfa)|*.rfa", Multiselect = false, ReadOnlyChecked = true, Title = StringTable.jc(521905361)};

                    if (dialog.ShowDialog().GetValueOrDefault())
                    {
                        // FullName is the file name with extension and is the key for duplicate
                        // detection; Name drops the extension. A file Oak.rfa gives FullName
                        // Oak.rfa and Name Oak.
                        var newGeometry = new EnvPlantingGeometry
                        {
                            Path = dialog.FileName,
                            FullName = System.IO.Path.GetFileName(dialog.FileName),
                            Name = System.IO.Path.GetFileNameWithoutExtension(dialog.FileName)
                        };

                        var extension = string.Empty;

                        var selectedGeometryAlreadyExists = false;

                        EnvPlantingGeometry geometryToRemove = null;

                        // Picks the storage suffix and looks for an existing custom entry with the
                        // same FullName for the current view type. For Rendering, or any other
                        // view type, the extension stays empty and no duplicate search runs.
                        switch (SelectedViewType)
                        {
                            case ViewType.ThreeD:
                            {
                                extension = Consts.ApplicationObjectEnumNames.REVIT_3D_VIEW_SYMBOL_GEOMETRY;

                                if (Planting3dCustomGeometries.SourceCollection.Cast<EnvPlantingGeometry>().Any(x => x.FullName == newGeometry.FullName))
                                {
                                    selectedGeometryAlreadyExists = true;

                                    geometryToRemove = Planting3dCustomGeometries.SourceCollection.Cast<EnvPlantingGeometry>()
                                        .Where(x => x.FullName == newGeometry.FullName).First();
                                }
                            }
                                break;
                            case ViewType.FloorPlan:
                                extension = Consts.ApplicationObjectEnumNames.REVIT_2D_VIEW_SYMBOL_GEOMETRY;

                                if (Planting2dCustomGeometries.SourceCollection.Cast<EnvPlantingGeometry>().Any(x => x.FullName == newGeometry.FullName))
                                {
                                    selectedGeometryAlreadyExists = true;

                                    geometryToRemove = Planting2dCustomGeometries.SourceCollection.Cast<EnvPlantingGeometry>()
                                        .Where(x => x.FullName == newGeometry.FullName).First();
                                }
                                break;

                        }

                        // Stays true unless a same-named entry exists and the dialog returns
                        // anything other than Yes, which includes No and cancellation.
                        var safetyChecker = true;

                        if (selectedGeometryAlreadyExists)
                        {
                            var td = new Autodesk.Revit.UI.TaskDialog(Localizer.jm("plantingFamilyManager_41"));

                            td.MainInstruction= Localizer.jm("plantingFamilyManager_42");
                            td.AllowCancellation = true;
                            td.CommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons.Yes |
                                               Autodesk.Revit.UI.TaskDialogCommonButtons.No;

                            var tRes = td.Show();

                            if (tRes != Autodesk.Revit.UI.TaskDialogResult.Yes)
                            {
                                safetyChecker = false;
                            }
                        }


                        if (safetyChecker)
                        {
                            //Update value
                            newGeometry.NewExtensionFullName = newGeometry.Name + Consts.ApplicationExtensions.OBJECTS_EXTENSION + extension;
                            // The selector view model owns the family document it opens. A null
                            // FamilyDocument, or a family whose Geometries list is empty, ends the
                            // action without showing the selector.
                            var selectedFamilyGraphicSelectorViewModel = new FamilyGraphicSelectorViewModel(Doc, SelectedViewType, newGeometry, OwnerPlantingFamilyViewModel);

                            if (selectedFamilyGraphicSelectorViewModel.FamilyDocument != null)
                            {
                                if (newGeometry.Geometries.Any())
                                {
                                    // After the handler returns, the family document is closed
                                    // without saving, whether or not the user confirmed. Close
                                    // errors are swallowed so the remaining steps still run.
                                    RunFamilySelectorView?.Invoke(selectedFamilyGraphicSelectorViewModel);

                                    if (selectedFamilyGraphicSelectorViewModel.FamilyDocument != null)
                                    {
                                        if (selectedFamilyGraphicSelectorViewModel.FamilyDocument.IsValidObject)
                                        {
                                            try
                                            {
                                                selectedFamilyGraphicSelectorViewModel.FamilyDocument.Close(false);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }

                                    // Copied whether or not the selector succeeded.
                                    IsSetted2dGraphic = selectedFamilyGraphicSelectorViewModel.Setting2d;

                                    // The family is saved before the list changes. The old
                                    // duplicate entry is removed first, then the new one is added.
                                    // CommitNew ends the add transaction that AddNewItem opens on
                                    // the ListCollectionView.
                                    if (selectedFamilyGraphicSelectorViewModel.IsSucceed)
                                    {
                                        FileSystemBL.SaveNewlyCreatedFamily(_customCollectionFolderPath, newGeometry, selectedFamilyGraphicSelectorViewModel, extension);

                                        switch (SelectedViewType)
                                        {
                                            case ViewType.ThreeD:

                                                if (geometryToRemove != null)
                                                {
                                                    Planting3dCustomGeometries.Remove(geometryToRemove);
                                                }


                                                Planting3dCustomGeometries.AddNewItem(newGeometry);
                                                Planting3dCustomGeometries.CommitNew();
                                                break;
                                            case ViewType.FloorPlan:

                                                if (geometryToRemove != null)
                                                {
                                                    Planting2dCustomGeometries.Remove(geometryToRemove);
                                                }

                                                Planting2dCustomGeometries.AddNewItem(newGeometry);
                                                Planting2dCustomGeometries.CommitNew();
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
                    Autodesk.Revit.UI.TaskDialog.Show(Localizer.jm("plantingFamilyManager_44"), Localizer.jm("plantingFamilyManager_46"));

                }
            }
            else
            {
                    Autodesk.Revit.UI.TaskDialog.Show(Localizer.jm("plantingFamilyManager_44"), Localizer.jm("plantingFamilyManager_45"));
            }

        }



        #endregion

        #region BrowseCollectionFolder

        private ICommand _browseCustomCollectionFolderCommand;
        public ICommand BrowseCustomCollectionFolderCommand
        {
            get
            {
                _browseCustomCollectionFolderCommand = _browseCustomCollectionFolderCommand ??
                                          new ModifyGraphicButtonClick(param => BrowseCustomCollectionFolderAction(), true);
                return _browseCustomCollectionFolderCommand;
            }
        }

        /// <summary>
        /// Only a confirmed dialog changes the path. Going through the property writes the registry
        /// and rescans the loaded custom lists.
        /// </summary>
        public void BrowseCustomCollectionFolderAction()
        {
            if (_customCollectionFolderPicker.ShowDialog(IntPtr.Zero, false) == true)
            {
                CustomCollectionFolderPath = _customCollectionFolderPicker.ResultPath;
            }
        }

        #endregion


        #region ShowColorPickerCommand

        public RelayCommand ShowColorPickerCommand
        {
            get;
            set;


        }

        /// <summary>
        /// The parameter is cast to Button. If its background is a SolidColorBrush, the dialog
        /// opens at that color. Cancel leaves RevitColor unchanged; otherwise setting RevitColor
        /// also rebuilds ButtonBrush. The using block disposes the dialog on every path.
        /// </summary>
        private void ShowColorPickerAction(object param)
        {
            using (var colorDialog = new Autodesk.Revit.UI.ColorSelectionDialog())
            {
                var button = param as Button;

                if (button.Background is SolidColorBrush mBrush)
                {
                    colorDialog.OriginalColor = ColorConverter.BrushToRevitColor(mBrush);
                }

                if (colorDialog.Show().Equals(Autodesk.Revit.UI.ItemSelectionDialogResult.Canceled))
                {
                    return;
                }

                RevitColor = colorDialog.SelectedColor;
            }
        }

        #endregion

        #region DeleteImageCommand
        private ICommand _deleteImageCommand;
        public ICommand DeleteImageCommand
        {
            get
            {
                _deleteImageCommand = _deleteImageCommand ?? new ModifyGraphicButtonClick(param => DeleteImageAction(), true);
                return _deleteImageCommand;
            }
        }

        /// <summary>
        /// Clearing replaces the value with an EnvAssociatedImage whose fields are all null or
        /// false, rather than setting ImageValue to null.
        /// </summary>
        public void DeleteImageAction()
        {
            var deleteImage = new EnvAssociatedImage() {Name = null, Path=null, ImageSource=null, RelativePath=false, ImageTypeId=null};

            if (SelectedImageParameter == null)
            {
                return;
            }

            SelectedImageParameter.ImageValue = deleteImage;
        }
        #endregion

        #region ChangeImageCommand
        private ICommand _changeImageCommand;
        public ICommand ChangeImageCommand
        {
            get
            {
                _changeImageCommand = _changeImageCommand ?? new ModifyGraphicButtonClick(param => ChangeImageAction(), true);
                return _changeImageCommand;
            }
        }

        /// <summary>
        /// The chosen file is checked again with File.Exists before it is read. The stored image
        /// keeps an absolute path (RelativePath false) and no ImageTypeId.
        /// </summary>
        public void ChangeImageAction()
        {
            if (SelectedImageParameter == null)
            {
                return;
            }

            var dialog = new Microsoft.Win32.OpenFileDialog
            { Filter = "Image files|*.bmp; *.jpg; *.gif; *.png;*.jpeg; *.tiff| All files|*.*", Multiselect = false, ReadOnlyChecked = true, Title = Localizer.jm("plantingFamilyManager_47") };

            if (dialog.ShowDialog().GetValueOrDefault())
            {
                if(System.IO.File.Exists(dialog.FileName))
                {
                    var newValue = new EnvAssociatedImage()
                        {Name = System.IO.Path.GetFileName(dialog.FileName), Path = dialog.FileName, ImageSource = FileSystemBL.GetImageFromFile(dialog.FileName), RelativePath = false, ImageTypeId=null};

                    SelectedImageParameter.ImageValue = newValue;
                }
            }
        }
        #endregion

        #region CreateImageParameterCommand
        private ICommand _createImageParameterCommand;
        public ICommand CreateImageParameterCommand
        {
            get
            {
                _createImageParameterCommand = _createImageParameterCommand ?? new ModifyGraphicButtonClick(param => CreateImageParameterAction(), true);
                return _createImageParameterCommand;
            }
        }

        /// <summary>
        /// Naming, duplicate checking and creation all happen in AddNewImageParam.
        /// </summary>
        public void CreateImageParameterAction()
        {
            AddNewImageParam();
        }
        #endregion

        #region AdditionalActionSymbolSizeCommand
        private ICommand _additionalActionSymbolSizeCommand;
        public ICommand AdditionalActionSymbolSizeCommand
        {
            get
            {
                // The argument is unboxed as double, so anything other than a boxed double throws
                // InvalidCastException. The bool result reports whether the typed plan symbol size
                // may be accepted.
                _additionalActionSymbolSizeCommand = _additionalActionSymbolSizeCommand ??
                                          new EnvironmentTextBox.RelayCommandWithResult(x => AdditionalSymbolSizeAction((double)x));
                return _additionalActionSymbolSizeCommand;
            }
        }
        /// <summary>
        /// Validates a candidate plan symbol size against the current mark without changing state.
        /// Limits apply only while the size is set: the size must be positive and, with a filled
        /// region applied and the mark shown, must exceed the mark with 65 × mark / size above 1.
        /// With mark 3: size 100 gives 1.95, accepted; size 200 gives 0.975, rejected.
        /// </summary>
        public bool AdditionalSymbolSizeAction(double internalSymbolSize)
        {
            bool isValid;

            if (_isPlanSymbolSizeSetted)
            {
                if (internalSymbolSize > 0)
                {

                    if (_isApplyFilledRegion)
                    {
                        if (_showCenterMark)
                        {
                            if (internalSymbolSize > _centerMarkSizeInPlan)
                            {
                                var centerToPlanSizeRatio = _centerMarkSizeInPlan / internalSymbolSize;
                                var centerToSymbol3DSizeRatio = 65 * centerToPlanSizeRatio;

                                isValid = centerToSymbol3DSizeRatio > 1;
                            }
                            else
                            {
                                isValid = false;
                            }
                        }
                        else
                        {
                            isValid = true;
                        }
                    }
                    else
                    {
                        isValid = true;
                    }
                }
                else
                {
                    isValid = false;
                }
            }
            else
            {
                isValid = true;
            }

            return isValid;
        }
        #endregion

        #region AdditionalActionCenterSymbolSizeCommand
        private ICommand _additionalActionCenterSymbolSizeCommand;
        public ICommand AdditionalActionCenterSymbolSizeCommand
        {
            get
            {
                // Same unboxing rule as AdditionalActionSymbolSizeCommand; the bool result decides
                // whether a typed center-mark size is accepted.
                _additionalActionCenterSymbolSizeCommand = _additionalActionCenterSymbolSizeCommand ??
                                          new EnvironmentTextBox.RelayCommandWithResult(x => AdditionalCenterSymbolSizeAction((double)x));
                return _additionalActionCenterSymbolSizeCommand;
            }
        }

        /// <summary>
        /// Validates a candidate center-mark size. With the size set and the mark shown, it must be
        /// positive, below PlanSymbolSize and give 65 × size / plan above 1. Unlike
        /// AdditionalSymbolSizeAction, it ignores ApplyFilledRegion. With plan 100: 1.5 gives
        /// 0.975, rejected; 2 gives 1.3, accepted; 100 is rejected as not smaller.
        /// </summary>
        public bool AdditionalCenterSymbolSizeAction(double internalCenterSymbolSize)
        {
            bool isValid;

            if (_isPlanSymbolSizeSetted)
            {
                if (_showCenterMark)
                {

                    if (internalCenterSymbolSize > 0)
                    {
                        if (internalCenterSymbolSize < PlanSymbolSize)
                        {
                            var centerToPlanSizeRatio = internalCenterSymbolSize / PlanSymbolSize;
                            var centerToSymbol3DSizeRatio = 65 * centerToPlanSizeRatio;

                            isValid = centerToSymbol3DSizeRatio > 1;
                        }
                        else
                        {
                            isValid = false;
                        }
                    }
                    else
                    {
                        isValid = false;
                    }

                }
                else
                {
                    isValid = true;
                }
            }
            else
            {
                isValid = true;
            }

            return isValid;
        }
        #endregion

        #region UpdateCustomCollections

        /// <summary>
        /// Rescans the custom folder for 3D and 2D, but only for lists already loaded, so a library
        /// never opened stays unloaded until chosen. Each rescan builds a new view and re-adds the
        /// ascending Name sort. When Custom is the active library, the shown list is replaced too,
        /// through the setter that pauses selection syncing.
        /// </summary>
        public void UpdateCustomCollections()
        {
            var familyDocumentIsEmpty = false;


            if (Planting3dCustomGeometries != null)
            {

                Planting3dCustomGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(_activeDoc,
                    CustomCollectionFolderPath, ViewType.ThreeD, OwnerPlantingFamilyViewModel, null, out familyDocumentIsEmpty, false);

                Planting3dCustomGeometries.SortDescriptions.Add(
                    new SortDescription(Consts.ApplicationObjectPropertyNames.NAME, ListSortDirection.Ascending));

                if (Selected3dLibrary.Equals(LibraryOption3D.Custom))
                {
                    Planting3dGeometries = Planting3dCustomGeometries;
                }
            }

            if (Planting2dCustomGeometries != null)
            {
                Planting2dCustomGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(_activeDoc,
                    CustomCollectionFolderPath, ViewType.FloorPlan, OwnerPlantingFamilyViewModel, null, out familyDocumentIsEmpty, false);

                Planting2dCustomGeometries.SortDescriptions.Add(
                    new SortDescription(Consts.ApplicationObjectPropertyNames.NAME, ListSortDirection.Ascending));

                if (Selected2dLibrary.Equals(LibraryOption2D.Custom))
                {
                    Planting2dGeometries = Planting2dCustomGeometries;
                }
            }

            // Both scans write the same out variable, so when both run the 2D scan's result
            // decides. A true result marks the 2D graphic as set.
            if (familyDocumentIsEmpty)
            {
                IsSetted2dGraphic = true;
            }




        }

        #endregion

        #region Update 3DSelected Items 

        /// <summary>
        /// Copies SelectedPlantingGeometry3d first into the active library's slot, then into the
        /// detail slots. With NeedDetails, only the slot of the current detail tab changes (tab 1 →
        /// Medium); without it, all three get the same entity.
        /// </summary>
        public void UpdateAll3DSelectedItems()
        {

            ViewGeometryEntity selectedPlantGeometry = null;

            switch (Selected3dLibrary)
            {
                case LibraryOption3D.SolidShape:
                    SelectedPlantingGeometrySolidShape3d = SelectedPlantingGeometry3d;
                    selectedPlantGeometry = SelectedPlantingGeometrySolidShape3d;
                    break;
                case LibraryOption3D.LineShape:
                    SelectedPlantingGeometryLineShape3d = SelectedPlantingGeometry3d;
                    selectedPlantGeometry = SelectedPlantingGeometryLineShape3d;
                    break;
                case LibraryOption3D.Custom:
                    SelectedPlantingGeometryCustom3d = SelectedPlantingGeometry3d;
                    selectedPlantGeometry = SelectedPlantingGeometryCustom3d;
                    break;
                case LibraryOption3D.RPC:
                    SelectedPlantingGeometryRPC3d = SelectedPlantingGeometry3d;
                    selectedPlantGeometry = SelectedPlantingGeometryRPC3d;
                    break;
            }

            if (NeedDetails)
            {
                switch (Selected3dDetailLevel)
                {
                    case ViewDetailLevel.Coarse:
                        SelectedPlantingGeometry3dCoarse = selectedPlantGeometry;
                        break;
                    case ViewDetailLevel.Medium:
                        SelectedPlantingGeometry3dMedium = selectedPlantGeometry;
                        break;
                    case ViewDetailLevel.Fine:
                        SelectedPlantingGeometry3dFine = selectedPlantGeometry;
                        break;
                }
            }
            else
            {
                SelectedPlantingGeometry3dCoarse = selectedPlantGeometry;
                SelectedPlantingGeometry3dMedium = selectedPlantGeometry;
                SelectedPlantingGeometry3dFine = selectedPlantGeometry;
            }

        }

        /// <summary>
        /// Same copying for 2D. With FilledRegion active, no library slot is written and the local
        /// stays null, so the detail slot or slots receive null.
        /// </summary>
        public void UpdateAll2DSelectedItems()
        {

            ViewGeometryEntity selectedPlantGeometry = null;
            switch (Selected2dLibrary)
            {
                case LibraryOption2D.Default:
                    SelectedPlantingGeometryDefault2d = SelectedPlantingGeometry2d;
                    selectedPlantGeometry = SelectedPlantingGeometryDefault2d;
                    break;
                case LibraryOption2D.Custom:
                    SelectedPlantingGeometryCustom2d = SelectedPlantingGeometry2d;
                    selectedPlantGeometry = SelectedPlantingGeometryCustom2d;
                    break;
            }

            if (NeedDetails)
            {
                switch (Selected2dDetailLevel)
                {
                    case ViewDetailLevel.Coarse:
                            SelectedPlantingGeometry2dCoarse = selectedPlantGeometry;
                        break;
                    case ViewDetailLevel.Medium:
                        SelectedPlantingGeometry2dMedium = selectedPlantGeometry;
                        break;
                    case ViewDetailLevel.Fine:
                        SelectedPlantingGeometry2dFine = selectedPlantGeometry;
                        break;
                }
            }
            else
            {
                SelectedPlantingGeometry2dCoarse = selectedPlantGeometry;
                SelectedPlantingGeometry2dMedium = selectedPlantGeometry;
                SelectedPlantingGeometry2dFine = selectedPlantGeometry;
            }

        }

        /// <summary>
        /// Collapses to one geometry per view by copying Coarse into Medium and Fine. Coarse is
        /// also the slot StorageDetailLevelActiveData treats as active when NeedDetails is off.
        /// </summary>
        private void UpdateAllDetails()
        {
            SelectedPlantingGeometry3dMedium = SelectedPlantingGeometry3dCoarse;
            SelectedPlantingGeometry3dFine = SelectedPlantingGeometry3dCoarse;

            SelectedPlantingGeometry2dMedium = SelectedPlantingGeometry2dCoarse;
            SelectedPlantingGeometry2dFine = SelectedPlantingGeometry2dCoarse;
        }

        #endregion

        #region Remove and ReplaceList;

        /// <summary>
        /// Removes from the shown list of the current view type. That list is the cached library
        /// view, so the item also disappears from the cache. Rendering does nothing.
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
            }
        }

        /// <summary>
        /// Matches paths case-insensitively by lowering both sides. Entries without a Path are
        /// skipped, and only the first match is removed.
        /// </summary>
        public void RemoveGeometryIfExists(string newFilePath)
        {
            EnvPlantingGeometry exitingPlantingGeometry = null;

            switch (SelectedViewType)
            {
                case ViewType.ThreeD:
                    {
                        exitingPlantingGeometry = Planting3dGeometries.SourceCollection.Cast<EnvPlantingGeometry>()
                            .Where(x => x.Path != null && x.Path.ToLower() == newFilePath.ToLower())
                            .FirstOrDefault();

                        if (exitingPlantingGeometry != null)
                        {
                            Planting3dGeometries.Remove(exitingPlantingGeometry);
                        }
                    }
                    break;
                case ViewType.FloorPlan:
                    {
                        exitingPlantingGeometry = Planting2dGeometries.SourceCollection.Cast<EnvPlantingGeometry>()
                            .Where(x => x.Path != null && x.Path.ToLower() == newFilePath.ToLower())
                            .FirstOrDefault();

                        if (exitingPlantingGeometry != null)
                        {
                            Planting2dGeometries.Remove(exitingPlantingGeometry);
                        }
                    }
                    break;
            }
        }
        #endregion

        #region Library Loading

        /// <summary>
        /// Loads each 3D library at most once and reuses it on later switches. SolidShape and
        /// LineShape both read ApplicationSettings.GeometryDefaultLibrary and are told apart by the
        /// fifth argument. Custom reads CustomCollectionFolderPath, and RPC asks the
        /// RunRPCLoaderView handler. Each loaded list gets an ascending Name sort before being
        /// published through Planting3dGeometries.
        /// </summary>
        private void Update3dGeometryLibrary()
        {
            var familyDocumentIsEmpty = false;

            switch (_selected3dLibrary)
            {
                case LibraryOption3D.SolidShape:
                    if (Planting3dSolidShapeGeometries == null)
                    {
                        Planting3dSolidShapeGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(_activeDoc,
                            ApplicationSettings.GeometryDefaultLibrary, ViewType.ThreeD, OwnerPlantingFamilyViewModel,
                            StringTable.jc(521927901), out familyDocumentIsEmpty, true);

                        Planting3dSolidShapeGeometries.SortDescriptions.Add(
                            new SortDescription(Consts.ApplicationObjectPropertyNames.NAME, ListSortDirection.Ascending));
                    }

                    Planting3dGeometries = Planting3dSolidShapeGeometries;
                    break;
                case LibraryOption3D.LineShape:
                    if (Planting3dLineShapeGeometries == null)
                    {
                        Planting3dLineShapeGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(_activeDoc,
                            ApplicationSettings.GeometryDefaultLibrary, ViewType.ThreeD, OwnerPlantingFamilyViewModel,
                            Consts.ApplicationObjectEnumNames.GEOMETRY_LIBRARY_LINESHAPE, out familyDocumentIsEmpty, true);

                        Planting3dLineShapeGeometries.SortDescriptions.Add(
                            new SortDescription(Consts.ApplicationObjectPropertyNames.NAME, ListSortDirection.Ascending));
                    }

                    Planting3dGeometries = Planting3dLineShapeGeometries;
                    break;
                case LibraryOption3D.Custom:
                    if (Planting3dCustomGeometries == null)
                    {
                        Planting3dCustomGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(_activeDoc,
                            CustomCollectionFolderPath, ViewType.ThreeD, OwnerPlantingFamilyViewModel, null, out familyDocumentIsEmpty, false);

                        Planting3dCustomGeometries.SortDescriptions.Add(
                            new SortDescription(Consts.ApplicationObjectPropertyNames.NAME, ListSortDirection.Ascending));
                    }

                    Planting3dGeometries = Planting3dCustomGeometries;
                    break;
                case LibraryOption3D.RPC:
                    if (Planting3dRpcGeometries == null)
                    {
                        // A null result is published as the shown list. The cache stays null, so
                        // choosing RPC again calls the handler again.
                        Planting3dRpcGeometries = RunRPCLoaderView?.Invoke(_activeDoc);

                        if (Planting3dRpcGeometries != null)
                        {
                            Planting3dRpcGeometries.SortDescriptions.Add(
                                new SortDescription(Consts.ApplicationObjectPropertyNames.NAME, ListSortDirection.Ascending));
                        }
                    }

                    Planting3dGeometries = Planting3dRpcGeometries;
                    break;
            }
        }

        /// <summary>
        /// Works like the 3D loader for Default and Custom, and does nothing for FilledRegion. An
        /// empty-family result from a fresh scan marks the 2D graphic as set. A cached list skips
        /// the scan, so the flag stays false in that case.
        /// </summary>
        private void Update2dGeometryLibrary()
        {
            var familyDocumentIsEmpty = false;

            switch (_selected2dLibrary)
            {
                case LibraryOption2D.Default:
                    if (Planting2dDefaultGeometries == null)
                    {
                        Planting2dDefaultGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(_activeDoc,
                            ApplicationSettings.GeometryDefaultLibrary, ViewType.FloorPlan, OwnerPlantingFamilyViewModel, null, out familyDocumentIsEmpty, true);

                        Planting2dDefaultGeometries.SortDescriptions.Add(
                            new SortDescription(Consts.ApplicationObjectPropertyNames.NAME, ListSortDirection.Ascending));
                    }

                    Planting2dGeometries = Planting2dDefaultGeometries;
                    break;
                case LibraryOption2D.Custom:
                    if (Planting2dCustomGeometries == null)
                    {
                        Planting2dCustomGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(_activeDoc,
                            CustomCollectionFolderPath, ViewType.FloorPlan, OwnerPlantingFamilyViewModel, null, out familyDocumentIsEmpty, false);

                        Planting2dCustomGeometries.SortDescriptions.Add(
                            new SortDescription(Consts.ApplicationObjectPropertyNames.NAME, ListSortDirection.Ascending));
                    }

                    Planting2dGeometries = Planting2dCustomGeometries;
                    break;
                case LibraryOption2D.FilledRegion:
                    break;
            }

            if (familyDocumentIsEmpty)
            {
                IsSetted2dGraphic = true;
            }
        }

        #endregion


        /// <summary>
        /// Recomputes the drawn mark only while a filled region is applied and the mark is shown;
        /// otherwise the previous geometry stays. With a set size the radius is 65 × center / plan,
        /// so center 10 and plan 100 give radius 6.5. A zero or negative size on either side leaves
        /// the geometry unchanged.
        /// </summary>
        internal void UpdateCenterMarkGeometry()
        {
            if (_isApplyFilledRegion)
            {
                if (_showCenterMark)
                {
                    if (_isPlanSymbolSizeSetted)
                    {
                        if (_centerMarkSizeInPlan > 0 && _planSymbolSize > 0)
                        {
                            var centerToPlanSizeRatio = _centerMarkSizeInPlan / _planSymbolSize;

                            DotRadX = 65 * centerToPlanSizeRatio;
                            DotRadY = 65 * centerToPlanSizeRatio;

                            BoxRect = new Rect(-DotRadX, -DotRadY, 2 * DotRadX, 2 * DotRadY);
                            HorizontalStartPoint = new Point(0, -DotRadY);
                            HorizontalEndPoint = new Point(0, DotRadY);
                            VerticalStartPoint = new Point(-DotRadX, 0);
                            VerticalEndPoint = new Point(DotRadX, 0);
                        }
                    }
                    else
                    {
                        // Without a set symbol size the mark is drawn at a fixed radius of 9.75,
                        // whatever the stored sizes are.
                        DotRadX = 9.75;
                        DotRadY = 9.75;

                        BoxRect = new Rect(-DotRadX, -DotRadY, 2 * DotRadX, 2 * DotRadY);
                        HorizontalStartPoint = new Point(0, -DotRadY);
                        HorizontalEndPoint = new Point(0, DotRadY);
                        VerticalStartPoint = new Point(-DotRadX, 0);
                        VerticalEndPoint = new Point(DotRadX, 0);
                    }
                }
            }
        }


        /// <summary>
        /// Asks for a name. Cancel, or a trimmed name that NamingUtils.IsValidName rejects, ends
        /// silently. The ParametersBL check receives the document, the current image parameters and
        /// the name. A positive answer shows a message; otherwise the new shared parameter is
        /// created, appended to ImageParameters and selected.
        /// </summary>
        private void AddNewImageParam()
        {
            var renameDialog = new RenameDialog(Localizer.jm("plantingFamilyManager_48"), Localizer.jm("plantingFamilyManager_49"));

            renameDialog.ShowDialog();

            if (renameDialog.OkClicked)
            {
                var newName = renameDialog.eTB.Text.Trim();

                if (Autodesk.Revit.DB.NamingUtils.IsValidName(newName))
                {
                    var isAlreadyExistingParameter =
                        ParametersBL.CheckIfSharedParameterWithThisNameAlreadyExists(Doc,
                            ImageParameters.Where(x => x.IsImage),
                            newName);


                    if (isAlreadyExistingParameter)
                    {
                        var title = Localizer.jm("plantingFamilyManager_44");
                        var message = $"{Localizer.jm("plantingFamilyManager_50")} {newName} {Localizer.jm("plantingFamilyManager_51")}\n\n{Localizer.jm("plantingFamilyManager_52")}";

                        Autodesk.Revit.UI.TaskDialog.Show(title, message);

                    }
                    else
                    {
                        var newImageParameter = ParametersBL.CreateNewImageSharedParameter(Doc, newName);

                        ImageParameters.Add(newImageParameter);
                        SelectedImageParameter = newImageParameter;
                    }


                }
            }
        }


        #region Initiate Variables to Begin Adding Symbol From Window Scratch
        /// <summary>
        /// Resets for adding a symbol from scratch: clears the 2D flag, returns to the 3D tab, then
        /// rescans the loaded custom lists. That rescan may set the 2D flag back to true.
        /// </summary>
        public void InitiateVariables()
        {
            IsSetted2dGraphic = false;
            SelectedTabIndex = 0;

            UpdateCustomCollections();



        }
        #endregion


        #region Setting up View Model Data

        /// <summary>
        /// Loads plan size settings and the filled-region record for the owner's selected symbol,
        /// which must already be set because SetupPlanSymbolSize dereferences it. Fields are
        /// written directly, so no clamping runs and ApplyFilledRegion, ShowCenterMark,
        /// CenterMarkFilled and CenterMarkSizeInPlan raise no notification. The single
        /// UpdateCenterMarkGeometry at the end draws the final state.
        /// </summary>
        public void SetupViewModelData()
        {
            var activeApp = new clOldConnector(_activeDoc);

            SetupPlanSymbolSize(OwnerPlantingFamilyViewModel?.SelectedFamilySymbol, activeApp);

            var storageFilledRegion = GetFilledRegionDataFromStorage();

            if (storageFilledRegion != null)
            {
                _isApplyFilledRegion = true;


                // The stored color is a decimal ARGB integer string written by
                // StorageFilledRegionData. For RGB 10, 20, 30 it is -16116706 (0xFF0A141E), and
                // the alpha byte is dropped on the way back.
                var fillColor = System.Drawing.Color.FromArgb(Convert.ToInt32(storageFilledRegion.Color));

                RevitColor = new Color(fillColor.R,
                                 fillColor.G,
                                 fillColor.B);


                // Matches on the localized display name. An unknown or missing name falls back to
                // the first entry, Dot.
                var centerMark = CenterMarks.Where(x => x.CenterMarkName == storageFilledRegion.CenterMarkType)
                    .FirstOrDefault();
                if (centerMark != null)
                {
                    SelectedCenterMark = centerMark;
                }
                else
                {
                    SelectedCenterMark = CenterMarks.First();
                }





                _showCenterMark = storageFilledRegion.ShowCenterMark;
                _centerMarkFilled = storageFilledRegion.IsFilledCenterMark;
                _centerMarkSizeInPlan = storageFilledRegion.CenterSizeInPlanDouble;
            }
            else
            {
                _isApplyFilledRegion = false;
                ButtonBrush = new SolidColorBrush(Colors.Green);

                SelectedCenterMark = CenterMarks.First();

                // With no record: filled region off, green fill, Dot, and the mark hidden and
                // unfilled. The mark size is whatever activeApp.Convert returns for 0.5 with these
                // two clLengthUnit arguments.
                var cmSizeIsFeet = activeApp.Convert(0.5,
                    new clLengthUnit(clLengthUnit.UnitsName.DecimalFeets), new clLengthUnit(clLengthUnit.UnitsName.Milimeters));

                _centerMarkSizeInPlan = cmSizeIsFeet;


                _showCenterMark = false;
                _centerMarkFilled = false;
            }

            UpdateCenterMarkGeometry();
        }

        /// <summary>
        /// Builds the previews and image list from the given symbol and assigns
        /// OwnerPlantingFamilyViewModel last. Any code that reads the owner, such as
        /// SetupViewModelData, RestoreGraphicState and the storage methods, therefore has to run
        /// after this method.
        /// </summary>
        public void SetupDataImageAndPreviews(PlantingFamilySymbol selectedFamilySymbol, PlantingFamilyViewModel plantingFamilyViewModel)
        {
            SetInitialPreviews(plantingFamilyViewModel);

            // Only parameters flagged IsImage are offered. The symbol's currently selected image
            // parameter is passed along as the preferred selection.
            var imagesFromSymbol = selectedFamilySymbol.Parameters.SourceCollection.Cast<PlantingParameter>().Where(x => x.IsImage);
            UpdateImageParameters(imagesFromSymbol, selectedFamilySymbol.SelectedImageParameter);

            OwnerPlantingFamilyViewModel = plantingFamilyViewModel;
        }

        /// <summary>
        /// The size comes from the symbol's SYMBOL_SIZE parameter, or else from
        /// activeApp.Convert(5, ...). Whether the size counts as set depends only on the storage
        /// record, not on whether the parameter exists.
        /// </summary>
        private void SetupPlanSymbolSize(PlantingFamilySymbol selectedFamilySymbol, clOldConnector activeApp)
        {
            var insertedSymbolSizeParameter = selectedFamilySymbol.Parameters.SourceCollection.Cast<PlantingParameter>()
                .Where(x => x.Name == Consts.SharedParametersNames.SYMBOL_SIZE).FirstOrDefault();

            if (insertedSymbolSizeParameter != null)
            {
                _planSymbolSize = insertedSymbolSizeParameter.DoubleValue;
            }
            else
            {
                var cmSizeInFeet = activeApp.Convert(5,
                    new clLengthUnit(clLengthUnit.UnitsName.DecimalFeets), new clLengthUnit(clLengthUnit.UnitsName.Milimeters));
                _planSymbolSize = cmSizeInFeet;
            }

            var isStorageExisting = GetSymbolSizeDataFromStorage();

            if (isStorageExisting)
            {
                _isPlanSymbolSizeSetted = true;
            }
            else
            {
                _isPlanSymbolSizeSetted = false;
            }
        }

        /// <summary>
        /// One preview entity is shared by the three 3D detail slots and another by the three 2D
        /// slots. All three refer to the same object until a selection replaces one.
        /// </summary>
        private void SetInitialPreviews(PlantingFamilyViewModel plantingFamilyViewModel)
        {
            var preview3dImage = CommonRevitBL.CreateImagePreviewForSpecificView(_activeDoc, ApplicationSettings.TempViews.View3DFamilyId);

            var initial3dGeometry = new ViewGeometryEntity(preview3dImage);
            SelectedPlantingGeometry3dCoarse = initial3dGeometry;
            SelectedPlantingGeometry3dMedium = initial3dGeometry;
            SelectedPlantingGeometry3dFine = initial3dGeometry;

            var initial2dGeometry = new ViewGeometryEntity(plantingFamilyViewModel.PreviewControl2D);
            SelectedPlantingGeometry2dCoarse = initial2dGeometry;
            SelectedPlantingGeometry2dMedium = initial2dGeometry;
            SelectedPlantingGeometry2dFine = initial2dGeometry;
        }
        #endregion

        /// <summary>
        /// Rebuilds the list from the given image parameters and selects the given parameter,
        /// otherwise the first one. An empty source leaves nothing selected.
        /// </summary>
        public void UpdateImageParameters(IEnumerable<PlantingParameter> imagesFromSymbol, PlantingParameter selectedImageParameter)
        {
            ImageParameters = new ObservableCollection<PlantingParameter>(imagesFromSymbol);

            var atLeastOneImageExists = false;

            if (ImageParameters != null)
            {
                if (ImageParameters.Any())
                {
                    atLeastOneImageExists = true;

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

            if (!atLeastOneImageExists)
            {
                SelectedImageParameter = null;
            }
        }



        #region Storage

        /// <summary>
        /// Persists the three records for every type of the family that owns the identified symbol,
        /// not only the selected type. The id is the recovery storage's SymbolIdForPreview when
        /// that storage exists, otherwise the symbol's Id; the readers and RestoreGraphicState use
        /// the same rule. Each record gets its own transaction, so a family with 4 types commits
        /// 12.
        /// </summary>
        public void StorageData()
        {
            ElementId elementId = null;
            //get familyElementId;

            if (OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage != null)
            {
                elementId = OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage?.SymbolIdForPreview;
            }
            else
            {
                elementId = OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.Id;
            }

            var selectedSymbol = Doc.GetElement(elementId) as FamilySymbol;

            var parentFamily = selectedSymbol.Family;

            if (parentFamily != null)
            {
                var familySymbolIds = parentFamily.GetFamilySymbolIds();

                foreach (var elId in familySymbolIds)
                {
                    StorageFilledRegionData(elId);
                    StorageSymbolSizeExistingData(elId);
                    StorageDetailLevelActiveData(elId);
                }
            }

        }

        /// <summary>
        /// With a filled region applied, the settings are written as JSON through
        /// EnvPlantingManagerFilledRegionStorage. Otherwise the symbol's record is cleared through
        /// CleanStorage, and on the next SetupViewModelData the defaults are used whenever
        /// GetJsonData returns an empty string.
        /// </summary>
        public void StorageFilledRegionData(ElementId symbolId)
        {
            if (_isApplyFilledRegion)
            {
                // Packed as ARGB with alpha 255 and stored as decimal text, the format
                // SetupViewModelData parses back.
                var colorInt = System.Drawing.Color.FromArgb(RevitColor.Red, RevitColor.Green, RevitColor.Blue).ToArgb().ToString();

                var environmentFilledRegionStorage = new StorageDataFilledRegion()
                {
                    Color = colorInt,
                    CenterMarkType = SelectedCenterMark.CenterMarkName,
                    IsFilledCenterMark = _centerMarkFilled,
                    ShowCenterMark = _showCenterMark,
                    CenterSizeInPlanDouble = _centerMarkSizeInPlan
                };

                var jsonString = JsonConvert.SerializeObject(environmentFilledRegionStorage);

                // The finally block disposes the transaction on every path. There is no catch, so
                // a failure in Start or in the storage call still reaches the caller.
                var t1 = new Transaction(Doc, "Storage Data");

                try
                {
                    t1.Start();

                    EnvPlantingManagerFilledRegionStorage.StorageJsonData(Doc, symbolId, jsonString, true);

                    t1.Commit();

                }
                finally
                {

                    t1.Dispose();
                }
            }
            else
            {
                var t1 = new Transaction(Doc, "Clean Storage Data");

                try
                {
                    t1.Start();

                    EnvPlantingManagerFilledRegionStorage.CleanStorage(Doc, symbolId);

                    t1.Commit();

                }
                finally
                {

                    t1.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes the symbol-size marker when the size is set and clears it otherwise.
        /// GetSymbolSizeDataFromStorage reads it back through IsSymbolSizeExists.
        /// </summary>
        public void StorageSymbolSizeExistingData(ElementId symbolId)
        {
            if (_isPlanSymbolSizeSetted)
            {
                var t1 = new Transaction(Doc, "Storage Symbol Setted");
                try
                {
                    t1.Start();

                    EnvPlantingManagerSymbolSize.SetSymbolSizeExisting(Doc, symbolId, true);

                    t1.Commit();

                }
                finally
                {

                    t1.Dispose();
                }
            }

            else
            {
                var t1 = new Transaction(Doc, "Setted symbol size Data");

                try
                {
                    t1.Start();

                    EnvPlantingManagerSymbolSize.CleanStorage(Doc, symbolId);

                    t1.Commit();

                }
                finally
                {

                    t1.Dispose();
                }
            }
        }

        /// <summary>
        /// Records the library and geometry key for each of the six detail slots, plus the active
        /// library per view: Fine when NeedDetails is on, Coarse when off. The keys come from
        /// GetLibrary3DUsed, GetLibrary2DUsed and GetGeometryUsed, which RestoreGraphicState
        /// reverses. The record is written even when every value is null.
        /// </summary>
        public void StorageDetailLevelActiveData(ElementId symbolId)
        {

            var min3dGraphicType = GetLibrary3DUsed(SelectedPlantingGeometry3dCoarse);
            var med3dGraphicType = GetLibrary3DUsed(SelectedPlantingGeometry3dMedium);
            var max3dGraphicType = GetLibrary3DUsed(SelectedPlantingGeometry3dFine);

            var min2dGraphicType = GetLibrary2DUsed(SelectedPlantingGeometry2dCoarse);
            var med2dGraphicType = GetLibrary2DUsed(SelectedPlantingGeometry2dMedium);
            var max2dGraphicType = GetLibrary2DUsed(SelectedPlantingGeometry2dFine);

            var active3DGraphicType = NeedDetails ? max3dGraphicType : min3dGraphicType;
            var active2DGraphicType = NeedDetails ? max2dGraphicType : min2dGraphicType;

            var detailLevelData = new LibraryConfig()
            {
                NeedDetails = NeedDetails,

                ActiveLibrary3D = active3DGraphicType,
                Library3DCoarse = min3dGraphicType,
                Geometry3DCoarse = GetGeometryUsed(SelectedPlantingGeometry3dCoarse),
                Library3DMedium = med3dGraphicType,
                Geometry3DMedium = GetGeometryUsed(SelectedPlantingGeometry3dMedium),
                Library3DFine = max3dGraphicType,
                Geometry3DFine = GetGeometryUsed(SelectedPlantingGeometry3dFine),


                ActiveLibrary2D = active2DGraphicType,
                Library2DCoarse = min2dGraphicType,
                Geometry2DCoarse = GetGeometryUsed(SelectedPlantingGeometry2dCoarse),
                Library2DMedium = med2dGraphicType,
                Geometry2DMedium = GetGeometryUsed(SelectedPlantingGeometry2dMedium),
                Library2DFine = max2dGraphicType,
                Geometry2DFine= GetGeometryUsed(SelectedPlantingGeometry2dFine)
            };

            var jsonString = JsonConvert.SerializeObject(detailLevelData);

            var t1 = new Transaction(Doc, "Storage Data");

            try
            {
                t1.Start();

                SymbolStateStorage.io(Doc, symbolId, jsonString);

                t1.Commit();

            }
            finally
            {

                t1.Dispose();
            }

        }

        /// <summary>
        /// An empty string from GetJsonData means no record, and null is returned.
        /// SetupViewModelData takes the default branch on null.
        /// </summary>
        public StorageDataFilledRegion GetFilledRegionDataFromStorage()
        {
            StorageDataFilledRegion filledRegionStorage = null;
            ElementId elementId = null;

            if (OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage != null)
            {
                elementId = OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage?.SymbolIdForPreview;
            }
            else
            {
                elementId = OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.Id;
            }

            var jsonString = EnvPlantingManagerFilledRegionStorage.GetJsonData(Doc, elementId);

            if (jsonString != string.Empty)
            {
                filledRegionStorage = JsonConvert.DeserializeObject<StorageDataFilledRegion>(jsonString);
            }

            return filledRegionStorage;

        }

        public bool GetSymbolSizeDataFromStorage()
        {
            var storageExists = false;

            ElementId elementId = null;

            if (OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage != null)
            {
                elementId = OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage?.SymbolIdForPreview;
            }
            else
            {
                elementId = OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.Id;
            }
            storageExists =  EnvPlantingManagerSymbolSize.IsSymbolSizeExists(Doc, elementId);

            return storageExists;
        }

        /// <summary>
        /// Reapplies the stored LibraryConfig. Syncing is paused for the whole restore and switched
        /// back on in finally, so the assignments below place geometries straight into the slots.
        /// NeedDetails is applied first; turning it off copies the current Coarse slots before the
        /// stored ones arrive.
        /// </summary>
        public void RestoreGraphicState()
        {
            ElementId elementId = OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage != null ? OwnerPlantingFamilyViewModel.SelectedFamilySymbol.RecoveryStorage.SymbolIdForPreview : OwnerPlantingFamilyViewModel?.SelectedFamilySymbol?.Id;


            var jsonString = SymbolStateStorage.io(Doc, elementId);

            if (string.IsNullOrEmpty(jsonString))
                return;


            var detailsSettingsData = JsonConvert.DeserializeObject<LibraryConfig>(jsonString);

            if (detailsSettingsData == null)
            {
                return;
            }

            _isUpdatingSyncedItems = false;

            try
            {

                NeedDetails = detailsSettingsData.NeedDetails;

                // Each lookup switches Selected3dLibrary to its stored library, loading that list
                // if needed, before searching it. Coarse from SolidShape and Fine from Custom load
                // both lists. A null lookup keeps the slot's current value.
                if (Enum.TryParse(detailsSettingsData.ActiveLibrary3D, out LibraryOption3D activeLibrary3D))
                {
                    var min3DGeometry = Get3DGeometryWithPreload(detailsSettingsData.Library3DCoarse,
                        detailsSettingsData.Geometry3DCoarse);
                    var med3DGeometry = Get3DGeometryWithPreload(detailsSettingsData.Library3DMedium,
                        detailsSettingsData.Geometry3DMedium);
                    var max3DGeometry = Get3DGeometryWithPreload(detailsSettingsData.Library3DFine,
                        detailsSettingsData.Geometry3DFine);

                    if (min3DGeometry != null)
                    {
                        SelectedPlantingGeometry3dCoarse = min3DGeometry;
                    }

                    if (med3DGeometry != null)
                    {
                        SelectedPlantingGeometry3dMedium = med3DGeometry;
                    }

                    if (max3DGeometry != null)
                    {
                        SelectedPlantingGeometry3dFine = max3DGeometry;
                    }

                    // The active library is set last, overriding the switches made during the
                    // lookups, and the radio flags are aligned with it.
                    if (Enum.TryParse(detailsSettingsData.ActiveLibrary3D, out LibraryOption3D library3D))
                    {
                        Selected3dLibrary = library3D;
                        Set3dLibraryState(library3D);
                    }

                    // The shown list selection is set to the geometry of the current detail tab,
                    // or to Coarse without details. With syncing off this changes only
                    // SelectedPlantingGeometry3d, and the value may be null.
                    if (NeedDetails)
                    {
                        if (Selected3dDetailLevel == ViewDetailLevel.Coarse)
                        {
                            SelectedPlantingGeometry3d = min3DGeometry;
                        }
                        else if (Selected3dDetailLevel == ViewDetailLevel.Medium)
                        {
                            SelectedPlantingGeometry3d = med3DGeometry;
                        }
                        else if (Selected3dDetailLevel == ViewDetailLevel.Fine)
                        {
                            SelectedPlantingGeometry3d = max3DGeometry;
                        }
                    }
                    else
                    {
                        SelectedPlantingGeometry3d = min3DGeometry;
                    }
                }


                // Same sequence for 2D. A FilledRegion library parses, but
                // Get2dGeometryCollectionByEnum has no list for it, so its lookups return null.
                if (Enum.TryParse(detailsSettingsData.ActiveLibrary2D, out LibraryOption2D activeLibrary2D))
                {
                    var min2DGeometry = Get2DGeometryXFromPath(detailsSettingsData.Library2DCoarse,
                        detailsSettingsData.Geometry2DCoarse);
                    var med2DGeometry = Get2DGeometryXFromPath(detailsSettingsData.Library2DMedium,
                        detailsSettingsData.Geometry2DMedium);
                    var max2DGeometry = Get2DGeometryXFromPath(detailsSettingsData.Library2DFine,
                        detailsSettingsData.Geometry2DFine);

                    if (min2DGeometry != null)
                    {
                        SelectedPlantingGeometry2dCoarse = min2DGeometry;
                    }

                    if (med2DGeometry != null)
                    {
                        SelectedPlantingGeometry2dMedium = med2DGeometry;
                    }

                    if (max2DGeometry != null)
                    {
                        SelectedPlantingGeometry2dFine = max2DGeometry;
                    }

                    if (Enum.TryParse(detailsSettingsData.ActiveLibrary2D, out LibraryOption2D library2D))
                    {
                        Selected2dLibrary = library2D;
                        Set2dLibraryState(library2D);
                    }

                    if (NeedDetails)
                    {
                        if (Selected2dDetailLevel == ViewDetailLevel.Coarse)
                        {
                            SelectedPlantingGeometry2d = min2DGeometry;
                        }
                        else if (Selected2dDetailLevel == ViewDetailLevel.Medium)
                        {
                            SelectedPlantingGeometry2d = med2DGeometry;
                        }
                        else if (Selected2dDetailLevel == ViewDetailLevel.Fine)
                        {
                            SelectedPlantingGeometry2d = max2DGeometry;
                        }
                    }
                    else
                    {
                        SelectedPlantingGeometry2d = min2DGeometry;
                    }
                }
            }
            finally
            {
                _isUpdatingSyncedItems = true;
            }
        }

        #endregion


        #region Getting Values to get Data for Storage


        /// <summary>
        /// Storage key for a geometry: Name for planting geometries, NewExtensionFullName for RPC,
        /// the NONE constant for the none entry, and null for a null or initial-preview entity or
        /// any other type. GetGeometry compares against this same function, so the key written and
        /// the key searched always agree.
        /// </summary>
        private string GetGeometryUsed(ViewGeometryEntity geometryEntity)
        {
            string result = null;

            if (geometryEntity != null && !geometryEntity.InitialSymbolGeometry)
            {
                if (!geometryEntity.NoneListItem)
                {
                    if (geometryEntity is EnvPlantingGeometry plantGeometry)
                    {
                        result = plantGeometry.Name;
                    }
                    else if (geometryEntity is EnvRPCGeometry rpcGeometry)
                    {
                        result = rpcGeometry.NewExtensionFullName;
                    }
                }
                else
                {
                    result = Consts.ApplicationObjectEnumNames.GEOMETRY_LIBRARY_NONE_VALUE;
                }
            }


            return result;
        }

        /// <summary>
        /// Side effect: selects, and if needed loads, the stored library before searching. Empty
        /// inputs or an unparseable library name return null and leave the library selection
        /// untouched.
        /// </summary>
        private ViewGeometryEntity Get3DGeometryWithPreload(string lib3D, string geometryNameOrFullName)
        {
            ViewGeometryEntity result = null;

            if (string.IsNullOrEmpty(lib3D) || string.IsNullOrEmpty(geometryNameOrFullName))
                return result;


            if (Enum.TryParse(lib3D, out LibraryOption3D libEnumOption3D))
            {
                Selected3dLibrary = libEnumOption3D;

                result = GetGeometry(Get3dGeometryCollectionByEnum(libEnumOption3D), geometryNameOrFullName);
            }

            return result;
        }

        /// <summary>
        /// Linear search of the source collection that returns the first match. The NONE constant
        /// matches the NoneListItem entry instead of a name, and a null collection, for a library
        /// never loaded, returns null.
        /// </summary>
        private ViewGeometryEntity GetGeometry(ListCollectionView collection, string geometryNameOrFullName)
        {
            ViewGeometryEntity result = null;

            if (collection == null || string.IsNullOrEmpty(geometryNameOrFullName))
                return result;

            if (geometryNameOrFullName == Consts.ApplicationObjectEnumNames.GEOMETRY_LIBRARY_NONE_VALUE)
            {
                result = collection.SourceCollection.Cast<ViewGeometryEntity>().FirstOrDefault(x => x.NoneListItem);
            }
            else
            {
                result = collection.SourceCollection.Cast<ViewGeometryEntity>().FirstOrDefault(x => GetGeometryUsed(x) == geometryNameOrFullName);
            }

            return result;
        }


        /// <summary>
        /// 2D counterpart of Get3DGeometryWithPreload, with the same side effect of switching
        /// Selected2dLibrary before the search.
        /// </summary>
        private ViewGeometryEntity Get2DGeometryXFromPath(string lib, string geometryNameOrFullName)
        {
            ViewGeometryEntity result = null;

            if (string.IsNullOrEmpty(lib) || string.IsNullOrEmpty(geometryNameOrFullName))
                return result;


            if (Enum.TryParse(lib, out LibraryOption2D libEnumOption2D))
            {
                Selected2dLibrary = libEnumOption2D;

                result = GetGeometry(Get2dGeometryCollectionByEnum(libEnumOption2D), geometryNameOrFullName);
            }



            return result;

        }


        /// <summary>
        /// Returns the cached list, or null when that library was never loaded.
        /// </summary>
        private ListCollectionView Get3dGeometryCollectionByEnum(LibraryOption3D libEnumOption3D)
        {
            ListCollectionView result = null;

            switch (libEnumOption3D)
            {
                case LibraryOption3D.SolidShape:
                    result = Planting3dSolidShapeGeometries;
                    break;
                case LibraryOption3D.LineShape:
                    result = Planting3dLineShapeGeometries;
                    break;
                case LibraryOption3D.Custom:
                    result = Planting3dCustomGeometries;
                    break;
                case LibraryOption3D.RPC:
                    result = Planting3dRpcGeometries;
                    break;
            }


            return result;
        }

        /// <summary>
        /// FilledRegion has no case, so it returns null.
        /// </summary>
        private ListCollectionView Get2dGeometryCollectionByEnum(LibraryOption2D libEnumOption2D)
        {
            ListCollectionView result = null;

            switch (libEnumOption2D)
            {
                case LibraryOption2D.Default:
                    result = Planting2dDefaultGeometries;
                    break;
                case LibraryOption2D.Custom:
                    result = Planting2dCustomGeometries;
                    break;
            }


            return result;
        }

        /// <summary>
        /// All four flags are assigned, but their setters ignore false, so only the matching flag's
        /// setter acts and it clears the others itself.
        /// </summary>
        private void Set3dLibraryState(LibraryOption3D library3D)
        {
            IsSelected3dSolidShapeLibrary = library3D == LibraryOption3D.SolidShape;
            IsSelected3dLineShapeLibrary = library3D == LibraryOption3D.LineShape;
            IsSelected3dCustomLibrary = library3D == LibraryOption3D.Custom;
            IsSelected3dRPCLibrary = library3D == LibraryOption3D.RPC;
        }

        private void Set2dLibraryState(LibraryOption2D library2D)
        {
            IsSelected2dDefaultLibrary = library2D == LibraryOption2D.Default;
            IsSelected2dCustomLibrary = library2D == LibraryOption2D.Custom;
            IsSelected2dFilledRegionLibrary = library2D == LibraryOption2D.FilledRegion;
        }


        /// <summary>
        /// The order of tests matters. A none entry counts as SolidShape, and RPC is tested before
        /// planting geometry. Default geometries are LineShape when EnvironmentGeometryPath
        /// contains the LINESHAPE name, ignoring case, and SolidShape otherwise; non-default ones
        /// are Custom. Null, initial-preview or other entities give null.
        /// </summary>
        private string GetLibrary3DUsed(ViewGeometryEntity geometryEntity)
        {
            string result = null;

            if (geometryEntity != null && !geometryEntity.InitialSymbolGeometry)
            {
                if (geometryEntity.NoneListItem)
                {
                    result = LibraryOption3D.SolidShape.ToString();
                }
                else if (geometryEntity is EnvRPCGeometry)
                {
                    result = LibraryOption3D.RPC.ToString();

                }
                else if (geometryEntity is EnvPlantingGeometry plantGeometry)
                {
                    if (plantGeometry.IsDefaultGeometry)
                    {
                        if (plantGeometry.EnvironmentGeometryPath != null &&
                            plantGeometry.EnvironmentGeometryPath.IndexOf(Consts.ApplicationObjectEnumNames.GEOMETRY_LIBRARY_LINESHAPE,
                                StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            result = LibraryOption3D.LineShape.ToString();
                        }
                        else
                            result = LibraryOption3D.SolidShape.ToString();
                    }
                    else
                        result = LibraryOption3D.Custom.ToString();
                }
            }



            return result;
        }

        /// <summary>
        /// A none entry and default geometries map to Default, and non-default planting geometries
        /// to Custom. FilledRegion is never produced, and other entity types, null or initial
        /// previews give null.
        /// </summary>
        private string GetLibrary2DUsed(ViewGeometryEntity geometryEntity)
        {
            string result = null;

            if (geometryEntity != null && !geometryEntity.InitialSymbolGeometry)
            {

                if (geometryEntity.NoneListItem)
                {
                    result = LibraryOption2D.Default.ToString();
                }
                else if (geometryEntity is EnvPlantingGeometry plantGeometry)
                {
                    if (!plantGeometry.IsDefaultGeometry)
                        result = LibraryOption2D.Custom.ToString();
                    else
                        result = LibraryOption2D.Default.ToString();
                }

            }


            return result;
        }

        #endregion

        #region PropertyChanged

        /// <summary>
        /// Handlers run synchronously before the calling setter continues. The
        /// _isUpdatingSyncedItems pause in the list setters depends on this.
        /// </summary>
        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

    }
}
