/*
 * Backs a WPF dialog that edits how the types of a planting family are drawn in Revit. It covers
 * the geometry used in 3D and plan views at coarse, medium and fine detail, an optional
 * filled-region symbol with a center mark, and image parameters. Library radio flags pick one
 * ListCollectionView, loaded lazily from default, custom-folder or RPC sources. A chosen item is
 * copied by UpdateAll3DSelectedItems or UpdateAll2DSelectedItems into per-library and
 * per-detail-level slots, while CenterMarkSizeChanged turns the center-mark and plan-symbol sizes
 * into preview radius, box and cross points. The owner view model must be assigned, as
 * SetupDataImageAndPreviews does, before SetupViewModelData, StorageData or RestoreGraphicState
 * run, since they all read its selected symbol; StorageData then writes or clears filled-region,
 * symbol-size and detail-level data on every type of the family.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Entities;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Storages;
using PlantingFamilyManager.Storages.EnvProjectMemoryIndependent;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ChildViews;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Commands;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Converters;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Color = Autodesk.Revit.DB.Color;
using ColorConverter = PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Converters.ColorConverter;
using Rectangle = System.Windows.Shapes.Rectangle;
using RelayCommand = PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Commands.RelayCommand;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Windows;
using Point = System.Windows.Point;
using System.Data;
using System.Collections;
using PlantingFamilyManager.Entities.EnvFamilyElements;
using Newtonsoft.Json;
using Microsoft.Win32;
using EnvironmentTextBox;


namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView;

/// <summary>
/// Setters here often do more than store a value: assigning a property can load a library
/// collection, write the registry, copy selections between slots or recompute preview geometry, so
/// the order of assignments matters.
/// </summary>
public class ModifyGraphRepresentationViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Needs a live Revit Document, kept as Doc and used for every loading, preview and storage
    /// call. The owner PlantingFamilyViewModel is not known yet, so any library collection loaded
    /// during construction receives a null owner.
    /// </summary>
    public ModifyGraphRepresentationViewModel(Document activeDoc)
    {
        Doc = activeDoc;
        // PickColor expects the command parameter to be the Button whose background holds the
        // current color.
        ShowColorPickerCommand = new RelayCommand(PickColor);

        // One FolderPicker is created here with its title and reused by every
        // BrowseCustomCollectionFolderAction call.
        FolderBrowser = new FolderPicker();
        FolderBrowser.Title = "Custom Collections Folder";

        // Used for tab control.
        SelectedTabIndex = 0;

        // These names act as stored keys: SetupViewModelData compares CenterMarkName with the
        // stored CenterMarkType, and an unknown stored name falls back to the first entry, Dot.
        // Each mark sets exactly one shape flag, which SelectedCenterMark copies into IsDot,
        // IsBox, IsPlus and IsCrossed.
        CenterMarks = new List<EnvCenterMark>
        {
            new EnvCenterMark
            {
                CenterMarkName = "Dot",
                IsDot = true,
            },
            new EnvCenterMark
            {
                CenterMarkName = "Box",
                IsBox = true,
            },
            new EnvCenterMark
            {
                CenterMarkName = "Cross",
                IsFilled = false,
                IsCrossed = true,
            },
            new EnvCenterMark
            {
                CenterMarkName = "Plus",
                IsFilled = false,
                IsPlus = true,
            }
        };

        // Read custom collection folder
        var existingFolderPath = FileSystemBL.ReadRegistryValue();
        // An empty or missing registry value leaves _customCollectionFolderPath null, which
        // AddNewShapeAction treats as no folder selected; the field is written directly so no
        // registry write or reload happens during construction.
        if (!string.IsNullOrEmpty(existingFolderPath))
            _customCollectionFolderPath = existingFolderPath;


        // The folder path must be read before this point, because setting these flags to true
        // switches Selected3dLibrary and Selected2dLibrary to Custom when they are not already
        // Custom. That calls Select3dLibrary and Select2dLibrary, which load both custom
        // collections from that folder. UpdateCustomCollections and AddNewShapeAction later rely
        // on those collections being non-null. The solid-shape and default flags that start true
        // are cleared by these setters.
        IsSelected3dCustomLibrary = true;
        IsSelected2dCustomLibrary = true;

        // Index 0 maps both detail tabs to ViewDetailLevel.Coarse through their setters.
        Selected2dDetailsTabIndex = 0;

        Selected3dDetailsTabIndex = 0;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raised by AddNewShapeAction to show the family selector for a picked file; with no
    /// subscriber the selector is skipped and the flow goes on with userGraphic as it was
    /// constructed.
    /// </summary>
    public event Action<FamilyGraphicSelectorViewModel> RunFamilySelectorView;

    /// <summary>
    /// Called by Select3dLibrary for the RPC collection; with no subscriber, or a null result,
    /// Planting3dRpcGeometries stays null and the next RPC selection calls it again.
    /// </summary>
    public event Func<Document, ListCollectionView> RunRPCLoaderView;


    #region Fields

    /// <summary>
    /// Written instead of a geometry name for the list's None entry by ConvertGeometryToPathString
    /// and recognised by GetItemFromLibrary when restoring.
    /// </summary>
    private const string NONE_ITEM = "None";

    /// <summary>
    /// Read for the selected family symbol by the setup, storage and restore methods, and passed to
    /// every library load.
    /// </summary>
    private PlantingFamilyViewModel _ownerPlantingFamilyViewModel;

    /// <summary>
    /// Set from FamilyGraphicSelectorViewModel.Setting2d after adding a shape, forced true when a
    /// 2D load reports embedded geometry, and reset by InitiateVariables; its property raises no
    /// notification.
    /// </summary>
    bool _isSetted2dGraphic = false;

    private bool _isSucceed = false;

    private Document _doc;
    private int _selectedTabIndex;
    /// <summary>
    /// Derived from SelectedTabIndex; decides which collection AddNewShapeAction,
    /// RemovePlantingGeometry and RemoveGeometryIfExists work on.
    /// </summary>
    private ViewType _selectedViewType;
    /// <summary>
    /// Backs NeedDetails: false means a single geometry is used for all three detail levels.
    /// </summary>
    private bool _coarseNeedDetails = false;
    private int _selected3dDetailsTabIndex;
    /// <summary>
    /// Derived from Selected3dDetailsTabIndex; picks the detail slot that a 3D selection fills when
    /// NeedDetails is true.
    /// </summary>
    private ViewDetailLevel _selected3dDetailLevel;
    private int _selected2dDetailsTabIndex;
    /// <summary>
    /// Derived from Selected2dDetailsTabIndex; the 2D counterpart of _selected3dDetailLevel.
    /// </summary>
    private ViewDetailLevel _selected2dDetailLevel;
    /// <summary>
    /// Guard read by the SelectedPlantingGeometry3d and SelectedPlantingGeometry2d setters: while
    /// false, a selection is stored without being copied into the library and detail-level slots.
    /// Planting3dGeometries, Planting2dGeometries and RestoreGraphicState clear it around their
    /// work.
    /// </summary>
    private bool _isPugin = true;
    private string _customCollectionFolderPath;
    private FolderPicker FolderBrowser = null;

    #region 2D/3D geometry selection and preview

    /// <summary>
    /// The item chosen in the visible 3D list; UpdateAll3DSelectedItems copies it into the
    /// per-library field and the detail-level fields.
    /// </summary>
    private EnvViewGeometryEntity _selectedPlantingGeometry3d;
    /// <summary>
    /// The item chosen in the visible 2D list; UpdateAll2DSelectedItems copies it into the
    /// per-library field and the detail-level fields.
    /// </summary>
    private EnvViewGeometryEntity _selectedPlantingGeometry2d;
    /// <summary>
    /// The last selection remembered per library; inside this class they are written only by
    /// UpdateAll3DSelectedItems and UpdateAll2DSelectedItems.
    /// </summary>
    private EnvViewGeometryEntity _selectedPlantingGeometrySolidShape3d;
    private EnvViewGeometryEntity _selectedPlantingGeometryLineShape3d;
    private EnvViewGeometryEntity _selectedPlantingGeometryDefault2d;
    private EnvViewGeometryEntity _selectedPlantingGeometryCustom3d;
    private EnvViewGeometryEntity _selectedPlantingGeometryCustom2d;
    private EnvViewGeometryEntity _selectedPlantingGeometryRPC3d;

    #endregion 2D/3D geometry selection and preview

    #region filled regions
    private bool _applyFilledRegion = false;
    private bool _masking;
    private bool _showCenterMark = true;
    private bool _centerMarkFilled = true;
    /// <summary>
    /// Preview geometry computed by CenterMarkSizeChanged: two radii, a box centred on the origin
    /// and two segments through the origin.
    /// </summary>
    private double _dotRadX;
    private double _dotRadY;
    private Rect _boxRect;
    private Point _horizontalStartPoint;
    private Point _horizontalEndPoint;
    private Point _verticalStartPoint;
    private Point _verticalEndPoint;
    #endregion filled regions

    #region Image Parameters
    private bool _isDot;
    private bool _isBox;
    private bool _isCrossed;
    private bool _isPlus;
    private EnvPlantingParameter _selectedImageParameter;
    private ObservableCollection<EnvPlantingParameter> _imageParameters;
    #endregion Image Parameters

    #region 2d/3d coarse/medium/fine and geometry collections
    /// <summary>
    /// The geometry per detail level that StorageDetailLevelActiveData saves; all six start as the
    /// preview entities from SetupPreviewValues.
    /// </summary>
    private EnvViewGeometryEntity _selectedPlantingGeometry3dCoarse;
    private EnvViewGeometryEntity _selectedPlantingGeometry2dCoarse;
    private EnvViewGeometryEntity _selectedPlantingGeometry3dMedium;
    private EnvViewGeometryEntity _selectedPlantingGeometry2dMedium;
    private EnvViewGeometryEntity _selectedPlantingGeometry3dFine;
    private EnvViewGeometryEntity _selectedPlantingGeometry2dFine;
    /// <summary>
    /// The collection the 3D list shows. Select3dLibrary points it at one of the four library
    /// collections, so it refers to the same object and is not a copy.
    /// </summary>
    private ListCollectionView _planting3dGeometries;
    /// <summary>
    /// The collection the 2D list shows; selecting the FilledRegion library leaves it on the
    /// previous collection.
    /// </summary>
    private ListCollectionView _planting2dGeometries;
    /// <summary>
    /// Each library collection is loaded on first selection and then kept; only the custom ones are
    /// reloaded, by UpdateCustomCollections.
    /// </summary>
    private ListCollectionView _planting3dSolidShapeGeometries;
    private ListCollectionView _planting3dLineShapeGeometries;
    private ListCollectionView _planting3dCustomGeometries;
    private ListCollectionView _planting3dRpcGeometries;
    private ListCollectionView _planting2dDefaultGeometries;
    private ListCollectionView _planting2dCustomGeometries;
    private ListCollectionView _planting2dFilledRegionGeometries;

    #endregion

    #region manage family

    // Manage Family/Type parameters
    private double _planSymbolSize;

    // visibility set for 2ds and planSymbolSize
    private bool _isPlanSymbolSizeSetted = false;
    /// <summary>
    /// RevitColor and ButtonBrush keep _color and _brush in step, with each setter converting its
    /// value into the other field.
    /// </summary>
    private Color _color;
    private Brush _brush;
    private List<EnvCenterMark> _centerMarks;
    private EnvCenterMark _selectedCenterMark;
    /// <summary>
    /// Center-mark size in the same units as _planSymbolSize; the ratio of the two drives the
    /// preview radius.
    /// </summary>
    private double _centerMarkSize;
    #endregion
    #region Library
    /// <summary>
    /// 3D library radio state: the four _isSelected3d flags mirror _selectedLibrary3D, and their
    /// setters keep just one of them true.
    /// </summary>
    private LibraryOption3D _selectedLibrary3D;
    private bool _isSelected3dSolidShapeLibrary = true;
    private bool _isSelected3dLineShapeLibrary = true;
    private bool _isSelected3dCustomLibrary;
    private bool _isSelected3dRPCLibrary;
    /// <summary>
    /// 2D library radio state, kept like the 3D flags with one of the three true.
    /// </summary>
    private LibraryOption2D _selectedLibrary2D;
    private bool _isSelected2dDefaultLibrary = true;
    private bool _isSelected2dCustomLibrary;
    private bool _isSelected2dFilledRegionLibrary;
    #endregion
    
    #region RelayCommands

    /// <summary>
    /// Each command below is created on first get with ??= and then reused.
    /// </summary>
    private ICommand _addNewShapeCommand;
    private ICommand _browseCustomCollectionFolderCommand;
    private RelayCommand _showColorPickerCommand;
    private ICommand _deleteImageCommand;
    private ICommand _changeImageCommand;
    private ICommand _createImageParameterCommand;
    private ICommand _additionalActionSymbolSizeCommand;
    private ICommand _additionalActionCenterSymbolSizeCommand;

    #endregion

    #endregion

    #region Properties

    /// <summary>
    /// A plain setter with no notification; SetupDataImageAndPreviews assigns it only after loading
    /// previews and image parameters.
    /// </summary>
    public PlantingFamilyViewModel OwnerPlantingFamilyViewModel { get => _ownerPlantingFamilyViewModel; set => _ownerPlantingFamilyViewModel = value; }

    public bool IsSetted2dGraphic
    {
        get => _isSetted2dGraphic;
        set => _isSetted2dGraphic = value;
    }

    public bool IsSucceed
    {
        get => _isSucceed;
        set
        {
            _isSucceed = value;
            NotifyPropertyChanged(nameof(IsSucceed));
        }
    }

    public Document Doc
    {
        get => _doc;
        set
        {
            _doc = value;
            NotifyPropertyChanged(nameof(Doc));
        }
    }
    /// <summary>
    /// Turning the flag on while a filled region is applied and the center mark is shown pulls the
    /// center mark back into range. Its preview radius (65 × center / plan) is reduced to 63.5 when
    /// center ≥ plan and raised to 1.5 when it is 1 or less. For example, plan 100 and center 120
    /// become 100 × 63.5 / 65 ≈ 97.69, a radius of 63.5; plan 100 and center 1 give 0.65, so the
    /// center becomes 100 × 1.5 / 65 ≈ 2.31, a radius of 1.5. ApplyFilledRegion and ShowCenterMark
    /// repeat this rule.
    /// </summary>
    public bool IsPlanSymbolSizeSetted
    {
        get => _isPlanSymbolSizeSetted;
        set
        {
            _isPlanSymbolSizeSetted = value;

            if (_isPlanSymbolSizeSetted)
            {
                if (_applyFilledRegion)
                {
                    if (_showCenterMark)
                    {
                        // Sync center to Plan Symbol Size
                        if (_centerMarkSize >= _planSymbolSize)
                        {
                            // A non-positive plan size gives a non-positive result, which the
                            // check below rejects, leaving the size as it was.
                            double newCenterMarkSize = _planSymbolSize * (63.5 / 65);

                            if (newCenterMarkSize > 0)
                            {
                                _centerMarkSize = newCenterMarkSize;
                                // The field is written directly and only the notification is
                                // raised; the preview is recomputed once by the
                                // CenterMarkSizeChanged call below, which runs whether or not the
                                // flag is on.
                                NotifyPropertyChanged(nameof(CenterMarkSizeInPlan));
                            }
                        }
                        else
                        {
                            // Reached only when center < plan, so the ratio is below 1 and diam is
                            // the radius CenterMarkSizeChanged would compute.
                            double sizeMultiplicator = _centerMarkSize / _planSymbolSize;
                            double diam = 65 * sizeMultiplicator;

                            if (diam <= 1)
                            {
                                double newCenterMarkSize = _planSymbolSize * (1.5 / 65);

                                if (newCenterMarkSize > 0)
                                {
                                    _centerMarkSize = newCenterMarkSize;
                                    NotifyPropertyChanged(nameof(CenterMarkSizeInPlan));
                                }
                            }
                        }
                    }
                }
            }

            CenterMarkSizeChanged();
            NotifyPropertyChanged(nameof(IsPlanSymbolSizeSetted));
        }
    }
    /// <summary>
    /// Unlike the flag setters, changing the plan size does not adjust the center mark; it only
    /// recomputes the preview, so the radius can leave the 1.5 to 63.5 range.
    /// AdditionalSymbolSizeAction tests a proposed value against that range.
    /// </summary>
    public double PlanSymbolSize
    {
        get => _planSymbolSize;
        set
        {
           _planSymbolSize = value;
            NotifyPropertyChanged(nameof(PlanSymbolSize));
            CenterMarkSizeChanged();
        }
    }
    /// <summary>
    /// Rebuilds the brush from the Revit color and notifies both properties, so a button bound to
    /// ButtonBrush updates.
    /// </summary>
    public Color RevitColor
    {
        get => _color;
        set
        {
            _color = value;
            _brush = ColorConverter.RevitColorToBrush(_color);
            NotifyPropertyChanged(nameof(RevitColor));
            NotifyPropertyChanged(nameof(ButtonBrush));
        }
    }
    /// <summary>
    /// A brush that is not a SolidColorBrush reaches the converter as null through the as cast;
    /// only ButtonBrush is notified here, not RevitColor.
    /// </summary>
    public Brush ButtonBrush
    {
        get => _brush;
        set
        {
            _brush = value;
            _color = ColorConverter.BrushToRevitColor(_brush as SolidColorBrush);
            NotifyPropertyChanged(nameof(ButtonBrush));
        }
    }
    public List<EnvCenterMark> CenterMarks
    {
        get => _centerMarks;
        set
        {
            _centerMarks = value;
            NotifyPropertyChanged(nameof(CenterMarks));
        }
    }
    /// <summary>
    /// Reads flags from the new value, so the value must be non-null. The flags are tested in the
    /// order dot, box, plus, cross and the first one set wins; a mark with none set leaves the four
    /// shape flags unchanged.
    /// </summary>
    public EnvCenterMark SelectedCenterMark
    {
        get => _selectedCenterMark;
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

            NotifyPropertyChanged(nameof(SelectedCenterMark));
        }
    }
    /// <summary>
    /// Stores the size as given; the adjustment to the preview range happens only in the
    /// ApplyFilledRegion, ShowCenterMark and IsPlanSymbolSizeSetted setters, and
    /// AdditionalCenterSymbolSizeAction tests a proposed value.
    /// </summary>
    public double CenterMarkSizeInPlan
    {
        get => _centerMarkSize;
        set
        {
            _centerMarkSize = value;
            NotifyPropertyChanged(nameof(CenterMarkSizeInPlan));
            CenterMarkSizeChanged();
        }
    }
    /// <summary>
    /// Applies the same range rule as IsPlanSymbolSizeSetted when the filled region is turned on
    /// with a shown center mark and a set plan size. Turning it off leaves the size alone, and
    /// CenterMarkSizeChanged then does nothing, so the preview keeps its last geometry.
    /// </summary>
    public bool ApplyFilledRegion
    {
        get => _applyFilledRegion;
        set
        {
            _applyFilledRegion = value;

            if (_applyFilledRegion)
            {
                if (_showCenterMark)
                {
                    // Sync center to Plan Symbol Size
                    if (_isPlanSymbolSizeSetted)
                    {
                        if (_centerMarkSize >= _planSymbolSize)
                        {
                            double newCenterMarkSize = _planSymbolSize * (63.5 / 65);

                            if (newCenterMarkSize > 0)
                            {
                                _centerMarkSize = newCenterMarkSize;
                                NotifyPropertyChanged(nameof(CenterMarkSizeInPlan));
                            }
                        }
                        else
                        {
                            double sizeMultiplicator = _centerMarkSize / _planSymbolSize;
                            double diam = 65 * sizeMultiplicator;

                            if (diam <= 1)
                            {
                                double newCenterMarkSize = _planSymbolSize * (1.5 / 65);

                                if (newCenterMarkSize > 0)
                                {
                                    _centerMarkSize = newCenterMarkSize;
                                    NotifyPropertyChanged(nameof(CenterMarkSizeInPlan));
                                }
                            }
                        }
                    }
                }
            }

            CenterMarkSizeChanged();
            NotifyPropertyChanged(nameof(ApplyFilledRegion));
        }
    }
    public bool IsMasking
    {
        get => _masking;
        set
        {
            _masking = value;
            NotifyPropertyChanged(nameof(IsMasking));
        }
    }
    /// <summary>
    /// The same range rule again, checked here without ApplyFilledRegion; CenterMarkSizeChanged
    /// still needs ApplyFilledRegion before it changes the preview.
    /// </summary>
    public bool ShowCenterMark
    {
        get => _showCenterMark;
        set
        {
            _showCenterMark = value;

            if (_showCenterMark)
            {
                if (_isPlanSymbolSizeSetted)
                {
                    // Sync center to Plan Symbol Size
                    if (_centerMarkSize >= _planSymbolSize)
                    {
                        double newCenterMarkSize = _planSymbolSize * (63.5 / 65);

                        if (newCenterMarkSize > 0)
                        {
                            _centerMarkSize = newCenterMarkSize;
                            NotifyPropertyChanged(nameof(CenterMarkSizeInPlan));
                        }
                    }
                    else
                    {
                        double sizeMultiplicator = _centerMarkSize / _planSymbolSize;
                        double diam = 65 * sizeMultiplicator;

                        if (diam <= 1)
                        {
                            double newCenterMarkSize = _planSymbolSize * (1.5 / 65);

                            if (newCenterMarkSize > 0)
                            {
                                _centerMarkSize = newCenterMarkSize;
                                NotifyPropertyChanged(nameof(CenterMarkSizeInPlan));
                            }
                        }
                    }
                }
            }

            NotifyPropertyChanged(nameof(ShowCenterMark));
            CenterMarkSizeChanged();
        }
    }
    public bool CenterMarkFilled
    {
        get => _centerMarkFilled;
        set
        {
            _centerMarkFilled = value;
            NotifyPropertyChanged(nameof(CenterMarkFilled));
        }
    }
    public double DotRadX
    {
        get => _dotRadX;
        set
        {
            _dotRadX = value;
            NotifyPropertyChanged(nameof(DotRadX));
        }
    }
    public double DotRadY
    {
        get => _dotRadY;
        set
        {
            _dotRadY = value;
            NotifyPropertyChanged(nameof(DotRadY));
        }
    }
    /// <summary>
    /// A square of side 2 × DotRadX centred on the origin, set together with the four points by
    /// CenterMarkSizeChanged.
    /// </summary>
    public Rect BoxRect
    {
        get => _boxRect;
        set
        {
            _boxRect = value;
            NotifyPropertyChanged(nameof(BoxRect));
        }
    }
    public Point HorizontalStartPoint
    {
        get => _horizontalStartPoint;
        set
        {
            _horizontalStartPoint = value;
            NotifyPropertyChanged(nameof(HorizontalStartPoint));
        }
    }
    public Point HorizontalEndPoint
    {
        get => _horizontalEndPoint;
        set
        {
            _horizontalEndPoint = value;
            NotifyPropertyChanged(nameof(HorizontalEndPoint));
        }
    }
    public Point VerticalStartPoint
    {
        get => _verticalStartPoint;
        set
        {
            _verticalStartPoint = value;
            NotifyPropertyChanged(nameof(VerticalStartPoint));
        }
    }
    public Point VerticalEndPoint
    {
        get => _verticalEndPoint;
        set
        {
            _verticalEndPoint = value;
            NotifyPropertyChanged(nameof(VerticalEndPoint));
        }
    }
    /// <summary>
    /// IsDot, IsBox, IsCrossed and IsPlus are set as a group by SelectedCenterMark; assigning one
    /// directly does not clear the others.
    /// </summary>
    public bool IsDot
    {
        get => _isDot;
        set
        {
            _isDot = value;
            NotifyPropertyChanged(nameof(IsDot));
        }
    }
    public bool IsBox
    {
        get => _isBox;
        set
        {
            _isBox = value;
            NotifyPropertyChanged(nameof(IsBox));
        }
    }
    public bool IsCrossed
    {
        get => _isCrossed;
        set
        {
            _isCrossed = value;
            NotifyPropertyChanged(nameof(IsCrossed));
        }
    }
    public bool IsPlus
    {
        get => _isPlus;
        set
        {
            _isPlus = value;
            NotifyPropertyChanged(nameof(IsPlus));
        }
    }

    public EnvPlantingParameter SelectedImageParameter
    {
        get => _selectedImageParameter;
        set
        {
            _selectedImageParameter = value;
            NotifyPropertyChanged(nameof(SelectedImageParameter));
        }
    }
    public ObservableCollection<EnvPlantingParameter> ImageParameters
    {
        get => _imageParameters;
        set
        {
            _imageParameters = value;
            NotifyPropertyChanged(nameof(ImageParameters));
        }
    }

    /// <summary>
    /// Notifies before updating _selectedViewType, so a handler that reads SelectedViewType during
    /// that notification sees the previous type; SelectedViewType raises no notification of its
    /// own. Indices other than 0 to 2 keep the previous type.
    /// </summary>
    public int SelectedTabIndex
    {
        get => _selectedTabIndex;
        set
        {
            _selectedTabIndex = value;
            NotifyPropertyChanged(nameof(SelectedTabIndex));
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
    public ViewType SelectedViewType => _selectedViewType;

    /// <summary>
    /// Turning details off copies the coarse 3D and 2D geometry into medium and fine so all three
    /// levels match; turning details on leaves the slots as they are.
    /// </summary>
    public bool NeedDetails
    {
        get => _coarseNeedDetails;
        set
        {
            _coarseNeedDetails = value;
            NotifyPropertyChanged(nameof(NeedDetails));

            if (!_coarseNeedDetails)
                CopyCoarseToFine();
        }
    }
    /// <summary>
    /// Indices 0, 1 and 2 map to Coarse, Medium and Fine; other values keep the previous level,
    /// which UpdateAll3DSelectedItems and RestoreGraphicState read.
    /// </summary>
    public int Selected3dDetailsTabIndex
    {
        get => _selected3dDetailsTabIndex;
        set
        {
            _selected3dDetailsTabIndex = value;
            NotifyPropertyChanged(nameof(Selected3dDetailsTabIndex));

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
    public ViewDetailLevel Selected3dDetailLevel => _selected3dDetailLevel;
    /// <summary>
    /// Same index-to-level mapping for 2D, read by UpdateAll2DSelectedItems and
    /// RestoreGraphicState.
    /// </summary>
    public int Selected2dDetailsTabIndex
    {
        get => _selected2dDetailsTabIndex;
        set
        {
            _selected2dDetailsTabIndex = value;
            NotifyPropertyChanged(nameof(Selected2dDetailsTabIndex));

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
    public ViewDetailLevel Selected2dDetailLevel => _selected2dDetailLevel;

    /// <summary>
    /// While _isPugin is true, every new selection is routed by UpdateAll3DSelectedItems; while it
    /// is false, during a collection swap or RestoreGraphicState, only this field changes.
    /// </summary>
    public EnvViewGeometryEntity SelectedPlantingGeometry3d
    {
        get => _selectedPlantingGeometry3d;
        set
        {
            _selectedPlantingGeometry3d = value;
            NotifyPropertyChanged(nameof(SelectedPlantingGeometry3d));
            if (_isPugin) UpdateAll3DSelectedItems();
        }
    }
    public EnvViewGeometryEntity SelectedPlantingGeometry2d
    {
        get => _selectedPlantingGeometry2d;
        set
        {
            _selectedPlantingGeometry2d = value;
            NotifyPropertyChanged(nameof(SelectedPlantingGeometry2d));
            if (_isPugin) UpdateAll2DSelectedItems();
        }
    }
    public EnvViewGeometryEntity SelectedPlantingGeometrySolidShape3d
    {
        get => _selectedPlantingGeometrySolidShape3d;
        set
        {
            _selectedPlantingGeometrySolidShape3d = value;
            NotifyPropertyChanged(nameof(SelectedPlantingGeometrySolidShape3d));
        }
    }
    public EnvViewGeometryEntity SelectedPlantingGeometryLineShape3d
    {
        get => _selectedPlantingGeometryLineShape3d;
        set
        {
            _selectedPlantingGeometryLineShape3d = value;
            NotifyPropertyChanged(nameof(SelectedPlantingGeometryLineShape3d));
        }
    }
    public EnvViewGeometryEntity SelectedPlantingGeometryDefault2d
    {
        get => _selectedPlantingGeometryDefault2d;
        set
        {
            _selectedPlantingGeometryDefault2d = value;
            NotifyPropertyChanged(nameof(SelectedPlantingGeometryDefault2d));
        }
    }
    public EnvViewGeometryEntity SelectedPlantingGeometryCustom3d
    {
        get => _selectedPlantingGeometryCustom3d;
        set
        {
            _selectedPlantingGeometryCustom3d = value;
            NotifyPropertyChanged(nameof(SelectedPlantingGeometryCustom3d));
        }
    }
    public EnvViewGeometryEntity SelectedPlantingGeometryCustom2d
    {
        get => _selectedPlantingGeometryCustom2d;
        set
        {
            _selectedPlantingGeometryCustom2d = value;
            NotifyPropertyChanged(nameof(SelectedPlantingGeometryCustom2d));
        }
    }
    public EnvViewGeometryEntity SelectedPlantingGeometryRPC3d
    {
        get => _selectedPlantingGeometryRPC3d;
        set
        {
            _selectedPlantingGeometryRPC3d = value;
            NotifyPropertyChanged(nameof(SelectedPlantingGeometryRPC3d));
        }
    }

    /// <summary>
    /// Each assignment writes the path to the registry and reloads the custom collections that are
    /// already loaded, even when the value is unchanged.
    /// </summary>
    public string CustomCollectionFolderPath
    {
        get => _customCollectionFolderPath;
        set
        {
            _customCollectionFolderPath = value;
            NotifyPropertyChanged(nameof(CustomCollectionFolderPath));
            
            FileSystemBL.WriteRegistryValue(_customCollectionFolderPath);
            UpdateCustomCollections();
        }
    }



    /// <summary>
    /// Detail-level slots that store the value and notify; they are filled by
    /// UpdateAll3DSelectedItems, UpdateAll2DSelectedItems, CopyCoarseToFine, SetupPreviewValues and
    /// RestoreGraphicState.
    /// </summary>
    public EnvViewGeometryEntity SelectedPlantingGeometry3dCoarse
    {
        get => _selectedPlantingGeometry3dCoarse;
        set
        {
            _selectedPlantingGeometry3dCoarse = value;
            NotifyPropertyChanged(nameof(SelectedPlantingGeometry3dCoarse));

        }
    }

    public EnvViewGeometryEntity SelectedPlantingGeometry2dCoarse
    {
        get => _selectedPlantingGeometry2dCoarse;
        set
        {
            _selectedPlantingGeometry2dCoarse = value;
            NotifyPropertyChanged(nameof(SelectedPlantingGeometry2dCoarse));

        }
    }
    public EnvViewGeometryEntity SelectedPlantingGeometry3dMedium
    {
        get => _selectedPlantingGeometry3dMedium;
        set
        {
            _selectedPlantingGeometry3dMedium = value;
            NotifyPropertyChanged(nameof(SelectedPlantingGeometry3dMedium));

        }
    }

    public EnvViewGeometryEntity SelectedPlantingGeometry2dMedium
    {
        get => _selectedPlantingGeometry2dMedium;
        set
        {
            _selectedPlantingGeometry2dMedium = value;
            NotifyPropertyChanged(nameof(SelectedPlantingGeometry2dMedium));

        }
    }
    public EnvViewGeometryEntity SelectedPlantingGeometry3dFine
    {
        get => _selectedPlantingGeometry3dFine;
        set
        {
            _selectedPlantingGeometry3dFine = value;
            NotifyPropertyChanged(nameof(SelectedPlantingGeometry3dFine));

        }
    }

    public EnvViewGeometryEntity SelectedPlantingGeometry2dFine
    {
        get => _selectedPlantingGeometry2dFine;
        set
        {
            _selectedPlantingGeometry2dFine = value;
            NotifyPropertyChanged(nameof(SelectedPlantingGeometry2dFine));

        }
    }


    /// <summary>
    /// _isPugin is off while the list is notified, so a selection change made by the bound list
    /// during the swap does not overwrite the library and detail slots. The setter always leaves
    /// _isPugin true, even when it was false before, as inside RestoreGraphicState.
    /// </summary>
    public ListCollectionView Planting3dGeometries
    {
        get => _planting3dGeometries;
        set
        {
            _isPugin = false;
            _planting3dGeometries = value;
            NotifyPropertyChanged(nameof(Planting3dGeometries));
            _isPugin = true;
        }
    }

    public ListCollectionView Planting2dGeometries
    {
        get => _planting2dGeometries;
        set
        {
            _isPugin = false;
            _planting2dGeometries = value;
            NotifyPropertyChanged(nameof(Planting2dGeometries));
            _isPugin = true;
        }
    }

    /// <summary>
    /// Library collections filled once by Select3dLibrary or Select2dLibrary, which then point
    /// Planting3dGeometries or Planting2dGeometries at them.
    /// </summary>
    public ListCollectionView Planting3dSolidShapeGeometries
    {
        get => _planting3dSolidShapeGeometries;
        set
        {
            _planting3dSolidShapeGeometries = value;
            NotifyPropertyChanged(nameof(Planting3dSolidShapeGeometries));
        }
    }
    public ListCollectionView Planting3dLineShapeGeometries
    {
        get => _planting3dLineShapeGeometries;
        set
        {
            _planting3dLineShapeGeometries = value;
            NotifyPropertyChanged(nameof(Planting3dLineShapeGeometries));
        }
    }
    public ListCollectionView Planting3dCustomGeometries
    {
        get => _planting3dCustomGeometries;
        set
        {
            _planting3dCustomGeometries = value;
            NotifyPropertyChanged(nameof(Planting3dCustomGeometries));
        }
    }
    public ListCollectionView Planting3dRpcGeometries
    {
        get => _planting3dRpcGeometries;
        set
        {
            _planting3dRpcGeometries = value;
            NotifyPropertyChanged(nameof(Planting3dRpcGeometries));
        }
    }
    public ListCollectionView Planting2dDefaultGeometries
    {
        get => _planting2dDefaultGeometries;
        set
        {
            _planting2dDefaultGeometries = value;
            NotifyPropertyChanged(nameof(Planting2dDefaultGeometries));
        }
    }
    public ListCollectionView Planting2dCustomGeometries
    {
        get => _planting2dCustomGeometries;
        set
        {
            _planting2dCustomGeometries = value;
            NotifyPropertyChanged(nameof(Planting2dCustomGeometries));
        }
    }
    public ListCollectionView Planting2dFilledRegionGeometries
    {
        get => _planting2dFilledRegionGeometries;
        set
        {
            _planting2dFilledRegionGeometries = value;
            NotifyPropertyChanged(nameof(Planting2dFilledRegionGeometries));
        }
    }

    /// <summary>
    ///     3d library selection properties
    /// </summary>
    public LibraryOption3D Selected3dLibrary
    {
        get => _selectedLibrary3D;
        // Only a real change reloads. Select3dLibrary runs before the notification, so
        // Planting3dGeometries has already switched when listeners hear of the new library. This
        // setter does not update the IsSelected3d flags; Select3dLibrary(LibraryOption3D) does.
        set
        {
            if (_selectedLibrary3D != value)
            {
                _selectedLibrary3D = value;
                Select3dLibrary();
                NotifyPropertyChanged(nameof(Selected3dLibrary));
            }
        }
    }
    /// <summary>
    /// Radio-style setter: false is ignored, and true clears the other three flags and switches
    /// Selected3dLibrary to SolidShape if it is not already, which loads and shows that collection.
    /// The other three 3D setters follow the same pattern.
    /// </summary>
    public bool IsSelected3dSolidShapeLibrary
    {
        get => _isSelected3dSolidShapeLibrary;
        set
        {
            if (value)
            {
                _isSelected3dSolidShapeLibrary = value;
                _isSelected3dLineShapeLibrary = false;
                _isSelected3dCustomLibrary = false;
                _isSelected3dRPCLibrary = false;
                NotifyPropertyChanged(nameof(IsSelected3dLineShapeLibrary));
                NotifyPropertyChanged(nameof(IsSelected3dCustomLibrary));
                NotifyPropertyChanged(nameof(IsSelected3dRPCLibrary));
                if (Selected3dLibrary != LibraryOption3D.SolidShape) Selected3dLibrary = LibraryOption3D.SolidShape;
                NotifyPropertyChanged(nameof(IsSelected3dSolidShapeLibrary));
            }
        }
    }
    public bool IsSelected3dLineShapeLibrary
    {
        get => _isSelected3dLineShapeLibrary;
        set
        {
            if (value)
            {
                _isSelected3dLineShapeLibrary = value;
                _isSelected3dSolidShapeLibrary = false;
                _isSelected3dCustomLibrary = false;
                _isSelected3dRPCLibrary = false;
                NotifyPropertyChanged(nameof(IsSelected3dSolidShapeLibrary));
                NotifyPropertyChanged(nameof(IsSelected3dCustomLibrary));
                NotifyPropertyChanged(nameof(IsSelected3dRPCLibrary));
                if (Selected3dLibrary != LibraryOption3D.LineShape) Selected3dLibrary = LibraryOption3D.LineShape;
                NotifyPropertyChanged(nameof(IsSelected3dLineShapeLibrary));
            }
        }
    }
    public bool IsSelected3dCustomLibrary
    {
        get => _isSelected3dCustomLibrary;
        set
        {
            if (value)
            {
                _isSelected3dCustomLibrary = value;
                _isSelected3dSolidShapeLibrary = false;
                _isSelected3dLineShapeLibrary = false;
                _isSelected3dRPCLibrary = false;
                NotifyPropertyChanged(nameof(IsSelected3dSolidShapeLibrary));
                NotifyPropertyChanged(nameof(IsSelected3dLineShapeLibrary));
                NotifyPropertyChanged(nameof(IsSelected3dRPCLibrary));
                if (Selected3dLibrary != LibraryOption3D.Custom) Selected3dLibrary = LibraryOption3D.Custom;
                NotifyPropertyChanged(nameof(IsSelected3dCustomLibrary));
            }
        }
    }
    /// <summary>
    /// Selecting RPC for the first time raises RunRPCLoaderView through Select3dLibrary.
    /// </summary>
    public bool IsSelected3dRPCLibrary
    {
        get => _isSelected3dRPCLibrary;
        set
        {
            if (value)
            {
                _isSelected3dRPCLibrary = value;
                _isSelected3dSolidShapeLibrary = false;
                _isSelected3dLineShapeLibrary = false;
                _isSelected3dCustomLibrary = false;
                NotifyPropertyChanged(nameof(IsSelected3dSolidShapeLibrary));
                NotifyPropertyChanged(nameof(IsSelected3dLineShapeLibrary));
                NotifyPropertyChanged(nameof(IsSelected3dCustomLibrary));
                if (Selected3dLibrary != LibraryOption3D.RPC) Selected3dLibrary = LibraryOption3D.RPC;
                NotifyPropertyChanged(nameof(IsSelected3dRPCLibrary));
            }
        }
    }

    /// <summary>
    ///     2d library selection properties
    /// </summary>
    public LibraryOption2D Selected2dLibrary
    {
        get => _selectedLibrary2D;
        // Same pattern as Selected3dLibrary; choosing FilledRegion changes the value but keeps the
        // previous 2D list.
        set
        {
            if (_selectedLibrary2D != value)
            {
                _selectedLibrary2D = value;
                Select2dLibrary();
                NotifyPropertyChanged(nameof(Selected2dLibrary));
            }
        }
    }
    /// <summary>
    /// 2D radio setter: false is ignored, and true clears Custom and FilledRegion and selects the
    /// Default library; the other two 2D setters follow the same pattern.
    /// </summary>
    public bool IsSelected2dDefaultLibrary
    {
        get => _isSelected2dDefaultLibrary;
        set
        {
            if (value)
            {
                _isSelected2dDefaultLibrary = value;
                _isSelected2dCustomLibrary = false;
                _isSelected2dFilledRegionLibrary = false;
                NotifyPropertyChanged(nameof(IsSelected2dCustomLibrary));
                NotifyPropertyChanged(nameof(IsSelected2dFilledRegionLibrary));
                if (Selected2dLibrary != LibraryOption2D.Default) Selected2dLibrary = LibraryOption2D.Default;
                NotifyPropertyChanged(nameof(IsSelected2dDefaultLibrary));
            }
        }
    }
    public bool IsSelected2dCustomLibrary
    {
        get => _isSelected2dCustomLibrary;
        set
        {
            if (value)
            {
                _isSelected2dCustomLibrary = value;
                _isSelected2dDefaultLibrary = false;
                _isSelected2dFilledRegionLibrary = false;
                NotifyPropertyChanged(nameof(IsSelected2dDefaultLibrary));
                NotifyPropertyChanged(nameof(IsSelected2dFilledRegionLibrary));
                if (Selected2dLibrary != LibraryOption2D.Custom) Selected2dLibrary = LibraryOption2D.Custom;
                NotifyPropertyChanged(nameof(IsSelected2dCustomLibrary));
            }
        }
    }
    public bool IsSelected2dFilledRegionLibrary
    {
        get => _isSelected2dFilledRegionLibrary;
        set
        {
            if (value)
            {
                _isSelected2dFilledRegionLibrary = value;
                _isSelected2dDefaultLibrary = false;
                _isSelected2dCustomLibrary = false;
                NotifyPropertyChanged(nameof(IsSelected2dDefaultLibrary));
                NotifyPropertyChanged(nameof(IsSelected2dCustomLibrary));
                if (Selected2dLibrary != LibraryOption2D.FilledRegion) Selected2dLibrary = LibraryOption2D.FilledRegion;
                NotifyPropertyChanged(nameof(IsSelected2dFilledRegionLibrary));
            }
        }
    }

    /// <summary>
    ///     command for adding a new 2d or 3d geometry to the custom collection
    /// </summary>
    public ICommand AddNewShapeCommand
    {
        get
        {
            return _addNewShapeCommand ??= new ModifyGraphicButtonClick(AddNewShapeAction, true);
        }
    }
    /// <summary>
    /// Adds a family file to the custom collection of the current tab. It needs a project document
    /// with a path and a chosen custom folder, asks for a .rfa file, and offers to replace an entry
    /// with the same file name. It then runs the family selector and, on success, saves the family
    /// into the folder and swaps it into the list. For example, picking Oak.rfa on the plan tab
    /// gives NewExtensionFullName Oak_top.rfa, and on the 3D tab Oak.rfa.
    /// </summary>
    public void AddNewShapeAction()
    {
        if (!string.IsNullOrEmpty(Doc.PathName))
        {
            if (!string.IsNullOrEmpty(_customCollectionFolderPath))
            {
                // Show the open file dialog to select the file
                var openFileDialog = new OpenFileDialog
                {
                    Filter = "Revit family |*.rfa",
                    Multiselect = false,
                    ReadOnlyChecked = true,
                    Title = "Select a file"
                };

                // A cancelled file dialog returns without changes.
                if (openFileDialog.ShowDialog() == true)
                {
                    var planGraphic = new EnvPlantingGeometry
                    {
                        Path = openFileDialog.FileName,
                        FullName = Path.GetFileName(openFileDialog.FileName),
                        Name = Path.GetFileNameWithoutExtension(openFileDialog.FileName)
                    };

                    // For any view type other than ThreeD and FloorPlan, such as Rendering from
                    // tab 2, extensionString stays empty, no duplicate is looked up and no list is
                    // updated later.
                    var extensionString = string.Empty;
                    bool hasToBeDeleted = false;
                    EnvPlantingGeometry removedPlantingGeometry = null;

                    switch (SelectedViewType)
                    {
                        case ViewType.ThreeD:
                            extensionString = ".rfa";

                            // Duplicates are found by FullName, the picked file name with its
                            // extension, in the custom collection of the tab's view type; the
                            // first match is kept so it can be removed after a successful save.
                            if (Planting3dCustomGeometries.SourceCollection.Cast<EnvPlantingGeometry>().Any(item => item.FullName == planGraphic.FullName))
                            {
                                hasToBeDeleted = true;
                                removedPlantingGeometry = Planting3dCustomGeometries.SourceCollection.Cast<EnvPlantingGeometry>().Where(item => item.FullName == planGraphic.FullName).First();
                            }

                            break;
                        case ViewType.FloorPlan:
                            extensionString = "_top.rfa";

                            if (Planting2dCustomGeometries.SourceCollection.Cast<EnvPlantingGeometry>().Any(item => item.FullName == planGraphic.FullName))
                            {
                                hasToBeDeleted = true;
                                removedPlantingGeometry = Planting2dCustomGeometries.SourceCollection.Cast<EnvPlantingGeometry>().Where(item => item.FullName == planGraphic.FullName).First();
                            }

                            break;

                    }

                    var allowRewriting = true;

                    if (hasToBeDeleted)
                    {
                        var dialogGeometry = new TaskDialog("Graphical representation");
                        dialogGeometry.MainInstruction = "Graphic representation with the same name exists. Rewrite it?";
                        dialogGeometry.AllowCancellation = true;
                        dialogGeometry.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No;

                        var result = dialogGeometry.Show();

                        // Any answer but Yes, including closing the dialog, cancels the whole add.
                        if (result != TaskDialogResult.Yes)
                            allowRewriting = false;

                    }

                    if (allowRewriting)
                    {
                        planGraphic.NewExtensionFullName = planGraphic.Name + extensionString;

                        // The selector view model is given the file; a null FamilyDocument on it
                        // means nothing further happens.
                        var userGraphic = new FamilyGraphicSelectorViewModel(_doc, SelectedViewType, planGraphic, _ownerPlantingFamilyViewModel);

                        if (userGraphic.FamilyDocument != null)
                        {
                            // The selector runs only when the picked geometry has no Geometries
                            // yet; otherwise nothing is saved or added.
                            if (ObjectComparissonBL.IsNullOrEmpty(planGraphic.Geometries))
                            {
                                RunFamilySelectorView?.Invoke(userGraphic);

                                // After the selector returns, the family document is closed
                                // without saving, and any exception from Close is swallowed so the
                                // add can go on.
                                if (userGraphic.FamilyDocument != null)
                                {
                                    if (userGraphic.FamilyDocument.IsValidObject)
                                    {
                                        try
                                        {
                                            userGraphic.FamilyDocument.Close(false);
                                        }
                                        catch (Exception) { }
                                    }
                                }

                                // Copied whether or not the selector succeeded.
                                IsSetted2dGraphic = userGraphic.Setting2d;

                                if (userGraphic.IsSucceed)
                                {
                                    // The file is saved first; then the old entry with the same
                                    // FullName is removed and the new one added through AddNewItem
                                    // and CommitNew, so the list keeps one entry per name.
                                    FileSystemBL.SaveNewlyCreatedFamily(_customCollectionFolderPath, planGraphic, userGraphic, extensionString);
                                    // Add to list
                                    switch (SelectedViewType)
                                    {
                                        case ViewType.ThreeD:
                                            {
                                                if (removedPlantingGeometry != null)
                                                    Planting3dCustomGeometries.Remove(removedPlantingGeometry);

                                                Planting3dCustomGeometries.AddNewItem(planGraphic);
                                                Planting3dCustomGeometries.CommitNew();
                                                break;
                                            }
                                        case ViewType.FloorPlan:
                                            {
                                                if (removedPlantingGeometry != null)
                                                    Planting2dCustomGeometries.Remove(removedPlantingGeometry);

                                                Planting2dCustomGeometries.AddNewItem(planGraphic);
                                                Planting2dCustomGeometries.CommitNew();
                                                break;
                                            }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                TaskDialog.Show("Graphic representation", "You don't have any custom folder selected. Please provide a folder for storing the existing graphical representations before adding anything.");
            }
        }
        else
        {
            TaskDialog.Show("Graphic representation", "The project family model was not saved. Please save the existing model before updating any graphical representation.");
        }
    }

    /// <summary>
    ///     command for browsing for custom collection folder
    /// </summary>
    public ICommand BrowseCustomCollectionFolderCommand
    {
        get
        {
            return _browseCustomCollectionFolderCommand ??= new ModifyGraphicButtonClick(BrowseCustomCollectionFolderAction, true);
        }
    }
    /// <summary>
    /// Only a confirmed pick changes the folder; assigning CustomCollectionFolderPath stores it in
    /// the registry and reloads the custom lists.
    /// </summary>
    public void BrowseCustomCollectionFolderAction()
    {
        var result = FolderBrowser.ShowDialog(IntPtr.Zero, false);

        if (result == true)
        {
            CustomCollectionFolderPath = FolderBrowser.ResultPath;
        }
    }

    /// <summary>
    ///     command for color selection
    /// </summary>
    public RelayCommand ShowColorPickerCommand
    {
        get => _showColorPickerCommand;
        set => _showColorPickerCommand = value;
    }

    /// <summary>
    ///     command for delete image
    /// </summary>
    public ICommand DeleteImageCommand
    {
        get
        {
            return _deleteImageCommand ??= new ModifyGraphicButtonClick(DeleteImageAction, true);
        }
    }
    /// <summary>
    /// Clears the image by giving the selected parameter an empty image value rather than null.
    /// Without a selected image parameter nothing happens.
    /// </summary>
    public void DeleteImageAction()
    {
        if (SelectedImageParameter == null)
        {
            return;
        }

        var newAssociatedImage = new EnvAssociatedImage
        {
            Name = null,
            Path = null,
            ImageSource = null,
            RelativePath = false,
            ImageTypeId = null
        };

        SelectedImageParameter.ImageValue = newAssociatedImage;
    }

    /// <summary>
    ///     command for change image
    /// </summary>
    public ICommand ChangeImageCommand
    {
        get
        {
            return _changeImageCommand ??= new ModifyGraphicButtonClick(ChangeImageAction, true);
        }
    }
    /// <summary>
    /// Replaces the value of the selected image parameter with a file picked from disk. Nothing
    /// happens without a selected parameter, on cancel, or when the file no longer exists. The
    /// stored path is absolute (RelativePath false), and the image source is read by
    /// FileSystemBL.GetImageFromFile.
    /// </summary>
    public void ChangeImageAction()
    {
        if (SelectedImageParameter == null)
        {
            return;
        }

        var openFileDialog = new OpenFileDialog();
        openFileDialog.Filter = "Image files (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png";
        openFileDialog.Multiselect = false;
        openFileDialog.ReadOnlyChecked = true;
        openFileDialog.Title = "Select an image";

        var dialogResult = openFileDialog.ShowDialog();

        if (dialogResult == true)
        {
            var exists = File.Exists(openFileDialog.FileName);

            if (exists)
            {
                var newAssociatedImage = new EnvAssociatedImage
                {
                    Name = Path.GetFileName(openFileDialog.FileName),
                    Path = openFileDialog.FileName,
                    ImageSource = FileSystemBL.GetImageFromFile(openFileDialog.FileName),
                    RelativePath = false,
                    ImageTypeId = null
                };

                SelectedImageParameter.ImageValue = newAssociatedImage;
            }
        }
    }

    /// <summary>
    ///     command for create image parameter
    /// </summary>
    public ICommand CreateImageParameterCommand
    {
        get
        {
            return _createImageParameterCommand ??= new ModifyGraphicButtonClick(CreateImageParameterAction, true);
        }
    }

    /// <summary>
    /// Delegates to CreateImageAsSharedParameter, which needs ImageParameters to be set.
    /// </summary>
    public void CreateImageParameterAction()
    {
        CreateImageAsSharedParameter();
    }

    /// <summary>
    ///     command for additional value change
    /// </summary>
    public ICommand AdditionalActionSymbolSizeCommand
    {
        get
        {
            return _additionalActionSymbolSizeCommand ??= new RelayCommandWithResult(o => AdditionalSymbolSizeAction(o));
        }
    }
    /// <summary>
    /// Returns whether a proposed plan symbol size may be accepted. With the size flag off any
    /// value passes; with it on, zero or a negative value fails. If a filled region with a shown
    /// center mark is active, the size must also exceed CenterMarkSizeInPlan and keep the preview
    /// radius 65 × center / size above 1. For example, center 2 and size 100 give 1.3 and pass,
    /// while size 200 gives 0.65 and fails.
    /// </summary>
    public bool AdditionalSymbolSizeAction(double internalSymbolSize)
    {
        if (IsPlanSymbolSizeSetted)
        {
            if (internalSymbolSize > 0)
            {
                // Double center size (has to be checked if we have filled regions)
                if (ApplyFilledRegion)
                {
                    // Here we need to check only if shows center mark is checked
                    if (ShowCenterMark)
                    {
                        // Sync center to Plan Symbol Size
                        if (internalSymbolSize > CenterMarkSizeInPlan)
                        {
                            double sizeMultiplicator = CenterMarkSizeInPlan / internalSymbolSize;
                            double diam = 65 * sizeMultiplicator;
                            return diam > 1;
                        }

                        return false;
                    }
                }
            }
            else
            {
                return false;
            }
        }

        return true;
    }
    /// <summary>
    ///     command for additional value change
    /// </summary>
    public ICommand AdditionalActionCenterSymbolSizeCommand
    {
        get
        {
            return _additionalActionCenterSymbolSizeCommand ??= new RelayCommandWithResult(o => AdditionalCenterSymbolSizeAction(o));
        }
    }
    /// <summary>
    /// Returns whether a proposed center-mark size may be accepted; it passes unless the size flag
    /// is on and the center mark is shown. In that case it must be positive, below PlanSymbolSize
    /// and give a radius 65 × size / plan above 1. For example, with plan 100 a size of 1 gives
    /// 0.65 and fails, 50 gives 32.5 and passes, and 100 fails because it is not below the plan
    /// size. ApplyFilledRegion is not consulted here.
    /// </summary>
    public bool AdditionalCenterSymbolSizeAction(double internalCenterSymbolSize)
    {
        if (IsPlanSymbolSizeSetted)
        {
            if (ShowCenterMark)
            {
                if (internalCenterSymbolSize > 0)
                {
                    if (internalCenterSymbolSize < PlanSymbolSize)
                    {
                        double sizeMultiplicator = internalCenterSymbolSize / PlanSymbolSize;
                        double diam = 65 * sizeMultiplicator;

                        return diam > 1;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        return true;
    }

    #endregion

    #region Methods
    /// <summary>
    /// Reloads only the custom collections that are already loaded, adds the sort description again
    /// to each new view, and repoints the visible list when Custom is the active library.
    /// isFromEmbedded holds the out value of the last load that ran, so with both loaded the 2D
    /// result decides whether IsSetted2dGraphic is set; it is never cleared here.
    /// </summary>
    public void UpdateCustomCollections()
    {
        var isFromEmbedded = false; 
        // -----------------------
        // 3d Custom geometries
        // -----------------------
        if (Planting3dCustomGeometries != null)
        {
            Planting3dCustomGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(_doc, CustomCollectionFolderPath, ViewType.ThreeD, OwnerPlantingFamilyViewModel, null,out isFromEmbedded, false);
            Planting3dCustomGeometries.SortDescriptions.Add(new SortDescription("CustomItemName", ListSortDirection.Ascending));

            if (Selected3dLibrary.Equals(LibraryOption3D.Custom))
                Planting3dGeometries = Planting3dCustomGeometries;
        }

        // -----------------------
        // 2d Custom geometries
        // -----------------------
        if (Planting2dCustomGeometries != null)
        {
            Planting2dCustomGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(_doc, CustomCollectionFolderPath, ViewType.FloorPlan, OwnerPlantingFamilyViewModel, null,out isFromEmbedded, false);
            Planting2dCustomGeometries.SortDescriptions.Add(new SortDescription("CustomItemName", ListSortDirection.Ascending));

            if (Selected2dLibrary.Equals(LibraryOption2D.Custom))
                Planting2dGeometries = Planting2dCustomGeometries;
        }

        if (isFromEmbedded)
            IsSetted2dGraphic = true;
    }
    /// <summary>
    /// Copies SelectedPlantingGeometry3d into the remembered selection of the active library. It
    /// then copies it into the slot of the current detail tab when NeedDetails is on, or into all
    /// three slots when it is off. For example, with NeedDetails on, the Medium tab and the
    /// LineShape library, only SelectedPlantingGeometryLineShape3d and
    /// SelectedPlantingGeometry3dMedium change.
    /// </summary>
    public void UpdateAll3DSelectedItems()
    {
        EnvViewGeometryEntity usingSelectedItem3d = null;
        switch (Selected3dLibrary)
        {
            case LibraryOption3D.SolidShape:
                SelectedPlantingGeometrySolidShape3d = SelectedPlantingGeometry3d;
                usingSelectedItem3d = SelectedPlantingGeometrySolidShape3d;
                break;

            case LibraryOption3D.LineShape:
                SelectedPlantingGeometryLineShape3d = SelectedPlantingGeometry3d;
                usingSelectedItem3d = SelectedPlantingGeometryLineShape3d;
                break;

            case LibraryOption3D.Custom:
                SelectedPlantingGeometryCustom3d = SelectedPlantingGeometry3d;
                usingSelectedItem3d = SelectedPlantingGeometryCustom3d;
                break;

            case LibraryOption3D.RPC:
                SelectedPlantingGeometryRPC3d = SelectedPlantingGeometry3d;
                usingSelectedItem3d = SelectedPlantingGeometryRPC3d;
                break;
        }

        if (NeedDetails)
        {
            switch (Selected3dDetailLevel)
            {
                case ViewDetailLevel.Coarse:
                    SelectedPlantingGeometry3dCoarse = usingSelectedItem3d;
                    break;
                case ViewDetailLevel.Medium:
                    SelectedPlantingGeometry3dMedium = usingSelectedItem3d;
                    break;
                case ViewDetailLevel.Fine:
                    SelectedPlantingGeometry3dFine = usingSelectedItem3d;
                    break;
            }
        }
        else
        {
            SelectedPlantingGeometry3dCoarse = usingSelectedItem3d;
            SelectedPlantingGeometry3dMedium = usingSelectedItem3d;
            SelectedPlantingGeometry3dFine = usingSelectedItem3d;
        }
    }
    /// <summary>
    /// The 2D counterpart; the FilledRegion library matches no case, so null is written to the
    /// target detail slot or slots.
    /// </summary>
    public void UpdateAll2DSelectedItems()
    {
        EnvViewGeometryEntity usingSelectedItem2d = null;
        switch (Selected2dLibrary)
        {
            case LibraryOption2D.Default:
                SelectedPlantingGeometryDefault2d = SelectedPlantingGeometry2d;
                usingSelectedItem2d = SelectedPlantingGeometryDefault2d;
                break;

            case LibraryOption2D.Custom:
                SelectedPlantingGeometryCustom2d = SelectedPlantingGeometry2d;
                usingSelectedItem2d = SelectedPlantingGeometryCustom2d;
                break;
        }

        if (NeedDetails)
        {
            switch (Selected2dDetailLevel)
            {
                case ViewDetailLevel.Coarse:
                    SelectedPlantingGeometry2dCoarse = usingSelectedItem2d;
                    break;
                case ViewDetailLevel.Medium:
                    SelectedPlantingGeometry2dMedium = usingSelectedItem2d;
                    break;
                case ViewDetailLevel.Fine:
                    SelectedPlantingGeometry2dFine = usingSelectedItem2d;
                    break;
            }
        }
        else
        {
            SelectedPlantingGeometry2dCoarse = usingSelectedItem2d;
            SelectedPlantingGeometry2dMedium = usingSelectedItem2d;
            SelectedPlantingGeometry2dFine = usingSelectedItem2d;
        }
    }
    /// <summary>
    /// Runs when details are switched off, so that medium and fine match coarse for both 3D and 2D.
    /// </summary>
    private void CopyCoarseToFine()
    {
        SelectedPlantingGeometry3dMedium = SelectedPlantingGeometry3dCoarse;
        SelectedPlantingGeometry3dFine = SelectedPlantingGeometry3dCoarse;

        SelectedPlantingGeometry2dMedium = SelectedPlantingGeometry2dCoarse;
        SelectedPlantingGeometry2dFine = SelectedPlantingGeometry2dCoarse;
    }
    /// <summary>
    /// Removes the item from the visible list of the current tab, whichever library that list
    /// shows; other view types do nothing.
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
    /// Matches by Path, the full file path, and removes only the first match from the visible list.
    /// </summary>
    public void RemoveGeometryIfExists(string newFilePath)
    {
        EnvPlantingGeometry geometry = null;
        switch (SelectedViewType)
        {
            case ViewType.ThreeD:
                geometry = Planting3dGeometries.SourceCollection.Cast<EnvPlantingGeometry>().Where(p => p.Path == newFilePath).FirstOrDefault();
                if (geometry != null)
                {
                    Planting3dGeometries.Remove(geometry);
                }
                break;
            case ViewType.FloorPlan:
                geometry = Planting2dGeometries.SourceCollection.Cast<EnvPlantingGeometry>().Where(p => p.Path == newFilePath).FirstOrDefault();
                if (geometry != null)
                {
                    Planting2dGeometries.Remove(geometry);
                }
                break;
        }
    }

    /// <summary>
    /// Shows the collection of _selectedLibrary3D and loads it on first use. SolidShape and
    /// LineShape read the default library folder with the "extrusions" or "trailing_edges"
    /// argument, Custom reads the custom folder, and RPC calls RunRPCLoaderView. Each loaded
    /// collection gets an ascending sort on CustomItemName. The isFromEmbedded result is not used
    /// for 3D.
    /// </summary>
    private void Select3dLibrary()
    {
        var isFromEmbedded = false;
        switch (_selectedLibrary3D)
        {
            case LibraryOption3D.SolidShape:
                if (Planting3dSolidShapeGeometries == null)
                {
                    Planting3dSolidShapeGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(_doc, ApplicationSettings.GeometryDefaultLibrary, ViewType.ThreeD, OwnerPlantingFamilyViewModel, "extrusions",out isFromEmbedded, true);
                    Planting3dSolidShapeGeometries.SortDescriptions.Add(new SortDescription("CustomItemName", ListSortDirection.Ascending));
                }

                Planting3dGeometries = Planting3dSolidShapeGeometries;

                break;

            case LibraryOption3D.LineShape:
                if (Planting3dLineShapeGeometries == null)
                {
                    Planting3dLineShapeGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(_doc, ApplicationSettings.GeometryDefaultLibrary, ViewType.ThreeD, OwnerPlantingFamilyViewModel, "trailing_edges",out isFromEmbedded, true);
                    Planting3dLineShapeGeometries.SortDescriptions.Add(new SortDescription("CustomItemName", ListSortDirection.Ascending));
                }

                Planting3dGeometries = Planting3dLineShapeGeometries;

                break;

            case LibraryOption3D.Custom:
                if (Planting3dCustomGeometries == null)
                {
                    Planting3dCustomGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(_doc, CustomCollectionFolderPath, ViewType.ThreeD, OwnerPlantingFamilyViewModel, null,out isFromEmbedded, false);
                    Planting3dCustomGeometries.SortDescriptions.Add(new SortDescription("CustomItemName", ListSortDirection.Ascending));
                }

                Planting3dGeometries = Planting3dCustomGeometries;

                break;

            case LibraryOption3D.RPC:
                if (Planting3dRpcGeometries == null)
                {
                    // A null result leaves the stored collection empty, so the next RPC selection
                    // calls the loader again; until then the visible 3D list is null.
                    Planting3dRpcGeometries = RunRPCLoaderView?.Invoke(_doc);

                    if (Planting3dRpcGeometries != null)
                        Planting3dRpcGeometries.SortDescriptions.Add(new SortDescription("CustomItemName", ListSortDirection.Ascending));
                }

                Planting3dGeometries = Planting3dRpcGeometries;

                break;
        }
    }
    /// <summary>
    /// The 2D counterpart: Default and Custom load once and are shown, and FilledRegion leaves the
    /// visible list unchanged. An embedded result from a load sets IsSetted2dGraphic to true.
    /// </summary>
    private void Select2dLibrary()
    {
        var isFromEmbedded = false;
        switch (_selectedLibrary2D)
        {
            case LibraryOption2D.Default:
                if (Planting2dDefaultGeometries == null)
                {
                    Planting2dDefaultGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(_doc, ApplicationSettings.GeometryDefaultLibrary, ViewType.FloorPlan, OwnerPlantingFamilyViewModel, null,out isFromEmbedded, true);
                    Planting2dDefaultGeometries.SortDescriptions.Add(new SortDescription("CustomItemName", ListSortDirection.Ascending));
                }

                Planting2dGeometries = Planting2dDefaultGeometries;

                break;

            case LibraryOption2D.Custom:
                if (Planting2dCustomGeometries == null)
                {
                    Planting2dCustomGeometries = ModifyGraphicBL.GetAllExistingGeometriesFromDirectory(_doc, CustomCollectionFolderPath, ViewType.FloorPlan, OwnerPlantingFamilyViewModel, null,out isFromEmbedded, false);
                    Planting2dCustomGeometries.SortDescriptions.Add(new SortDescription("CustomItemName", ListSortDirection.Ascending));
                }

                Planting2dGeometries = Planting2dCustomGeometries;

                break;
            case LibraryOption2D.FilledRegion:
                break;
        }

        if (isFromEmbedded)
            IsSetted2dGraphic = true;
    }

    /// <summary>
    /// Opens Revit's ColorSelectionDialog seeded with the button's current solid color. Cancelling
    /// leaves everything unchanged; otherwise RevitColor is set and ButtonBrush follows. The
    /// parameter must be a Button, since its Background is read directly.
    /// </summary>
    private void PickColor(object param)
    {
        using (var cpd = new ColorSelectionDialog())
        {
            var originalBrush = (param as Button).Background as SolidColorBrush;
            if (originalBrush != null)
                cpd.OriginalColor = ColorConverter.BrushToRevitColor(originalBrush);

            var result = cpd.Show();

            if (result.Equals(ItemSelectionDialogResult.Canceled))
                return;

            RevitColor = cpd.SelectedColor;
        }
    }
    /// <summary>
    /// Recomputes the center-mark preview only when a filled region is applied and the center mark
    /// is shown. With the plan size set and both sizes positive, the radius is 65 × center / plan.
    /// For example, center 20 and plan 100 give DotRadX = DotRadY = 13, BoxRect (-13, -13, 26, 26),
    /// HorizontalStartPoint (0, -13) to (0, 13) and VerticalStartPoint (-13, 0) to (13, 0). Without
    /// a set plan size a fixed radius of 9.75 is used. In every other case the previous values
    /// stay.
    /// </summary>
    internal void CenterMarkSizeChanged()
    {
        if (ApplyFilledRegion)
        {
            if (ShowCenterMark)
            {
                if (IsPlanSymbolSizeSetted)
                {
                    if (CenterMarkSizeInPlan > 0 && PlanSymbolSize > 0)
                    {
                        var diam28 = 65d;
                        var sizeMultiplicator = CenterMarkSizeInPlan / PlanSymbolSize;
                        DotRadX = diam28 * sizeMultiplicator;
                        DotRadY = diam28 * sizeMultiplicator;

                        BoxRect = new Rect(-DotRadX, -DotRadY, 2 * DotRadX, 2 * DotRadY);
                        HorizontalStartPoint = new Point(0, -DotRadY);
                        HorizontalEndPoint = new Point(0, DotRadY);
                        VerticalStartPoint = new Point(-DotRadX, 0);
                        VerticalEndPoint = new Point(DotRadX, 0);
                    }
                }
                else
                {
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
    ///     Create new image
    /// </summary>
    private void CreateImageAsSharedParameter()
    {
        // Asks for a name in a modal RenameDialog. On OK the trimmed name must pass
        // NamingUtils.IsValidName; otherwise nothing happens and no message is shown. The
        // duplicate check is given only the visible image parameters along with the document. A
        // new parameter is added to ImageParameters and selected, so ImageParameters must already
        // be set.
        var dialog = new RenameDialog("Create new image parameter", "Image name");
        dialog.ShowDialog();

        if (dialog.OkClicked)
        {
            var name = dialog.imageName.Text.Trim();
            if (NamingUtils.IsValidName(name))
            {
                var duplicateParamExist = ParametersBL.CheckIfSharedParameterWithThisNameAlreadyExists(_doc, ImageParameters.Where(p => p.Visible == true), name);
                if (duplicateParamExist)
                {
                    TaskDialog.Show("Graphic representation", "Parameter '" + name + "' already exists in this project/family. Please use a different name!");
                }
                else
                {
                    var createdParameter = ParametersBL.CreateNewImageSharedParameter(_doc, name);

                    ImageParameters.Add(createdParameter);
                    SelectedImageParameter = createdParameter;
                }
            }
        }
    }

    /// <summary>
    /// Resets the 2D flag and the tab, which sets the view type to ThreeD, and reloads the custom
    /// collections from the current folder.
    /// </summary>
    public void InitiateVariables()
    {
        IsSetted2dGraphic = false;
        SelectedTabIndex = 0;
        UpdateCustomCollections();
    }
    /// <summary>
    /// Reads the plan symbol size and the stored filled-region settings for the owner's selected
    /// symbol, so the owner must be set first. Stored values are written to the fields directly and
    /// skip the range rule in their setters; only RevitColor and SelectedCenterMark go through
    /// setters. CenterMarkSizeChanged at the end recomputes the preview from the final values.
    /// </summary>
    public void SetupViewModelData()
    {
        // Initial from symbol paramaters
        var revitBL = new clOldConnector(_doc);
        SetupInitialSymbolSize(_ownerPlantingFamilyViewModel?.SelectedFamilySymbol, revitBL);

        // get the existing saved filled region data
        var storageFilledRegion = GetFilledRegionDataFromStorage();
        if (storageFilledRegion != null)
        {
            _applyFilledRegion = true;

            // The color is stored as the ARGB integer in text, and only red, green and blue are
            // read back. For example, red 255, 0, 0 is stored as -65536 and restored as 255, 0, 0.
            var colorCodInt = System.Drawing.Color.FromArgb(Convert.ToInt32(storageFilledRegion.Color));
            RevitColor = new Color(colorCodInt.R, colorCodInt.G, colorCodInt.B);

            // set the selected center mark so it stays the same
            var existingCenterMark = CenterMarks.Where(c => c.CenterMarkName == storageFilledRegion.CenterMarkType).FirstOrDefault();
            if (existingCenterMark != null)
            {
                SelectedCenterMark = existingCenterMark;
            }
            else
            {
                SelectedCenterMark = CenterMarks.First();
            }

            _showCenterMark = storageFilledRegion.ShowCenterMark;
            _centerMarkFilled = storageFilledRegion.IsFilledCenterMark;

            // SetCenterMarkSizeInPlan
            _centerMarkSize = storageFilledRegion.CenterSizeInPlanDouble;
        }
        else
        {
            // Defaults when nothing is stored: a green button, the first mark, a center size of
            // 0.5 converted by revitBL from the cmm unit to mm, and a center mark that is hidden
            // and not filled.
            _applyFilledRegion = false;

            ButtonBrush = new SolidColorBrush(Colors.Green);
            SelectedCenterMark = CenterMarks.First();

            var storageCenterMarkSize = revitBL.Convert(0.5, new clLengthUnit(clLengthUnit.UnitsName.cmm), new clLengthUnit(clLengthUnit.UnitsName.mm));

            _centerMarkSize = storageCenterMarkSize;
            _showCenterMark = false;
            _centerMarkFilled = false;
        }

        CenterMarkSizeChanged();
    }

    /// <summary>
    /// Loads the preview entities, then the symbol's image parameters (those with IsImage),
    /// preferring the symbol's selected one, and only then stores the owner view model.
    /// selectedFamilySymbol must be non-null.
    /// </summary>
    public void SetupDataImageAndPreviews(EnvPlantingFamilySymbol selectedFamilySymbol, PlantingFamilyViewModel plantingFamilyViewModel)
    {
        SetupPreviewValues(plantingFamilyViewModel);
        var imagesFromSymbol = selectedFamilySymbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().Where(p => p.IsImage == true);

        UpdateImageParameters(imagesFromSymbol, selectedFamilySymbol.SelectedImageParameter);

        OwnerPlantingFamilyViewModel = plantingFamilyViewModel;
    }
    /// <summary>
    /// Takes the plan size from the first parameter flagged IsVisibilityPlanSymbolSizeCheck, or
    /// else 5 converted from cmm to mm; symbol must be non-null. The flag comes from storage and is
    /// written to the field, so the range rule does not run here.
    /// </summary>
    private void SetupInitialSymbolSize(EnvPlantingFamilySymbol symbol, clOldConnector revitBL)
    {
        var planSymbolSizeParam = symbol.Parameters.SourceCollection.Cast<EnvPlantingParameter>().Where(p => p.IsVisibilityPlanSymbolSizeCheck == true).FirstOrDefault();

        if (planSymbolSizeParam != null)
        {
            _planSymbolSize = (double)planSymbolSizeParam.DoubleValue;
        }
        else
        {
            var snapToName = 5d;
            var storageCenterMarkSize = revitBL.Convert(snapToName, new clLengthUnit(clLengthUnit.UnitsName.cmm), new clLengthUnit(clLengthUnit.UnitsName.mm));
            _planSymbolSize = storageCenterMarkSize;
        }

        var isSymbolTypeSet = GetSymbolSizeDataFromStorage();
        if (isSymbolTypeSet)
        {
            _isPlanSymbolSizeSetted = true;
        }
        else
        {
            _isPlanSymbolSizeSetted = false;
        }
    }
    /// <summary>
    /// One 3D preview entity, built from an image of the temporary 3D family view, fills all three
    /// 3D slots; one entity wrapping the owner's 2D preview control fills all three 2D slots.
    /// </summary>
    private void SetupPreviewValues(PlantingFamilyViewModel plantingFamilyViewModel)
    {
        var previewImage = CommonRevitBL.CreateImagePreviewForSpecificView(_doc, ApplicationSettings.TempViews.View3DFamilyId);
        var viewGeometryEntity = new EnvViewGeometryEntity(previewImage);
        SelectedPlantingGeometry3dCoarse = viewGeometryEntity;
        SelectedPlantingGeometry3dMedium = viewGeometryEntity;
        SelectedPlantingGeometry3dFine = viewGeometryEntity;

        var previewControl = plantingFamilyViewModel.PreviewControl2D;
        var viewGeometryEntity2d = new EnvViewGeometryEntity(previewControl);
        SelectedPlantingGeometry2dCoarse = viewGeometryEntity2d;
        SelectedPlantingGeometry2dMedium = viewGeometryEntity2d;
        SelectedPlantingGeometry2dFine = viewGeometryEntity2d;
    }
    /// <summary>
    /// Rebuilds ImageParameters from the given sequence, so imagesFromSymbol must be non-null. When
    /// the list is non-empty, the given parameter is selected if it is non-null, otherwise the
    /// first item; an empty list clears the selection.
    /// </summary>
    public void UpdateImageParameters(IEnumerable<EnvPlantingParameter> imagesFromSymbol, EnvPlantingParameter selectedImageParameter)
    {
        ImageParameters = new ObservableCollection<EnvPlantingParameter>(imagesFromSymbol);
        var hasSelected = false;

        if (ImageParameters != null)
        {
            if (ImageParameters.Any<EnvPlantingParameter>())
            {
                hasSelected = true;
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

        if (!hasSelected)
        {
            SelectedImageParameter = null;
        }
    }

    /// <summary>
    /// Writes filled-region, symbol-size and detail-level data to every type of the family of the
    /// selected symbol, starting from RecoveryStorage.SymbolIdForPreview when present. Each write
    /// opens and commits its own Transaction, so this must run outside any open transaction and
    /// makes three transactions per type. The element found for the id must be a FamilySymbol.
    /// </summary>
    public void StorageData()
    {
        ElementId familySymbolId = null;
        if (_ownerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage != null)
        {
            familySymbolId = _ownerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage?.SymbolIdForPreview;
        }
        else
        {
            familySymbolId = _ownerPlantingFamilyViewModel?.SelectedFamilySymbol?.Id;
        }

        var familySymbol = _doc.GetElement(familySymbolId) as FamilySymbol;
        var family = familySymbol.Family;

        if (family != null)
        {
            var existingFamilySymbolIds = family.GetFamilySymbolIds();

            foreach (var id in existingFamilySymbolIds)
            {
                StorageFilledRegionData(id);
                StorageSymbolSizeExistingData(id);
                StorageDetailLevelActiveData(id);
            }
        }
    }
    /// <summary>
    /// With a filled region, saves color, mark name, fill, visibility and size as JSON; without
    /// one, clears the symbol's stored data, so SetupViewModelData later takes its default branch.
    /// </summary>
    public void StorageFilledRegionData(ElementId symbolId)
    {
        if (ApplyFilledRegion)
        {
            var codColor = System.Drawing.Color.FromArgb(RevitColor.Red, RevitColor.Green, RevitColor.Blue).ToArgb();
            var colorString = codColor.ToString();

            var storageDataFilledRegion = new StorageDataFilledRegion
            {
                Color = colorString,
                CenterMarkType = SelectedCenterMark.CenterMarkName,
                IsFilledCenterMark = CenterMarkFilled,
                ShowCenterMark = ShowCenterMark,
                CenterSizeInPlanDouble = CenterMarkSizeInPlan
            };

            var jsonString = JsonConvert.SerializeObject(storageDataFilledRegion);

            using (var transaction = new Transaction(_doc))
            {
                transaction.Start("Storage Filled Regions Data");

                EnvPlantingManagerFilledRegionStorage.StorageJsonData(_doc, symbolId, jsonString, true);

                transaction.Commit();
            }
        }
        else
        {
            using (var transaction = new Transaction(_doc))
            {
                transaction.Start("Clean Filled Regions Data");

                EnvPlantingManagerFilledRegionStorage.CleanStorage(_doc, symbolId);

                transaction.Commit();
            }
        }
    }

    /// <summary>
    /// Only whether the size is set is stored; GetSymbolSizeDataFromStorage reads it back into
    /// IsPlanSymbolSizeSetted.
    /// </summary>
    public void StorageSymbolSizeExistingData(ElementId symbolId)
    {
        // symbol size storage
        if (IsPlanSymbolSizeSetted)
        {
            using (var transaction = new Transaction(_doc))
            {
                transaction.Start("Storage Symbol Size Data");

                EnvPlantingManagerSymbolSize.SetSymbolSizeExisting(_doc, symbolId, true);

                transaction.Commit();
            }
        }
        else
        {
            using (var transaction = new Transaction(_doc))
            {
                transaction.Start("Clean Symbol Size Data");

                EnvPlantingManagerSymbolSize.CleanStorage(_doc, symbolId);

                transaction.Commit();
            }
        }
    }

    /// <summary>
    /// For each detail level, stores the library name from ConvertGeometryTo3dString or
    /// ConvertGeometryTo2dString and the geometry name from ConvertGeometryToPathString; missing
    /// entries are stored as null. The active library is the coarse one when details are off and
    /// the fine one when they are on.
    /// </summary>
    public void StorageDetailLevelActiveData(ElementId symbolId)
    {
        var selected2dCoarse = ConvertGeometryTo2dString(SelectedPlantingGeometry2dCoarse);
        var selected2dMedium = ConvertGeometryTo2dString(SelectedPlantingGeometry2dMedium);
        var selected2dFine = ConvertGeometryTo2dString(SelectedPlantingGeometry2dFine);

        var selected3dCoarse = ConvertGeometryTo3dString(SelectedPlantingGeometry3dCoarse);
        var selected3dMedium = ConvertGeometryTo3dString(SelectedPlantingGeometry3dMedium);
        var selected3dFine = ConvertGeometryTo3dString(SelectedPlantingGeometry3dFine);

        var activeLibrary3d = !NeedDetails ? selected3dCoarse : selected3dFine;
        var activeLibrary2d = !NeedDetails ? selected2dCoarse : selected2dFine;

        var storageDataActiveDetailLevel = new StorageDataActiveDetailLevel
        {
            NeedDetails = NeedDetails,

            ActiveLibrary3D = activeLibrary3d,
            Library3DCoarse = selected3dCoarse,
            Geometry3DCoarse = ConvertGeometryToPathString(SelectedPlantingGeometry3dCoarse),
            Library3DMedium = selected3dMedium,
            Geometry3DMedium = ConvertGeometryToPathString(SelectedPlantingGeometry3dMedium),
            Library3DFine = selected3dFine,
            Geometry3DFine = ConvertGeometryToPathString(SelectedPlantingGeometry3dFine),

            ActiveLibrary2D = activeLibrary2d,
            Library2DCoarse = selected2dCoarse,
            Geometry2DCoarse = ConvertGeometryToPathString(SelectedPlantingGeometry2dCoarse),
            Library2DMedium = selected2dMedium,
            Geometry2DMedium = ConvertGeometryToPathString(SelectedPlantingGeometry2dMedium),
            Library2DFine = selected2dFine,
            Geometry2DFine = ConvertGeometryToPathString(SelectedPlantingGeometry2dFine)
        };

        var jsonString = JsonConvert.SerializeObject(storageDataActiveDetailLevel);

        using (var transaction = new Transaction(_doc))
        {
            transaction.Start("Storage Detail Level Data");

            EnvPlantingManagerDetailLevelStorage.SetDetailLevelActiveData(_doc, symbolId, jsonString);

            transaction.Commit();
        }
    }

    /// <summary>
    /// Picks the symbol id as StorageData does. Any string other than the empty one is
    /// deserialized; otherwise null is returned, meaning no filled region.
    /// </summary>
    public StorageDataFilledRegion GetFilledRegionDataFromStorage()
    {
        StorageDataFilledRegion existingInDocument = null;
        ElementId symbolId = null;
        if(_ownerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage!=null)
        {
            symbolId = _ownerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage?.SymbolIdForPreview;
        }
        else
        {
            symbolId = _ownerPlantingFamilyViewModel?.SelectedFamilySymbol?.Id;
        }

        var jsonString = EnvPlantingManagerFilledRegionStorage.GetJsonData(_doc, symbolId);

        if (jsonString != string.Empty)
        {
            existingInDocument = JsonConvert.DeserializeObject<StorageDataFilledRegion>(jsonString);
        }

        return existingInDocument;
    }

    /// <summary>
    /// Uses the same symbol-id choice as GetFilledRegionDataFromStorage and returns only whether
    /// symbol-size data is stored.
    /// </summary>
    public bool GetSymbolSizeDataFromStorage()
    {
        var existingInDocument = false;
        ElementId symbolId = null;
        if (_ownerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage != null)
        {
            symbolId = _ownerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage?.SymbolIdForPreview;
        }
        else
        {
            symbolId = _ownerPlantingFamilyViewModel?.SelectedFamilySymbol?.Id;
        }

        existingInDocument = EnvPlantingManagerSymbolSize.IsSymbolSizeExists(_doc, symbolId);

        return existingInDocument;
    }

    /// <summary>
    /// Reads the stored detail-level JSON for the selected symbol and rebuilds the selections in
    /// order: NeedDetails first, then each level's geometry looked up by name in its library, then
    /// the active library, then the visible selection for the current detail tab. _isPugin is
    /// cleared so these assignments do not pass through UpdateAll3DSelectedItems or
    /// UpdateAll2DSelectedItems, and the finally block restores it even on an exception.
    /// </summary>
    public void RestoreGraphicState()
    {
        ElementId familySymbolId = _ownerPlantingFamilyViewModel?.SelectedFamilySymbol?.RecoveryStorage != null ? _ownerPlantingFamilyViewModel.SelectedFamilySymbol.RecoveryStorage.SymbolIdForPreview : _ownerPlantingFamilyViewModel?.SelectedFamilySymbol?.Id;
        var data = EnvPlantingManagerDetailLevelStorage.GetDetailLevelActiveData(_doc, familySymbolId);

        if (!string.IsNullOrEmpty(data))
        {
            var detailLevelActiveData = JsonConvert.DeserializeObject<StorageDataActiveDetailLevel>(data);
            if (detailLevelActiveData != null)
            {
                _isPugin = false;
                try
                {
                    #region 3d

                    // Setting NeedDetails to false copies the current coarse slots into medium and
                    // fine before the stored items are applied.
                    NeedDetails = detailLevelActiveData.NeedDetails;

                    if (Enum.TryParse(detailLevelActiveData.ActiveLibrary3D, out LibraryOption3D activeLibrary3d))
                    {
                        // Each conversion sets Selected3dLibrary to that level's library, which
                        // loads the collection so the lookup has something to search; only
                        // non-null results replace a slot.
                        var coarse3dItem= ConvertToGeometryViewEntity(detailLevelActiveData.Library3DCoarse, detailLevelActiveData.Geometry3DCoarse);
                        var medium3dItem = ConvertToGeometryViewEntity(detailLevelActiveData.Library3DMedium, detailLevelActiveData.Geometry3DMedium);
                        var fine3dItem = ConvertToGeometryViewEntity(detailLevelActiveData.Library3DFine, detailLevelActiveData.Geometry3DFine);

                        if (coarse3dItem != null)
                            SelectedPlantingGeometry3dCoarse = coarse3dItem;
                        if (medium3dItem != null)
                            SelectedPlantingGeometry3dMedium = medium3dItem;
                        if (fine3dItem != null)
                            SelectedPlantingGeometry3dFine = fine3dItem;

                        if (Enum.TryParse(detailLevelActiveData.ActiveLibrary3D, out LibraryOption3D libraryOption3D))
                        {
                            // Selects the active library again after the per-level conversions
                            // have moved it, then sets the radio flags; the flag setters find the
                            // library already set and do not reload.
                            Selected3dLibrary = libraryOption3D;
                            Select3dLibrary(libraryOption3D);
                        }

                        // The visible item follows the current detail tab, and a null lookup
                        // result is assigned here as well.
                        if (NeedDetails)
                        {
                            if(Selected3dDetailLevel==ViewDetailLevel.Coarse)
                            {
                                SelectedPlantingGeometry3d= coarse3dItem;
                            }
                            else if (Selected3dDetailLevel == ViewDetailLevel.Medium)
                            {
                                SelectedPlantingGeometry3d = medium3dItem;
                            }
                            else if (Selected3dDetailLevel == ViewDetailLevel.Fine)
                            {
                                SelectedPlantingGeometry3d = fine3dItem;
                            }
                        }
                        else
                        {
                            SelectedPlantingGeometry3d = coarse3dItem;
                        }
                    }

                    #endregion 3d

                    #region 2d

                    if (Enum.TryParse(detailLevelActiveData.ActiveLibrary2D, out LibraryOption2D activeLibrary2d))
                    {
                        // Same steps for 2D; FilledRegion has no collection, so its items come
                        // back null.
                        var coarse2dItem = ConvertTo2dGeometryViewEntity(detailLevelActiveData.Library2DCoarse, detailLevelActiveData.Geometry2DCoarse);
                        var medium2dItem = ConvertTo2dGeometryViewEntity(detailLevelActiveData.Library2DMedium, detailLevelActiveData.Geometry2DMedium);
                        var fine2dItem = ConvertTo2dGeometryViewEntity(detailLevelActiveData.Library2DFine, detailLevelActiveData.Geometry2DFine);

                        if (coarse2dItem != null)
                            SelectedPlantingGeometry2dCoarse = coarse2dItem;
                        if (medium2dItem != null)
                            SelectedPlantingGeometry2dMedium = medium2dItem;
                        if (fine2dItem != null)
                            SelectedPlantingGeometry2dFine = fine2dItem;

                        if (Enum.TryParse(detailLevelActiveData.ActiveLibrary2D, out LibraryOption2D libraryOption2D))
                        {
                            Selected2dLibrary = libraryOption2D;
                            Select2dLibrary(libraryOption2D);
                        }

                        if (NeedDetails)
                        {
                            if (Selected2dDetailLevel == ViewDetailLevel.Coarse)
                            {
                                SelectedPlantingGeometry2d = coarse2dItem;
                            }
                            else if (Selected2dDetailLevel == ViewDetailLevel.Medium)
                            {
                                SelectedPlantingGeometry2d = medium2dItem;
                            }
                            else if (Selected2dDetailLevel == ViewDetailLevel.Fine)
                            {
                                SelectedPlantingGeometry2d = fine2dItem;
                            }
                        }
                        else
                        {
                            SelectedPlantingGeometry2d = coarse2dItem;
                        }
                    }

                    #endregion 2d
                }
                finally
                {
                    _isPugin = true;
                }
            }
        }
    }

    /// <summary>
    /// The name written to storage: null for no entity or the initial symbol geometry, NONE_ITEM
    /// for the None entry, Name for an EnvPlantingGeometry, NewExtensionFullName for an
    /// EnvRPCGeometry, and null otherwise.
    /// </summary>
    private string ConvertGeometryToPathString(EnvViewGeometryEntity graphicInfo)
    {
        if (graphicInfo == null || graphicInfo.InitialSymbolGeometry)
            return null;

        if (graphicInfo.NoneListItem)
        {
            return NONE_ITEM;
        }

        if (graphicInfo is EnvPlantingGeometry scannedGeometry)
        {
            return scannedGeometry.Name;
        }
        else if (graphicInfo is EnvRPCGeometry rpcGeometry)
        {
            return rpcGeometry.NewExtensionFullName;
        }

        return null;
    }

    /// <summary>
    /// Returns null for an empty library or geometry string or an unknown library name; otherwise
    /// it switches Selected3dLibrary, which loads that collection, and looks the item up there.
    /// </summary>
    private EnvViewGeometryEntity ConvertToGeometryViewEntity(string libraryString, string actualGeometry)
    {
        if (string.IsNullOrEmpty(libraryString) || string.IsNullOrEmpty(actualGeometry))
            return null;

        if (Enum.TryParse(libraryString, out LibraryOption3D libraryOption3D))
        {
            Selected3dLibrary = libraryOption3D;
            return GetItemFromLibrary(ConvertLibrary3DCollection(libraryOption3D), actualGeometry);
        }

        return null;
    }
    /// <summary>
    /// The 2D counterpart; it switches Selected2dLibrary, and FilledRegion yields null because it
    /// has no collection.
    /// </summary>
    private EnvViewGeometryEntity ConvertTo2dGeometryViewEntity(string libraryString2d, string actualGeometry)
    {
        if (string.IsNullOrEmpty(libraryString2d) || string.IsNullOrEmpty(actualGeometry))
            return null;

        if (Enum.TryParse(libraryString2d, out LibraryOption2D libraryOption2D))
        {
            Selected2dLibrary = libraryOption2D;
            return GetItemFromLibrary(ConvertLibrary2DCollection(libraryOption2D), actualGeometry);
        }

        return null;
    }

    /// <summary>
    /// NONE_ITEM selects the entry flagged NoneListItem, and any other string is matched against
    /// Name; the result is null when nothing matches or the library is null.
    /// </summary>
    private EnvViewGeometryEntity GetItemFromLibrary(ListCollectionView library, string actualGeometry)
    {
        if (library == null || string.IsNullOrEmpty(actualGeometry))
            return null;

        if (actualGeometry == NONE_ITEM)
        {
            return library.SourceCollection.Cast<EnvViewGeometryEntity>().FirstOrDefault(p => p.NoneListItem == true);
        }
        else
        {
            return library.SourceCollection.Cast<EnvViewGeometryEntity>().FirstOrDefault(p => p.Name == actualGeometry);
        }
    }
    /// <summary>
    /// Maps a library option to its collection, which is still null if it was never loaded.
    /// </summary>
    private ListCollectionView ConvertLibrary3DCollection(LibraryOption3D libraryOption3D)
    {
        switch (libraryOption3D)
        {
            case LibraryOption3D.SolidShape:
                {
                    return Planting3dSolidShapeGeometries;
                }
            case LibraryOption3D.LineShape:
                {
                    return Planting3dLineShapeGeometries;
                }
            case LibraryOption3D.Custom:
                {
                    return Planting3dCustomGeometries;
                }
            case LibraryOption3D.RPC:
                {
                    return Planting3dRpcGeometries;
                }
            default:
                {
                    return null;
                }
        }
    }
    /// <summary>
    /// FilledRegion and any other value have no collection and map to null.
    /// </summary>
    private ListCollectionView ConvertLibrary2DCollection(LibraryOption2D libraryOption2D)
    {
        switch (libraryOption2D)
        {
            case LibraryOption2D.Default:
                {
                    return Planting2dDefaultGeometries;
                }
            case LibraryOption2D.Custom:
                {
                    return Planting2dCustomGeometries;
                }
            default:
                {
                    return null;
                }
        }
    }

    /// <summary>
    /// Sets the radio flags for an option. Because the flag setters ignore false, only the one true
    /// assignment takes effect, and that setter clears the other flags itself.
    /// </summary>
    private void Select3dLibrary(LibraryOption3D libraryOption3D)
    {
        switch (libraryOption3D)
        {
            case LibraryOption3D.SolidShape:
                IsSelected3dSolidShapeLibrary = true;
                IsSelected3dLineShapeLibrary = false;
                IsSelected3dCustomLibrary = false;
                IsSelected3dRPCLibrary = false;
                break;
            case LibraryOption3D.LineShape:
                IsSelected3dSolidShapeLibrary = false;
                IsSelected3dLineShapeLibrary = true;
                IsSelected3dCustomLibrary = false;
                IsSelected3dRPCLibrary = false;
                break;
            case LibraryOption3D.Custom:
                IsSelected3dSolidShapeLibrary = false;
                IsSelected3dLineShapeLibrary = false;
                IsSelected3dCustomLibrary = true;
                IsSelected3dRPCLibrary = false;
                break;
            case LibraryOption3D.RPC:
                IsSelected3dSolidShapeLibrary = false;
                IsSelected3dLineShapeLibrary = false;
                IsSelected3dCustomLibrary = false;
                IsSelected3dRPCLibrary = true;
                break;
        }
    }
    /// <summary>
    /// The 2D counterpart; again only the true assignment has any effect.
    /// </summary>
    private void Select2dLibrary(LibraryOption2D libraryOption2D)
    {
        switch (libraryOption2D)
        {
            case LibraryOption2D.Default:
                IsSelected2dDefaultLibrary = true;
                IsSelected2dCustomLibrary = false;
                IsSelected2dFilledRegionLibrary = false;
                break;
            case LibraryOption2D.Custom:
                IsSelected2dDefaultLibrary = false;
                IsSelected2dCustomLibrary = true;
                IsSelected2dFilledRegionLibrary = false;
                break;
            case LibraryOption2D.FilledRegion:
                IsSelected2dDefaultLibrary = false;
                IsSelected2dCustomLibrary = false;
                IsSelected2dFilledRegionLibrary = true;
                break;
        }
    }
    /// <summary>
    /// Infers the library name to store. The None entry counts as SolidShape and an EnvRPCGeometry
    /// as RPC. A default geometry whose EnvironmentGeometryPath contains trailing_edges in any
    /// letter case is LineShape, and any other default geometry is SolidShape. Non-default geometry
    /// is Custom. The trailing_edges test matches the argument Select3dLibrary uses to load
    /// LineShape.
    /// </summary>
    private string ConvertGeometryTo3dString(EnvViewGeometryEntity graphicInfo)
    {
        if (graphicInfo == null || graphicInfo.InitialSymbolGeometry)
            return null;

        if (graphicInfo.NoneListItem)
        {
            return LibraryOption3D.SolidShape.ToString();
        }

        if (graphicInfo is EnvRPCGeometry rpcGeometry)
        {
            return LibraryOption3D.RPC.ToString();
        }
        else if (graphicInfo is EnvPlantingGeometry scannedGeometry)
        {
            if (scannedGeometry.IsDefaultGeometry)
            {
                var isLineShape = scannedGeometry.EnvironmentGeometryPath != null && scannedGeometry.EnvironmentGeometryPath.IndexOf("trailing_edges", StringComparison.OrdinalIgnoreCase) >= 0;
                if (isLineShape)
                {
                    return LibraryOption3D.LineShape.ToString();
                }
                else
                {
                    return LibraryOption3D.SolidShape.ToString();
                }
            }
            else
            {
                return LibraryOption3D.Custom.ToString();
            }
        }

        return null;
    }
    /// <summary>
    /// The None entry and default geometry map to Default and other planting geometry to Custom;
    /// FilledRegion is never produced, so it is never restored as a stored level's library.
    /// </summary>
    private string ConvertGeometryTo2dString(EnvViewGeometryEntity graphicInfo)
    {
        if (graphicInfo == null || graphicInfo.InitialSymbolGeometry)
            return null;

        if (graphicInfo.NoneListItem)
            return LibraryOption2D.Default.ToString();

        if (graphicInfo is EnvPlantingGeometry scannedGeometry)
        {
            if (!scannedGeometry.IsDefaultGeometry)
            {
                return LibraryOption2D.Custom.ToString();
            }
            else
            {
                return LibraryOption2D.Default.ToString();
            }
        }

        return null;
    }

    #endregion

    #region INotifyPropertyChanged

    /// <summary>
    /// PropertyChanged is raised synchronously, so handlers run inside the setter that called this,
    /// before that setter's remaining steps.
    /// </summary>
    private void NotifyPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
}
