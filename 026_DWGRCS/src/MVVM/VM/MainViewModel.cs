/*
 * Connects the main window of a Revit add-in to a CAD host element that the user selected, and
 * turns that element's blocks into a list of blocks to place as family instances. The constructor
 * stores the window, the document and a set of ExternalEvents, and SetInitial fills in levels,
 * hosts, the grouped family combo and the commands. If a host is present, the constructor then
 * loads its blocks and builds the block list box. Shared state sits in static lists (lstBlocks,
 * lstRes, FamilyIDs, BlockForSelection) and static flags such as IsWaiting. Model work is mostly
 * requested by raising ExternalEvents, often right after setting Data.EscSender and calling
 * PressKey.Esc. The list and adjust windows are built in code and later read back by child
 * position and by generated names, so the code that builds them and the code that reads them must
 * stay matched.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using DWGR;
using DWGRCS.Common;
using DWGRCS.MVVM.DataValidation;
using DWGRCS.MVVM.View;
using DWGRCS.MVVM.VM.Parmeters;
using DWGRCS.SharedParameterFileManagerNS;
using DWGRCS.Translation;
using GroupedCmbForRevitFamilies;
using Microsoft.Win32;
using Storage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ARDB = Autodesk.Revit.DB;
using Brush = System.Windows.Media.Brush;
using ComboBox = System.Windows.Controls.ComboBox;
using Grid = System.Windows.Controls.Grid;
using Image = System.Windows.Controls.Image;
using Label = System.Windows.Controls.Label;
using ListBox = System.Windows.Controls.ListBox;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using Panel = System.Windows.Controls.Panel;
using StackPanel = System.Windows.Controls.StackPanel;
using TextBlock = System.Windows.Controls.TextBlock;
using TextBox = System.Windows.Controls.TextBox;
using Window = System.Windows.Window;

namespace DWGRCS.MVVM.VM
{
    public partial class MainViewModel : INotifyPropertyChanged
    {
        private UIDocument _uidoc;
        /// <summary>
        /// Document of _uidoc, captured once in the constructor and also exposed through
        /// CurrentDocument; every element lookup in this class goes through it.
        /// </summary>
        private Document _doc;
        private Window _win;
        /// <summary>
        /// Created and initialised with the document's Application in the constructor, so
        /// CurrentSharedFileManager is never null after construction.
        /// </summary>
        private SharedParameterFileManager _sfManager;

        public const string AS_ATTRIBUTE = "As in attribute";
        public const string NONE = "None";

        private const int ADJUST_TYPE_COLUNM_WIDTH = 100;
        /// <summary>
        /// The first entry of every type combo that AddElementsToAjust creates. Adjust compares a
        /// row's combo text against it: a match on a block type that has no parameter values stops
        /// Adjust with a message.
        /// </summary>
        public static string BLOCK_TYPE_NONE = NONE;

        public WrongOriginsMessage _wrongOriginsMessage;

        private const double METERS_IN_FEET = 0.3048;

        public static string RevitVersion;

        /// <summary>
        /// Id value of the family type chosen in the main grouped combo. Two values get special
        /// handling: -1 makes SetBlockToRevit clear block family ids and keeps IsApplyActive false.
        /// -10 is the combo entry that ApplyList adds and selects when the listed blocks map to
        /// more than one family.
        /// </summary>
        public long SelectedItem = -1;


        /// <summary>
        /// Static reference to the main window, set from the constructor's window and replaced by
        /// the object passed to Apply. UpdateAttributeGrid finds the dgAcadAttributes grid through
        /// it.
        /// </summary>
        public static ICloseable MainWinow;

        /// <summary>
        /// Every block read from the first host by DwgCommand.GetBlocks. Several entries can share
        /// a Name, so the list box and adjust builders keep one row per distinct name, and lookups
        /// by name take the first match.
        /// </summary>
        public static List<clBlocks> lstBlocks;
        /// <summary>
        /// Blocks currently chosen for placement. It is static and is replaced or cleared by Clear,
        /// ApplyList, Apply (deduplication by Origin) and EraseData, so other holders of the old
        /// list reference can go stale.
        /// </summary>
        public static List<clBlocks> lstRes = new List<clBlocks>();
        public static List<clBlocks> lstWrongOrigins = new List<clBlocks>();
        /// <summary>
        /// Settings snapshot that SaveSettings fills from the view-model flags before writing them
        /// to clds.
        /// </summary>
        public static clSettings St = new clSettings();

        /// <summary>
        /// Storage used by SaveSettings and ReadDataFromStorage. Both call it without a null check,
        /// so it has to be assigned before either of them runs.
        /// </summary>
        public ClDWGDataStorage clds;

        /// <summary>
        /// Set to the current lstRes list object (not a copy) when the adjust list window is built
        /// with blocks already chosen.
        /// </summary>
        public static List<clBlocks> lstShown = new List<clBlocks>();
        /// <summary>
        /// Used as a seen-by-name set while list rows are built, so each distinct block name gets
        /// exactly one row. Each builder resets it to a new list before it starts.
        /// </summary>
        public static List<clBlocks> lstBlocksForAdjust = new List<clBlocks>();

        /// <summary>
        /// Collects every row panel that AddAdjustWinowElements creates; this class only ever adds
        /// to it.
        /// </summary>
        public static List<StackPanel> AdjustItems = new List<StackPanel>();

        /// <summary>
        /// The family combo hosted in the dpForGroupedCmb panel. Whenever FamSymbs changes, the
        /// panel's children are cleared, a new instance is created and UpdateGrid is hooked again,
        /// because the handler belongs to the old combo object.
        /// </summary>
        public GroupedRevitCmb groupedCmb;
        /// <summary>
        /// Ten fixed colours appended on every construction; the list is static, so it grows by ten
        /// entries with each new instance.
        /// </summary>
        public static List<ARDB.Color> lstColors = new List<ARDB.Color>();

        /// <summary>
        /// Block whose row was last clicked in the list box or the adjust list window. The raised
        /// show and selection events read it after the click handler returns.
        /// </summary>
        public static clBlocks BlockForSelection;

        /// <summary>
        /// Distinct family type ids gathered by UpdateAttributeGrid, compared by id Value.
        /// SetFamilyParameters places one temporary instance of each of them.
        /// </summary>
        public static List<ElementId> FamilyIDs = new List<ElementId>();

        /// <summary>
        /// Both parameter lists are reset to empty in the constructor. SetDatagridComboboxes feeds
        /// the measurable-only list to attributes that no chosen block carries.
        /// </summary>
        public static List<InstanceProperty> lstFamiliesParameters;
        public static List<InstanceProperty> lstFamiliesMeasurableOnlyParameters;

        /// <summary>
        /// Assigned from Data.HostElementFilter in SetInitial before the selection is filtered with
        /// it.
        /// </summary>
        private ElementFilter _hostFilter;

        /// <summary>
        /// When true, most commands press Esc first (after setting Data.EscSender). Several of them
        /// raise _BloksSelectionEvent only when it is false, so the selection event is not raised a
        /// second time.
        /// </summary>
        public static bool IsWaiting = false;
        /// <summary>
        /// SelectBlocksMet raises the selection event only while this is false, and it resets the
        /// flag to false when it finishes a selection.
        /// </summary>
        public static bool IsSelectBlockRunning = false;
        public static bool IsSelectFamily = false;

        private bool _openPopup;
        /// <summary>
        /// Static backing field for AreMainControlsEnabled, so its value is shared by every
        /// instance and survives reconstruction of the window.
        /// </summary>
        public static  bool _areMainControlsEnabled = false;

        public static bool _isSelectBlocksButtonEnabled = true;

        private SolidColorBrush _selectHostButtonColor;

        private Visibility _labelVisibility;

        private Visibility _MeasurableWarningVisibility;

        private Visibility _isListLabelVisible;

        private Visibility _selectBlocksVisibility;

        private string _labelFroBlockListButtom;

        private string _cntSelected;

        private string _txtAdjust;

        private string _CadName;

        private string _SelectBlocksButtonText;

        private bool _isPreSelectedBlocks;

        private List<Reference> _hostReferenceList;

        /// <summary>
        /// Family symbol ids as int, used to build the grouped combos. Besides real ids it can hold
        /// -1 (added by AddAdjustWinowElements) and -10 (added by ApplyList).
        /// </summary>
        private List<int> _famSymbs;

        private List<InstanceProperty> _instancesParametersList;

        private List<Parameter> _cmdTypesRevitParameters;

        private List<BlockRevitParameters> _blockTypesRevitParameters;

        private List<BlockToRevitType> _blockToRevitFamilyList;

        private List<LevelElement> _levelElementsList;

        private LevelElement _selectedLevel;

        private bool _isRotate;

        
        private int _selectBlockWidth;

        private bool _isDuplicate;

        private bool _isListDuplicateEnabled;

        private bool _isAttributeGridEnabled;

        private bool _isAdvancedSettingsEnabled;

        private bool _isSelectionBlocksEnabled;

        private static bool _IsRadionButtonsEnabled = false;

        private bool _isUseName = false;

        private Visibility _pickModeVisibility;

        private Visibility _showButtonVisibility;

        private Visibility _listModeVisibility;

        /// <summary>
        /// ExternalEvents passed into the constructor. Raise only queues the handler; Revit runs it
        /// later in a valid API context, so none of these handlers runs inside the method that
        /// raises it.
        /// </summary>
        public ExternalEvent _BloksSelectionEvent;

        private ExternalEvent _ApplyEvent;
        public ExternalEvent _EraseEvent;

        public ExternalEvent _DuplicateEvent;

        private ExternalEvent _ShowBlocksOnEvent;

        private ExternalEvent _ShowBlocksOffEvent;

        public ExternalEvent _ShowBlocksClearEvent;

        public ExternalEvent _ShowBlocksEvent;

        public ExternalEvent _GetFamilyParametersEvent;

        public ExternalEvent _UnitsEvent;

        public RelayCommand SelectBloks { get; set; }

        public RelayCommand SelectFamilyElems { get; set; }

        public RelayCommand ShowList { get; set; }

        public RelayCommand HideList { get; set; }

        public RelayCommand SelectBlocks { get; set; }

        public RelayCommand<string> ShowCommand { get; set; }

        public RelayCommand ClearCommand { get; set; }

        public RelayCommand<ICloseable> ApplyCommand { get; set; }

        public RelayCommand<ICloseable> ApplyListCommand { get; set; }

        public RelayCommand<ICloseable> AdjustApplyCommand { get; set; }

        public RelayCommand<ICloseable> AdjustCancelCommand { get; set; }

        public RelayCommand<ICloseable> AdjustListCancelCommand { get; set; }

        public RelayCommand<ICloseable> AdjustAddColCommand { get; set; }

        public RelayCommand<ICloseable> AdjustDelColCommand { get; set; }

        public RelayCommand<ICloseable> AdjustResetCommand { get; set; }

        public RelayCommand<ICloseable> Close { get; set; }

        public RelayCommand Erase { get; set; }

        public RelayCommand<ICloseable> OpenUnitsCommand { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Most setters pass their name explicitly; when no argument is given, CallerMemberName
        /// supplies the caller's member name.
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool isSelectBlocksButtonEnabled
        {
            get { return _isSelectBlocksButtonEnabled; }
            // IsApplyActive reads this property, so the setter recomputes IsApplyEnabled right
            // after storing the new value.
            set
            {
                _isSelectBlocksButtonEnabled = value;
                IsApplyEnabled = IsApplyActive();
                OnPropertyChanged("isDataGroupHostLabelRectangleEnable");
            }
        }

        public bool OpenPopup
        {
            get { return _openPopup; }
            set
            {
                _openPopup = value;
                OnPropertyChanged("OpenPopup");
            }
        }

        public bool AreMainControlsEnabled
        {
            get { return _areMainControlsEnabled; }
            // Switches between two UI states. True hides the label, shows txtAddBlocksText and
            // paints the host button LightGray. False shows the label, shows txtApplySelectionText
            // and uses DarkSeaGreen. IsApplyEnabled is recomputed afterwards because IsApplyActive
            // depends on this flag.
            set
            {
                _areMainControlsEnabled = value;
                LabelVisibility = _areMainControlsEnabled ? Visibility.Hidden : Visibility.Visible;
                SelectBlocksButtonText = _areMainControlsEnabled
                    ? DWGRCS.Properties.Lang.langu.txtAddBlocksText
                    : DWGRCS.Properties.Lang.langu.txtApplySelectionText;
                SelectHostButtonColor = _areMainControlsEnabled ? Brushes.LightGray : Brushes.DarkSeaGreen;
                IsApplyEnabled = IsApplyActive();
                OnPropertyChanged("AreMainControlsEnabled");
            }
        }

        public SolidColorBrush SelectHostButtonColor
        {
            get { return _selectHostButtonColor; }
            set
            {
                _selectHostButtonColor = value;
                OnPropertyChanged("SelectHostButtonColor");
            }
        }

        public Visibility LabelVisibility
        {
            get { return _labelVisibility; }
            set
            {
                _labelVisibility = value;
                OnPropertyChanged("LabelText");
            }
        }

        public Visibility MeasurableWarningVisibity
        {
            get { return _MeasurableWarningVisibility; }
            set
            {
                _MeasurableWarningVisibility = value;
                OnPropertyChanged("MeasurableWarningVisibity");
            }
        }

        public Visibility isListLabelVisible
        {
            get { return _isListLabelVisible; }
            set
            {
                _isListLabelVisible = value;
                OnPropertyChanged("isListLabelVisible");
            }
        }

        public Visibility SelectBlocksVisibility
        {
            get { return _selectBlocksVisibility; }
            set
            {
                _selectBlocksVisibility = value;
                OnPropertyChanged("SelectBlocksVisibility");
            }
        }

        public string labelFroBlockListButtom
        {
            get { return _labelFroBlockListButtom; }
            set
            {
                _labelFroBlockListButtom = value;
                OnPropertyChanged("labelFroBlockListButtom");
            }
        }

        public string cntSelected
        {
            get { return _cntSelected; }
            set
            {
                _cntSelected = value;
                OnPropertyChanged("cntSelected");
            }
        }

        public string txtAdjust
        {
            get { return _txtAdjust; }
            set
            {
                _txtAdjust = value;
                OnPropertyChanged("txtAdjust");
            }
        }

        public string CadName
        {
            get { return _CadName; }
            set
            {
                _CadName = value;
                OnPropertyChanged("CadName");
            }
        }

        public string SelectBlocksButtonText
        {
            get { return _SelectBlocksButtonText; }
            set
            {
                _SelectBlocksButtonText = value;
                OnPropertyChanged("SelectBlocksButtonText");
            }
        }

        public bool IsPreSelectedBlocks
        {
            get { return _isPreSelectedBlocks; }
            set
            {
                _isPreSelectedBlocks = value;
                OnPropertyChanged("IsPreSelectedBlocks");
            }
        }

        public List<Reference> HostReferenceList
        {
            get { return _hostReferenceList; }
            // Raises no change notification for itself. SelectedLevel must already be set
            // (SetInitial assigns LevelElementsList first); a level whose IsRowEnabled is false is
            // swapped for the first enabled one, and First throws when none is enabled. A
            // non-empty list turns the main controls on.
            set
            {
                _hostReferenceList = value;
                if (!SelectedLevel.IsRowEnabled)
                {
                    SelectedLevel = LevelElementsList.First(x => x.IsRowEnabled);
                }

                AreMainControlsEnabled = _hostReferenceList.Any();

                IsApplyEnabled = IsApplyActive();
            }
        }

        public List<int> FamSymbs
        {
            get { return _famSymbs; }
            set
            {
                _famSymbs = value;
                OnPropertyChanged("FamSymbs");
            }
        }

        public List<InstanceProperty> InstancesParametersList
        {
            get { return _instancesParametersList; }
            set
            {
                _instancesParametersList = value;
                OnPropertyChanged("InstancesParametersList");
            }
        }

        public ObservableCollection<AttributeToInstance> AttributeToInstanceList { get; set; }

        public List<Parameter> cmdTypesRevitParameters
        {
            get { return _cmdTypesRevitParameters; }
            set
            {
                _cmdTypesRevitParameters = value;
                OnPropertyChanged("cmdTypesRevitParameters");
            }
        }

        public List<BlockRevitParameters> BlockTypesRevitParameters
        {
            get { return _blockTypesRevitParameters; }
            set
            {
                _blockTypesRevitParameters = value;
                OnPropertyChanged("BlockTypesRevitParameters");
            }
        }

        public List<BlockToRevitType> BlockToRevitFamilyList
        {
            get { return _blockToRevitFamilyList; }
            set
            {
                _blockToRevitFamilyList = value;
                OnPropertyChanged("BlockToRevitFamilyList");
            }
        }

        public List<LevelElement> LevelElementsList
        {
            get { return _levelElementsList; }
            // Picks the level of the active view's GenLevel if it is in the list; otherwise it
            // picks the first enabled level. A view without a level gives a null id through ?.,
            // which matches nothing, so the fallback is used. _uidoc must be set before this
            // setter runs.
            set
            {
                _levelElementsList = value;
                var lvl = LevelElementsList.FirstOrDefault(x => x.ElementId.Equals(_uidoc.ActiveView.GenLevel?.Id))
                          ?? LevelElementsList.First(x => x.IsRowEnabled);

                SelectedLevel = lvl;
                OnPropertyChanged("LevelElementsList");
            }
        }

        public LevelElement SelectedLevel
        {
            get { return _selectedLevel; }
            set
            {
                _selectedLevel = value;
                IsApplyEnabled = IsApplyActive();
                OnPropertyChanged("SelectedLevel");
            }
        }

        public bool isRotate
        {
            get { return _isRotate; }
            set
            {
                _isRotate = value;
                OnPropertyChanged("isRotate");
            }
        }

        public int SelectBlockWidth
        {
            get { return _selectBlockWidth; }
            set
            {
                _selectBlockWidth = value;
                OnPropertyChanged("SelectBlockWidth");
            }
        }

        public bool isDuplicate
        {
            get { return _isDuplicate; }
            set
            {
                _isDuplicate = value;
                OnPropertyChanged("isDuplicate");
            }
        }

        public bool isListDuplicateEnabled
        {
            get { return _isListDuplicateEnabled; }
            set
            {
                _isListDuplicateEnabled = value;
                OnPropertyChanged("isListDuplicateEnabled");
            }
        }

        public bool IsAttributeGridEnabled
        {
            get { return _isAttributeGridEnabled; }
            set
            {
                _isAttributeGridEnabled = value;
                OnPropertyChanged("IsAttributeGridEnabled");
            }
        }

        public bool IsAdvancedSettingsEnabled
        {
            get { return _isAdvancedSettingsEnabled; }
            set
            {
                _isAdvancedSettingsEnabled = value;
                OnPropertyChanged("IsAdvancedSettingsEnabled");
            }
        }

        public bool IsSelectionBlocksEnabled
        {
            get { return _isSelectionBlocksEnabled; }
            set
            {
                _isSelectionBlocksEnabled = value;
                OnPropertyChanged("IsSelectionBlocksEnabled");
            }
        }

        public bool isUseName
        {
            get { return _isUseName; }
            // Turning this on overwrites every InstanceName with Strings.As_Name and disables the
            // attribute grid. Turning it off only re-enables the grid; the names written earlier
            // are not restored.
            set
            {
                _isUseName = value;
                if (_isUseName)
                {
                    if (AttributeToInstanceList != null)
                    {
                        foreach (var par in AttributeToInstanceList)
                        {
                            par.InstanceName = Strings.As_Name;
                        }
                    }

                    IsAttributeGridEnabled = false;
                    // The collection is set to null with a notification and then put back with a
                    // second notification, so bound controls reload the same collection object and
                    // show the renamed rows.
                    ObservableCollection<AttributeToInstance> lst = AttributeToInstanceList;
                    AttributeToInstanceList = null;
                    OnPropertyChanged("AttributeToInstanceList");
                    AttributeToInstanceList = lst;
                    OnPropertyChanged("AttributeToInstanceList");
                }
                else
                {
                    IsAttributeGridEnabled = true;
                }

                OnPropertyChanged("isUseName");
                OnPropertyChanged("IsAttributeGridEnabled");
            }
        }

        public Visibility pickModeVisibility
        {
            get
            {
                Visibility res = _pickModeVisibility;
                return res;
            }

            set
            {
                _pickModeVisibility = value;
                OnPropertyChanged("pickModeVisibility");
            }
        }

        public Visibility ShowButtonVisibility
        {
            get
            {
                Visibility res = _showButtonVisibility;
                return res;
            }

            set
            {
                _showButtonVisibility = value;
                OnPropertyChanged("ShowButtonVisibility");
            }
        }

        public Visibility listModeVisibility
        {
            get
            {
                Visibility res = _listModeVisibility;
                return res;
            }

            set
            {
                _listModeVisibility = value;
                OnPropertyChanged("listModeVisibility");
            }
        }

        private bool _isPickMode;
        private bool _isListMode;
        private bool _isUseZ;
        private bool _isLocateByBlockCener;

        public bool isPickMode
        {
            get { return _isPickMode; }
            // Switching into pick mode also enables block selection. Switching out of it leaves
            // that flag as it was.
            set
            {
                _isPickMode = value;
                if (value)
                {
                    IsSelectionBlocksEnabled = true;
                    OnPropertyChanged("IsSelectionBlocksEnabled");
                }

                OnPropertyChanged("isPickMode");
            }
        }

        public bool isListMode
        {
            get { return _isListMode; }
            set
            {
                _isListMode = value;
                OnPropertyChanged("isListMode");
            }
        }

        /// <summary>
        /// Rebuilds BlockToRevitFamilyList with one entry per distinct block name in lstRes, and
        /// does nothing while SelectedItem is -10. With a real id, each entry gets the combo's
        /// SymbName and that id. With -1, entries get an empty name and -1, and blocks get a null
        /// FamilyId. Only the first block of each name is updated: for lstRes A, A, B with id 123,
        /// A and B get 123, and the second A keeps its FamilyId.
        /// </summary>
        private void SetBlockToRevit()
        {
            if (SelectedItem != -10)
            {
                BlockToRevitFamilyList = new List<BlockToRevitType>();
                if (SelectedItem != -1)
                {
                    foreach (clBlocks block in lstRes)
                    {
                        if (BlockToRevitFamilyList.Where(x => x.BlockName == block.Name).Count() == 0)
                        {
                            // The SymbName is read from the main combo's current item for each new
                            // name, so every entry carries the same symbol name as SelectedItem.
                            string symbName = ((FamilyToPlace) groupedCmb.GetCmbFromControl().SelectedItem).SymbName;
                            BlockToRevitType btrType = new BlockToRevitType(block.Name, symbName, SelectedItem);
                            block.FamilyId = new ElementId(SelectedItem);
                            BlockToRevitFamilyList.Add(btrType);
                        }
                    }
                }
                else
                {
                    foreach (clBlocks block in lstRes)
                    {
                        if (BlockToRevitFamilyList.Where(x => x.BlockName == block.Name).Count() == 0)
                        {
                            BlockToRevitType btrType = new BlockToRevitType(block.Name, string.Empty, -1);
                            block.FamilyId = null;
                            BlockToRevitFamilyList.Add(btrType);
                        }
                    }
                }

                OnPropertyChanged("BlockToRevitFamilyList");
            }
        }

        public bool isUseZ
        {
            get { return _isUseZ; }
            set
            {
                _isUseZ = value;
                OnPropertyChanged("isUseZ");
            }
        }

        public bool isLocateByBlockCener
        {
            get { return _isLocateByBlockCener; }
            set
            {
                _isLocateByBlockCener = value;
                OnPropertyChanged("isLocateByBlockCener");
            }
        }

        /// <summary>
        /// Static, so the enabled state of Apply is shared across instances, like the other static
        /// UI flags.
        /// </summary>
        private static bool _isApplyEnabled;

        public bool IsApplyEnabled
        {
            get { return _isApplyEnabled; }
            set
            {
                _isApplyEnabled = value;
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        public bool IsRadionButtonsEnabled
        {
            get { return _IsRadionButtonsEnabled; }
            set
            {
                _IsRadionButtonsEnabled = value;
                OnPropertyChanged("IsRadionButtonsEnabled");
            }
        }

        public Document CurrentDocument
        {
            get { return _doc; }
            set { _doc = value; }
        }

        public SharedParameterFileManager CurrentSharedFileManager
        {
            get { return _sfManager; }
            set { _sfManager = value; }
        }

        /// <summary>
        /// Stores the window, the documents and the events, creates the shared-parameter manager,
        /// seeds the colours and runs SetInitial. Everything after that runs only when the
        /// selection held at least one allowed host. It loads that host's blocks, reports
        /// unsupported or unconverted files, shows the CAD type name and builds the block list box.
        /// </summary>
        public MainViewModel(
            Window win,
            UIDocument uidoc,
            ExternalEvent selectBlocksEvent,
            ExternalEvent ApplyEvent, ExternalEvent EraseEvent,
            ExternalEvent ShowBlocksOnEvent, ExternalEvent ShowBlocksOffEvent, ExternalEvent showBlocksClearEvent,
            ExternalEvent showBlocksEvent, ExternalEvent GetFamilyParametersEvent, ExternalEvent DuplicateFamilyTypeEvent, string revitVersion,
            WrongOriginsMessage wrongOriginsMessage, ExternalEvent unitsEvent)
        {
            _win = win;
            // The window must implement ICloseable, or this cast throws and construction fails.
            MainWinow = (ICloseable)win;
            _uidoc = uidoc;
            _doc = _uidoc.Document;
            _BloksSelectionEvent = selectBlocksEvent;
            _ApplyEvent = ApplyEvent;
            _EraseEvent = EraseEvent;
            _ShowBlocksOnEvent = ShowBlocksOnEvent;
            _ShowBlocksOffEvent = ShowBlocksOffEvent;
            _GetFamilyParametersEvent = GetFamilyParametersEvent;
            this._ShowBlocksClearEvent = showBlocksClearEvent;
            this._ShowBlocksEvent = showBlocksEvent;
            this._DuplicateEvent = DuplicateFamilyTypeEvent;
            this._UnitsEvent = unitsEvent;

            _sfManager = new SharedParameterFileManager();
            _sfManager.Init(_doc.Application);
            lstFamiliesMeasurableOnlyParameters = new List<InstanceProperty>();
            lstFamiliesParameters = new List<InstanceProperty>();
            lstColors.Add(new Autodesk.Revit.DB.Color(0, 0, 255));
            lstColors.Add(new Autodesk.Revit.DB.Color(0, 204, 0));
            lstColors.Add(new Autodesk.Revit.DB.Color(255, 255, 51));
            lstColors.Add(new Autodesk.Revit.DB.Color(0, 255, 255));
            lstColors.Add(new Autodesk.Revit.DB.Color(127, 0, 255));
            lstColors.Add(new Autodesk.Revit.DB.Color(102, 255, 255));
            lstColors.Add(new Autodesk.Revit.DB.Color(255, 234, 116));
            lstColors.Add(new Autodesk.Revit.DB.Color(255, 128, 0));
            lstColors.Add(new Autodesk.Revit.DB.Color(255, 102, 255));
            lstColors.Add(new Autodesk.Revit.DB.Color(76, 0, 153));

            // SetInitial creates HostReferenceList, so it must run before the Count check below.
            SetInitial();
            if (HostReferenceList.Count >= 1)
            {
                cntSelected = "0";
                OnPropertyChanged("cntSelected");
                isListLabelVisible = Visibility.Visible;
                OnPropertyChanged("isListLabelVisible");
                SelectBlocksVisibility = Visibility.Hidden;
                OnPropertyChanged("SelectBlocksVisibility");
                SelectBlocksVisibility = Visibility.Hidden;
                OnPropertyChanged("SelectBlocksVisibility");
                MeasurableWarningVisibity = Visibility.Hidden;
                OnPropertyChanged("MeasurableWarningVisibity");
                SelectBlockWidth = 0;
                OnPropertyChanged("SelectBlockWidth");
                _wrongOriginsMessage = wrongOriginsMessage;

                // Only the first host reference is read; any further selected hosts are ignored by
                // this constructor.
                lstBlocks = DwgCommand.GetBlocks(_doc, _uidoc.Application, HostReferenceList[0].ElementId);
                // A null result from a file that is not DWG gets a dialog; a null result from a
                // DWG file skips the dialog and only hits the early return below.
                if (lstBlocks == null && !DwgCommand.IsDWGFormat)
                {
                    TaskDialog taskDialog = new TaskDialog(Dictionary.msgNotSupportedCADTitle);
                    taskDialog.MainInstruction = Dictionary.msgNotSupportedCADMain;
                    taskDialog.MainContent = Dictionary.msgNotSupportedCADMain;
                    TaskDialogResult tResult = taskDialog.Show();
                    // Closing the window does not stop the constructor. It still looks up the CAD
                    // type name and then returns at the null check, so IsRadionButtonsEnabled,
                    // RevitVersion and the list box stay untouched.
                    if (tResult != TaskDialogResult.Ok)
                    {
                        _win.Close();
                    }
                }

                var elementRef = _doc.GetElement(HostReferenceList[0].ElementId);
                // The caption comes from the host element's type. It is set only when that type
                // element exists.
                ElementId typeID = elementRef.GetTypeId();
                if (_doc.GetElement(typeID) != null)
                {
                    CadName = Strings.CADName + _doc.GetElement(typeID).Name;
                    OnPropertyChanged("CadName");
                }

                if (lstBlocks == null)
                {
                    // Without blocks there is nothing to list, so the radio buttons, RevitVersion
                    // and the list box are not set up.
                    return;
                }

                // The radio buttons are enabled only when DwgCommand reports that the DWG file
                // exists.
                if (DwgCommand.IsDWGExists)
                {
                    IsRadionButtonsEnabled = true;
                    OnPropertyChanged("IsRadionButtonsEnabled");
                }
                else
                {
                    IsRadionButtonsEnabled = false;
                    OnPropertyChanged("IsRadionButtonsEnabled");
                }

                RevitVersion = revitVersion;

                AddElementsToSelectBlocks(_win);

                // This warning is shown after the list box has been filled, so the blocks already
                // read stay visible behind it.
                if (clDxfParser.NotConvertedInDXF)
                {
                    TaskDialog taskDialog = new TaskDialog(Dictionary.msgWrongDWGTitle);
                    taskDialog.MainInstruction = Dictionary.msgWrongDWGTitle;
                    taskDialog.MainContent = Dictionary.msgWrongDWGMain;
                    taskDialog.Show();
                }
            }
        }

        /// <summary>
        /// The order of steps matters. LevelElementsList must come before HostReferenceList because
        /// that setter reads SelectedLevel and the level list. _hostFilter must come before the
        /// selection query is evaluated. FamSymbs must come before the grouped combo built from it.
        /// The commands are created last.
        /// </summary>
        private void SetInitial()
        {
            isPickMode = true;
            isListMode = false;
            isListDuplicateEnabled = true;
            IsSelectionBlocksEnabled = true;
            IsAdvancedSettingsEnabled = true;
            LevelElementsList = CollectLevels(isSurfaceAreaEnabled: true);
            txtAdjust = DWGRCS.Properties.Lang.langu.txtAdjust;

            ViewModelManager.SetViewModel(this, _doc);

            _hostFilter = Data.HostElementFilter;

            // ToList evaluates the lazy query at this point, so _hostFilter has to be assigned
            // already.
            HostReferenceList = CollectSelectedAllowedElem().ToList();
            
            FamSymbs = CollectFamilyInsteadBlockElements();

            DockPanel dp = (DockPanel) _win.FindName("dpForGroupedCmb");
            
            StaticForMultilang.NoneComboItem = Dictionary.familyGroupedComboxNONEItem;
            StaticForMultilang.VariousComboItem = Dictionary.familyGroupedComboxVariousItem;
            groupedCmb = new GroupedRevitCmb(dp, _doc, FamSybsToElementsIds(FamSymbs));

            // With no family types the combo has no selection to read, so SelectedItem falls back
            // to -1.
            if (FamSymbs.Count > 0)
            {
                SelectedItem = groupedCmb.GetSelectedItemId().Value;
            }
            else
            {
                SelectedItem = -1;
            }

            // Any change to the main combo goes through UpdateGrid; every later rebuild of the
            // combo hooks this handler again on the new instance.
            groupedCmb.GetCmbFromControl().SelectionChanged += UpdateGrid;

            SelectBlocks = new RelayCommand(SelectBlocksMet);
            SelectFamilyElems = new RelayCommand(SelectFamilyElemsMet);

            ShowList = new RelayCommand(ShowListMet);
            HideList = new RelayCommand(HideListMet);

            ClearCommand = new RelayCommand(Clear);
            Close = new RelayCommand<ICloseable>(CloseMet);
            ApplyCommand = new RelayCommand<ICloseable>(Apply);
            ApplyListCommand = new RelayCommand<ICloseable>(ApplyList);
            AdjustApplyCommand = new RelayCommand<ICloseable>(Adjust);
            AdjustCancelCommand = new RelayCommand<ICloseable>(AdjustCancel);
            AdjustListCancelCommand = new RelayCommand<ICloseable>(AdjustListCancel);
            AdjustAddColCommand = new RelayCommand<ICloseable>(AdjustAddCol);
            AdjustDelColCommand = new RelayCommand<ICloseable>(AdjustDelCol);
            AdjustResetCommand = new RelayCommand<ICloseable>(AdjustReset);
            OpenUnitsCommand = new RelayCommand<ICloseable>(OpenUnitsAction);
        }


        /// <summary>
        /// Cancels a pending pick with Esc, raises the units event and closes the popup. IsWaiting
        /// is read again after the raise, so the selection event is queued only when no pick is
        /// still waiting.
        /// </summary>
        private void OpenUnitsAction(object obj)
        {
            if (IsWaiting)
            {
                Data.EscSender = EscSender.Close;
                PressKey.Esc();
            }

            _UnitsEvent.Raise();
            if (!IsWaiting)
            {
                _BloksSelectionEvent.Raise();
            }

            OpenPopup = false;
            OnPropertyChanged("OpenPopup");
        }

        /// <summary>
        /// Empties lstRes and the attribute rows, cancels a waiting pick and resets the count to 0.
        /// SetSelectedElemantsInListBox runs after the clear, so every tick is hidden. The
        /// highlight-clear and erase events are then queued, followed by the selection event when
        /// nothing is waiting.
        /// </summary>
        private void Clear(object obj)
        {
            lstRes.Clear();
            if (AttributeToInstanceList != null)
            {
                AttributeToInstanceList.Clear();
                OnPropertyChanged("AttributeToInstanceList");
            }

            if (IsWaiting)
            {
                Data.EscSender = EscSender.Close;
                PressKey.Esc();
            }

            cntSelected = "0";
            OnPropertyChanged("cntSelected");
            SetSelectedElemantsInListBox();
            _ShowBlocksClearEvent.Raise();
            _EraseEvent.Raise();
            if (!IsWaiting)
            {
                _BloksSelectionEvent.Raise();
            }
        }


        /// <summary>
        /// Collapses the block list panel to width 0 and shows the button that brings it back;
        /// ShowListMet reverses this.
        /// </summary>
        private void HideListMet(object obj)
        {
            SelectBlocksVisibility = Visibility.Hidden;
            ShowButtonVisibility = Visibility.Visible;
            SelectBlockWidth = 0;
            OnPropertyChanged("SelectBlockWidth");
        }

        /// <summary>
        /// Widens the panel to 320 and re-syncs the ticks with lstRes, because the selection may
        /// have changed while the panel was hidden.
        /// </summary>
        private void ShowListMet(object obj)
        {
            SelectBlocksVisibility = Visibility.Visible;
            ShowButtonVisibility = Visibility.Hidden;
            SelectBlockWidth = 320;
            OnPropertyChanged("SelectBlockWidth");
            SetSelectedElemantsInListBox();
        }

        /// <summary>
        /// Runs when the main combo's selection changes. It forces pick mode and, for a real
        /// selection, drops the -10 entry by rebuilding the combo around the stored SelectedItem.
        /// SelectedItem still holds the value stored before this change; UpdateAttributeGrid then
        /// rereads the combo, but only when lstRes has blocks.
        /// </summary>
        private void UpdateGrid(object sender, EventArgs e)
        {
            isPickMode = true;
            OnPropertyChanged("isPickMode");
            isListMode = false;
            OnPropertyChanged("isListMode");

            if (SelectedItem != -1L && SelectedItem != -10)
            {
                FamilyToPlace varFem = null;
                foreach (FamilyToPlace fem in groupedCmb.GetCmbFromControl().Items)
                {
                    if (fem.SymbId.Value == -10)
                    {
                        varFem = fem;
                    }
                }

                // The -10 entry exists only after ApplyList added it; rebuilding without it
                // requires a new combo, so the handler is hooked again.
                if (varFem != null)
                {
                    FamSymbs.Remove(-10);
                    DockPanel dp = (DockPanel) _win.FindName("dpForGroupedCmb");
                    dp.Children.Clear();

                    groupedCmb = new GroupedRevitCmb(dp, _doc, FamSybsToElementsIds(FamSymbs));
                    groupedCmb.GetCmbFromControl().Items.Refresh();
                    groupedCmb.SetSelectedItem(new ElementId(SelectedItem));
                    groupedCmb.GetCmbFromControl().SelectionChanged += UpdateGrid;
                }
            }

            UpdateAttributeGrid();
        }

        /// <summary>
        /// One button with two states. While the main controls are enabled, a click disables them
        /// and the radio buttons and queues the block-selection event if no selection is running or
        /// waiting. Otherwise it finishes the selection: it refreshes the attribute grid, stamps
        /// every chosen block with SelectedItem, presses Esc tagged SelectBlocksButton and clears
        /// IsSelectBlockRunning.
        /// </summary>
        private void SelectBlocksMet(object obj)
        {
            if (AreMainControlsEnabled)
            {
                AreMainControlsEnabled = false;
                IsRadionButtonsEnabled = false;
                if (!IsSelectBlockRunning)
                {
                    if (!IsWaiting)
                    {
                        _BloksSelectionEvent.Raise();
                    }
                }
            }
            else
            {
                UpdateAttributeGrid();

                foreach (clBlocks block in lstRes)
                {
                    // SelectedItem was just refreshed from the combo by UpdateAttributeGrid
                    // whenever lstRes is non-empty.
                    block.FamilyId = new ElementId(SelectedItem);
                }

                Data.EscSender = EscSender.SelectBlocksButton;
                PressKey.Esc();
                IsSelectBlockRunning = false;
            }
        }

        /// <summary>
        /// Rebuilds the attribute-to-parameter rows from the chosen blocks, refreshes SelectedItem
        /// and FamilyIDs, seeds InstancesParametersList with its two fixed entries, queues the
        /// family-parameter event and rebinds the data grid directly. It always ends by queueing
        /// the selection event unless a pick is still waiting.
        /// </summary>
        public void UpdateAttributeGrid()
        {
            List<clBlocks> lst = new List<clBlocks>();
            // lst refers to the same list object as lstRes; the new list created just above is
            // discarded.
            lst = lstRes;

            if (IsWaiting)
            {
                Data.EscSender = EscSender.Close;
                // IsWaiting is cleared before the Esc, so the check at the end of this method sees
                // false and queues the selection event again.
                IsWaiting = false;
                PressKey.Esc();
            }

            if (lst.Count > 0)
            {
                AttributeToInstanceList = new ObservableCollection<AttributeToInstance>();

                foreach (clBlocks blk in lst)
                {
                    foreach (clAcadAttribute attrib in blk.AcadAttributes)
                    {
                        // One row per distinct attribute name across all blocks. The type comes
                        // from the first block that has that name, and later duplicates are
                        // dropped.
                        AttributeToInstance par = new AttributeToInstance(attrib.Name, Strings.As_in_attribute,
                            attrib.Type);
                        if (AttributeToInstanceList.Where(x => x.AttributeName == attrib.Name).Count() == 0)
                        {
                            AttributeToInstanceList.Add(par);
                        }
                    }
                }

                SelectedItem = groupedCmb.GetSelectedItemId().Value;

                InstancesParametersList = new List<InstanceProperty>();

                // In pick mode only the combo's selection is added to FamilyIDs. In list mode each
                // mapped family id other than -1 is added if missing. This method only adds to
                // FamilyIDs, so ids from earlier calls remain.
                if (isPickMode)
                {
                    ElementId fId = new ElementId(SelectedItem);
                    if (!FamilyIDs.Select(x => x.Value).ToList().Contains(fId.Value))
                    {
                        FamilyIDs.Add(fId);
                    }
                }
                else
                {
                    if (isListMode)
                    {
                        if (BlockToRevitFamilyList != null && BlockToRevitFamilyList.Count > 0)
                        {
                            foreach (BlockToRevitType blkType in BlockToRevitFamilyList)
                            {
                                if (blkType.FamilyId != null && blkType.FamilyId != -1 &&
                                    FamilyIDs.Where(x => x.Value == (long) blkType.FamilyId).Count() == 0)
                                {
                                    ElementId fId = new ElementId((long) blkType.FamilyId);
                                    if (!FamilyIDs.Select(x => x.Value).ToList().Contains(fId.Value))
                                    {
                                        FamilyIDs.Add(fId);
                                    }
                                }
                            }
                        }
                    }
                }


                // The list starts with exactly the two fixed choices. The family-parameter event
                // queued next runs only after this method returns.
                InstancesParametersList.Clear();

                InstancesParametersList.Add(new InstanceProperty(Strings.As_in_attribute, false, false));
                InstancesParametersList.Add(new InstanceProperty(Strings.As_Name, false, false));

                _GetFamilyParametersEvent.Raise();

                OnPropertyChanged("InstancesParametersList");

                // While names are used as instance names, every row is forced to As_Name, which
                // overrides any earlier choice.
                if (_isUseName)
                {
                    foreach (AttributeToInstance par in AttributeToInstanceList)
                    {
                        par.InstanceName = Strings.As_Name;
                    }
                }

                OnPropertyChanged("AttributeToInstanceList");
            }
            else
            {
                if (AttributeToInstanceList != null)
                {
                    AttributeToInstanceList.Clear();
                    OnPropertyChanged("AttributeToInstanceList");
                }
            }

            OnPropertyChanged("AttributeToInstanceList");

            // The grid is rebound by hand because AttributeToInstanceList may be a new collection
            // object; its ItemsSource is set, then the grid is refreshed and laid out again.
            if (MainWinow != null)
            {
                Window win = MainWinow as Window;
                var dataGrid = (DataGrid) win.FindName("dgAcadAttributes");
                if (dataGrid != null)
                {
                    dataGrid.ItemsSource = AttributeToInstanceList;
                    dataGrid.Items.Refresh();
                    dataGrid.UpdateLayout();
                }
            }

            if (!IsWaiting)
            {
                _BloksSelectionEvent.Raise();
            }
        }

        /// <summary>
        /// Places a temporary instance of each type in FamilyIDs, activating inactive types first,
        /// at X = 0, 20, 40 and so on in internal units. It adds every writable string parameter
        /// whose trimmed name is not already listed (the check is case-insensitive). It changes the
        /// document, so Revit requires an open transaction around it.
        /// </summary>
        private void SetFamilyParameters()
        {
            double x = 0;
            foreach (ElementId id in FamilyIDs)
            {
                FamilySymbol fs = (FamilySymbol) _doc.GetElement(id);
                if (fs != null)
                {
                    if (!fs.IsActive)
                    {
                        fs.Activate();
                        _doc.Regenerate();
                    }

                    FamilyInstance fi = _doc.Create.NewFamilyInstance(new XYZ(x, 0, 0), fs,
                        StructuralType.UnknownFraming);
                    x = x + 20;
                    foreach (Parameter param in fi.Parameters)
                    {
                        if (param.StorageType == StorageType.String
                            && InstancesParametersList.Where(
                                    p => p.Name.ToLower() == param.Definition.Name.ToLower().Trim())
                                .Count() == 0
                            && !param.IsReadOnly)
                        {
                            // The model Mark parameter is the only one created with true as its
                            // second constructor argument; every other parameter gets false.
                            if (((InternalDefinition) param.Definition).BuiltInParameter == BuiltInParameter.ALL_MODEL_MARK)
                            {
                                InstanceProperty instProperty = new InstanceProperty(param.Definition.Name, true, false);
                                InstancesParametersList.Add(instProperty);
                            }
                            else
                            {
                                InstanceProperty instProperty = new InstanceProperty(param.Definition.Name, false, false);
                                InstancesParametersList.Add(instProperty);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does something only while a pick is waiting: it presses Esc tagged SelectFamily and
        /// otherwise leaves the state as it is.
        /// </summary>
        private void SelectFamilyElemsMet(object obj)
        {
            if (IsWaiting)
            {
                Data.EscSender = EscSender.SelectFamily;
                PressKey.Esc();
            }
        }

        /// <summary>
        /// Reads the undo list through QuickAccessToolBarService and counts the entries that
        /// contain Strings.advSet, stopping at the first entry without it. It then undoes that many
        /// operations. For entries [advSet A, advSet B, other, advSet C] the count is 2, and an
        /// empty or non-matching list undoes 0.
        /// </summary>
        public static void RollbackTransactions()
        {
            int cnt = 0;
            foreach (var trans in UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(true))
            {
                if (trans.Contains(Strings.advSet))
                {
                    cnt = cnt + 1;
                }
                else
                {
                    break;
                }
            }

            UIFrameworkServices.QuickAccessToolBarService.performMultipleUndoRedoOperations(true, cnt);
        }

        /// <summary>
        /// Tags the Esc sender as Close without pressing Esc, queues the highlight clear, closes
        /// the window if one was passed, and then undoes the leading advSet operations.
        /// </summary>
        private void CloseMet(ICloseable obj)
        {
            Data.EscSender = EscSender.Close;
            _ShowBlocksClearEvent.Raise();
            if (obj != null)
            {
                obj.Close();
            }

            RollbackTransactions();
        }

        /// <summary>
        /// Validates the attribute mappings, resolves family ids and RevitName for each chosen
        /// block, then queues the apply event, disables Apply and stores obj as MainWinow. Each
        /// early return leaves Apply enabled. Any exception is swallowed, so a failure leaves no
        /// message.
        /// </summary>
        private void Apply(ICloseable obj)
        {
            // Copies each row's chosen parameter name into InstanceName; the duplicate and mapping
            // checks below work only on InstanceName.
            foreach (var par in AttributeToInstanceList)
            {
                par.InstanceName = par.SelectedParameter.Name;
            }

            if (IsWaiting)
            {
                Data.EscSender = EscSender.SelectBlocksButton;
                PressKey.Esc();
            }

            try
            {
                lstWrongOrigins = new List<clBlocks>();
                SelectedItem = groupedCmb.GetSelectedItemId().Value;

                if (AttributeToInstanceList != null)
                {
                    // Lazily groups rows by InstanceName. Two attributes both mapped to the same
                    // parameter produce one key, which triggers the message and the return.
                    IEnumerable<string> duplicates =
                        AttributeToInstanceList.GroupBy(i => i.InstanceName).Where(j => j.Count() > 1)
                            .Select(i => i.Key);
                    // Keeps only the first block for each Origin value. This runs before the
                    // duplicate check, so lstRes stays deduplicated even when Apply returns early.
                    lstRes = lstRes.GroupBy(z => z.Origin).Select(e => e.First()).ToList();
                    if (duplicates.Count() > 0)
                    {
                        MessageBox.Show(DWGRCS.Properties.Lang.langu.txtDuplicateMessage, Strings.GenericMessage);
                        return;
                    }

                    foreach (AttributeToInstance atrInst in AttributeToInstanceList)
                    {
                        // InstancesParametersList always holds the As_in_attribute and As_Name
                        // entries, so choosing either of them also sets IsMarkSelected.
                        if (InstancesParametersList.Where(a => a.Name == atrInst.SelectedParameter.Name)
                                .Count() > 0)
                        {
                            atrInst.IsMarkSelected = true;
                        }
                        else
                        {
                            atrInst.IsMarkSelected = false;
                        }
                    }
                }

                SetFamilyIds();

                // With names as instance names, every attribute on every chosen block maps to a
                // Revit name equal to its own name.
                if (_isUseName)
                {
                    foreach (clBlocks block in lstRes)
                    {
                        foreach (clAcadAttribute attrib in block.AcadAttributes)
                        {
                            attrib.RevitName = attrib.Name;
                        }
                    }
                }
                else
                {
                    List<string> lst = new List<string>();
                    string atrName = string.Empty;
                    foreach (AttributeToInstance par in AttributeToInstanceList)
                    {
                        foreach (clBlocks block in lstRes)
                        {
                            if (block.AcadAttributes.Where(x => x.Name == par.AttributeName).Count() > 0)
                            {
                                // Attributes left as As_in_attribute are removed from the block
                                // objects themselves. That change stays even if the uniqueness
                                // check below returns.
                                if (par.InstanceName == Strings.As_in_attribute)
                                {
                                    clAcadAttribute deletedAtr = block.AcadAttributes
                                        .Where(x => x.Name == par.AttributeName).FirstOrDefault();
                                    block.AcadAttributes.Remove(deletedAtr);
                                }
                                else
                                {
                                    // Collects the value of every marked attribute across all
                                    // blocks; atrName keeps the last marked attribute name for the
                                    // message.
                                    if (par.IsMarkSelected)
                                    {
                                        atrName = par.AttributeName;
                                        lst.Add(block.AcadAttributes.Where(x => x.Name == par.AttributeName)
                                            .FirstOrDefault().Value);
                                    }

                                    if (par.InstanceName == Strings.As_Name)
                                    {
                                        block.AcadAttributes.Where(x => x.Name == par.AttributeName).FirstOrDefault()
                                            .RevitName = par.AttributeName;
                                    }
                                    else
                                    {
                                        block.AcadAttributes.Where(x => x.Name == par.AttributeName).FirstOrDefault()
                                            .RevitName = par.InstanceName;
                                    }
                                }
                            }
                        }
                    }

                    // Marked values must be unique: values "A1", "A2", "A1" give 3 against 2
                    // distinct, so Apply stops with a message that names atrName.
                    if (lst.Count() > lst.Distinct().Count())
                    {
                        MessageBox.Show(Strings.TheSameParrameterMessage + atrName, Strings.GenericMessage);
                        return;
                    }
                }

                _ApplyEvent.Raise();
                // Apply is disabled right after queueing, so a second click cannot queue the event
                // again until something re-enables it.
                this.IsApplyEnabled = false;
                MainWinow = obj;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// In pick mode with a real selection, every chosen block gets SelectedItem. With -10, and
        /// in list mode, each block takes the family of its name's entry in BlockToRevitFamilyList,
        /// and a null FamilyId becomes -1. Blocks with no matching entry keep their FamilyId; when
        /// neither mode is on, nothing changes.
        /// </summary>
        private void SetFamilyIds()
        {
            if (this.isPickMode)
            {
                if (SelectedItem != -10)
                {
                    foreach (clBlocks block in lstRes)
                    {
                        block.FamilyId = new ElementId(SelectedItem);
                    }
                }
                else
                {
                    if (BlockToRevitFamilyList != null)
                    {
                        foreach (clBlocks block in lstRes)
                        {
                            BlockToRevitType btrType = BlockToRevitFamilyList.Where(x => x.BlockName == block.Name)
                                .FirstOrDefault();
                            if (btrType != null)
                            {
                                block.FamilyId = new ElementId(btrType.FamilyId ?? -1);
                            }
                        }
                    }
                }
            }
            else
            {
                if (isListMode)
                {
                    foreach (clBlocks block in lstRes)
                    {
                        BlockToRevitType btrType = BlockToRevitFamilyList.Where(x => x.BlockName == block.Name)
                            .FirstOrDefault();
                        if (btrType != null)
                        {
                            block.FamilyId = new ElementId(btrType.FamilyId ?? -1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks only at the direct children of the window's dpBlockFamilies grid, which is where
        /// AddAdjustWinowElements adds each spBlockFamilyN row. It returns null when no child has
        /// that name.
        /// </summary>
        private StackPanel FindStackPanel(Window win, string name)
        {
            Grid grd = (Grid) win.FindName("dpBlockFamilies");
            foreach (Object obj in grd.Children)
            {
                StackPanel sp = obj as StackPanel;
                if (sp != null)
                {
                    if (sp.Name == name)
                    {
                        return sp;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the adjust list window back into the model. It switches to list mode and, for each
        /// row whose family is not -1, maps the block name to that family and adds every block of
        /// that name to lstRes. It then updates the count, queues the show events and rebuilds the
        /// main combo to match. Finally it re-syncs the ticks, refreshes the attribute grid and
        /// closes the window.
        /// </summary>
        private void ApplyList(ICloseable obj)
        {
            isListMode = true;
            OnPropertyChanged("isListMode");
            isPickMode = false;
            OnPropertyChanged("isPickMode");
            IsAdjustCommandExecuted = true;
            if (IsWaiting)
            {
                Data.EscSender = EscSender.Close;
                PressKey.Esc();
            }

            try
            {
                BlockToRevitFamilyList = new List<BlockToRevitType>();
                Window win = obj as Window;
                lstRes = new List<clBlocks>();
                int blocksCnt = 0;
                // Rows are probed by name from 1 upward. A missing name ends the loop only once
                // the index is past 110, so gaps in numbering below that are skipped rather than
                // ending the scan.
                for (int i = 1;; i++)
                {
                    StackPanel sp = FindStackPanel(win, "spBlockFamily" + i.ToString());
                    if (sp != null)
                    {
                        // Mirrors the layout built by AddAdjustWinowElements: the row's grid, then
                        // its Border, then that Border's inner Grid, whose first child is the
                        // Image whose Tag holds the block name. The second child of the row's grid
                        // is the panel whose first child must be the GroupedRevitCmb.
                        Grid grd = (Grid) sp.Children[0];
                        string blkName = ((Image) ((Grid) ((Border) grd.Children[0]).Child).Children[0])
                            .Tag.ToString();
                        GroupedRevitCmb cmb = (GroupedRevitCmb) ((StackPanel) grd.Children[1]).Children[0];
                        long famId = cmb.GetSelectedItemId().Value;
                        string famSymb = ((FamilyToPlace) cmb.GetCmbFromControl().SelectedItem).SymbName;
                        BlockToRevitType blkNameToRevitType = new BlockToRevitType(blkName, famSymb, famId);

                        clBlocks block = lstBlocks.Where(x => x.Name == blkName).FirstOrDefault();
                        if (block != null)
                        {
                            // Rows left at -1 are skipped, so their blocks are neither mapped nor
                            // added to lstRes.
                            if (famId != -1)
                            {
                                BlockToRevitFamilyList.Add(blkNameToRevitType);
                                List<clBlocks> lstBlcks = lstBlocks.Where(x => x.Name == blkName).ToList();
                                foreach (clBlocks blk in lstBlcks)
                                {
                                    blk.FamilyId = new ElementId(famId);
                                    lstRes.Add(blk);
                                    blocksCnt = blocksCnt + 1;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (sp == null && i > 110)
                        {
                            break;
                        }
                    }
                }

                OnPropertyChanged("BlockToRevitFamilyList");


                if (lstRes.Count > 0)
                {
                    IsApplyEnabled = true;
                    OnPropertyChanged("IsApplyEnabled");
                }

                // Counts distinct names, not blocks: three blocks named Door and one named Window
                // give "2".
                cntSelected = lstRes.Select(x => x.Name).Distinct().Count().ToString();
                OnPropertyChanged("cntSelected");

                _ShowBlocksClearEvent.Raise();
                _ShowBlocksEvent.Raise();
                if (IsWaiting)
                {
                    Data.EscSender = EscSender.Close;
                    PressKey.Esc();
                }
            }
            catch (Exception ex)
            {
                string s = ex.Message;
            }

            // Removes the -1 that AddAdjustWinowElements added; its famSymbsCur refers to the same
            // FamSymbs list.
            if (FamSymbs != null)
            {
                FamSymbs.Remove(-1);
            }

            // More than one distinct family among the rows, for example Door to 12 and Window to
            // 34, adds the -10 entry, rebuilds the main combo and selects -10.
            if (BlockToRevitFamilyList != null && BlockToRevitFamilyList.Count > 0 &&
                BlockToRevitFamilyList.Select(x => x.FamilyId).Distinct().Count() > 1)
            {
                if (!FamSymbs.Contains(-10))
                {
                    FamSymbs.Add(-10);
                }

                DockPanel dp = (DockPanel) _win.FindName("dpForGroupedCmb");
                dp.Children.Clear();

                groupedCmb = new GroupedRevitCmb(dp, _doc, FamSybsToElementsIds(FamSymbs));

                if (FamSymbs.Count > 0)
                {
                    groupedCmb.SetSelectedItem(new ElementId(-10));
                    SelectedItem = -10;
                }
                else
                {
                    SelectedItem = -1;
                }

                groupedCmb.GetCmbFromControl().SelectionChanged += UpdateGrid;
            }
            else
            {
                // Exactly one distinct family rebuilds the combo and selects that family; a null
                // id becomes -1.
                if (BlockToRevitFamilyList != null && BlockToRevitFamilyList.Count > 0 &&
                    BlockToRevitFamilyList.Select(x => x.FamilyId).Distinct().Count() == 1)
                {
                    SelectedItem = BlockToRevitFamilyList.Select(x => x.FamilyId).FirstOrDefault() ?? -1;
                    DockPanel dp = (DockPanel) this._win.FindName("dpForGroupedCmb");
                    dp.Children.Clear();

                    groupedCmb = new GroupedRevitCmb(dp, this._doc, FamSybsToElementsIds(FamSymbs));

                    if (FamSymbs.Count > 0)
                    {
                        groupedCmb.SetSelectedItem(new ElementId(SelectedItem));
                    }
                    else
                    {
                        SelectedItem = -1;
                    }

                    groupedCmb.GetCmbFromControl().SelectionChanged += UpdateGrid;
                }
            }

            // Block picking is disabled while -10 is selected; UpdateGrid enables it again once a
            // single family is chosen.
            if (SelectedItem == -10)
            {
                IsSelectionBlocksEnabled = false;
                OnPropertyChanged("IsSelectionBlocksEnabled");
            }
            else
            {
                IsSelectionBlocksEnabled = true;
                OnPropertyChanged("IsSelectionBlocksEnabled");
            }

            SetSelectedElemantsInListBox();
            UpdateAttributeGrid();
            if (obj == null)
                return;
            obj.Close();
        }

        /// <summary>
        /// Discards the header parameter list and the per-block rows built by AddElementsToAjust,
        /// then closes the window.
        /// </summary>
        private void AdjustCancel(ICloseable obj)
        {
            cmdTypesRevitParameters = new List<Parameter>();
            BlockTypesRevitParameters = new List<BlockRevitParameters>();
            if (obj == null)
                return;
            obj.Close();
        }

        /// <summary>
        /// Closes the adjust list window without applying it. It marks the command as executed,
        /// cancels a waiting pick, clears and re-queues the block highlights, and queues the
        /// selection event again when nothing is waiting. Block selection is enabled again before
        /// the window closes.
        /// </summary>
        private void AdjustListCancel(ICloseable obj)
        {
            IsAdjustCommandExecuted = true;
            if (IsWaiting)
            {
                Data.EscSender = EscSender.Close;
                PressKey.Esc();
            }

            IsAdjustWindowRun = false;
            _ShowBlocksClearEvent.Raise();
            _ShowBlocksEvent.Raise();
            if (!IsWaiting)
            {
                _BloksSelectionEvent.Raise();
            }

            SetIsSelectionBlocksEnabled(true);

            if (obj == null)
                return;
            obj.Close();
        }

        /// <summary>
        /// Reads the adjust type grid. For each block row it groups that name's blocks in lstRes by
        /// the values of the chosen attribute columns. It turns each group into a
        /// BlockRevitParameters copied from the block's base entry, with values overridden per
        /// column. The base entry is then taken out. Exceptions are swallowed, and the window
        /// closes either way, except on the two early returns.
        /// </summary>
        public void Adjust(ICloseable obj)
        {
            try
            {
                BlockRevitParameters blkParams = null;
                AdjustTypeWindow atw = (AdjustTypeWindow) obj;
                Grid grd = (Grid) atw.FindName("gridForAdjust");
                List<BlockRevitParameters> blkParamsTempLst = new List<BlockRevitParameters>();
                bool isDerivedFromUnitBase = false;

                // Row 0 holds the header parameter combos and the last row is the spacer that
                // AddElementsToAjust appends, so only the rows in between are block rows.
                for (int i = 1; i < grd.RowDefinitions.Count - 1; i++)
                {
                    List<UIElement> rows = grd.GetAllInRow(i);

                    string block = ((TextBlock) ((Border) grd.GetElementInPosition(i, 0)).Child)
                        .Text;
                    string typeName = string.Empty;
                    List<BlockType> typesInBlock = new List<BlockType>();
                    // The second element of the row is expected to be the editable type combo.
                    // When nothing is selected, the typed text is used as the type name.
                    ComboBox combo = (ComboBox) rows[1];
                    if (combo.SelectedItem != null)
                    {
                        typeName = combo.SelectedItem.ToString();
                    }
                    else
                    {
                        typeName = combo.Text;
                    }

                    // Columns from 2 onward are attribute combos; empty ones are skipped. If two
                    // columns pick the same attribute, the Dictionary.Add below throws and the
                    // outer catch ends Adjust.
                    List<UIElement> columns = grd.GetFromInRow(i, 2);
                    List<string> usedParameters = new List<string>();
                    foreach (var col in columns)
                    {
                        ComboBox cmb = (ComboBox) col;
                        if (cmb.SelectedItem == null)
                        {
                            continue;
                        }

                        string parameter = ((clAcadAttribute) cmb.SelectedItem).Name;
                        usedParameters.Add(parameter);
                    }

                    List<clBlocks> block2Lst = lstRes
                        .Where(x => x.Name == block).ToList();


                    // Blocks whose chosen attributes have identical key/value sets share one
                    // BlockType, compared in key order. Widths 900, 900 and 1200 give two types,
                    // the first holding two blocks.
                    foreach (clBlocks block2 in block2Lst)
                    {
                        Dictionary<string, string> paramsAndValues = new Dictionary<string, string>();

                        foreach (string usedParam in usedParameters)
                        {
                            if (block2.AcadAttributes.Any(x => x.Name == usedParam))
                            {
                                clAcadAttribute param =
                                    block2.AcadAttributes.Where(x => x.Name == usedParam).FirstOrDefault();
                                paramsAndValues.Add(param.Name, param.Value);
                            }
                        }

                        var typeParams = new BlockType(block, paramsAndValues);

                        bool isContain1 = !typesInBlock.Any(x =>
                            x.ParamValues.OrderBy(z => z.Key)
                                .SequenceEqual(typeParams.ParamValues.OrderBy(z => z.Key)));
                        if (isContain1)
                        {
                            typeParams.Blocks.Add(block2);
                            typesInBlock.Add(typeParams);
                        }
                        else
                        {
                            typeParams = typesInBlock.Where(x =>
                                x.ParamValues.OrderBy(z => z.Key)
                                    .SequenceEqual(typeParams.ParamValues.OrderBy(z => z.Key))).FirstOrDefault();
                            typeParams.Blocks.Add(block2);
                        }
                    }

                    // The base entry AddElementsToAjust created for this block name. If it is
                    // missing, the null dereference below is caught and Adjust stops.
                    BlockRevitParameters choosedBlockParams = BlockTypesRevitParameters.Where(x => x.BlockName == block).FirstOrDefault();

                    foreach (BlockType bType in typesInBlock)
                    {
                        blkParams = null;
                        int z = 2;

                        blkParams = new BlockRevitParameters(choosedBlockParams.BlockName,
                            bType.GetBlockTypeName(typeName));

                        // RevitParameters refers to the base entry's list while ParamValues is a
                        // fresh copy, so adding a parameter below also grows the base entry's
                        // parameter list.
                        blkParams.RevitParameters = choosedBlockParams.RevitParameters;
                        blkParams.ParamValues = new List<string>();
                        blkParams.BlockType = bType;

                        foreach (string param in choosedBlockParams.ParamValues)
                        {
                            blkParams.ParamValues.Add(param);
                        }

                        if (combo.Text == BLOCK_TYPE_NONE && (bType.ParamValues == null || bType.ParamValues.Count == 0))
                        {
                            TaskDialog taskDialog3 = new TaskDialog(Strings.GenericMessage);
                            taskDialog3.MainInstruction = Strings.GenericMessage;
                            taskDialog3.MainContent = DWGRCS.Properties.Lang.langu.txtWrongBlockTypeMessage +
                                                      bType.BlockName + DWGRCS.Properties.Lang.langu.txtParamMessage;
                            taskDialog3.Show();
                            // Removes every entry for the current block and re-adds the base
                            // entries of the rows already processed, which were taken out at the
                            // end of each row. Derived entries added for those earlier rows stay.
                            BlockTypesRevitParameters.RemoveAll(x => x.BlockName == block);

                            foreach (BlockRevitParameters pr in blkParamsTempLst)
                            {
                                BlockTypesRevitParameters.Add(pr);
                            }

                            return;
                        }

                         // Once the user picks CommandLink1, the name check is skipped for the
                         // rest of this call. Any result other than CommandLink2 continues
                         // processing.
                         if (bType.GetInvalidNames().Count > 0 && !isDerivedFromUnitBase)
                        {
                            List<string> lst = bType.GetInvalidNames();
                            string  sb = string.Join(", ", lst);
                            TaskDialog taskDialog3 = new TaskDialog(Strings.WrongGroupNameTitle);
                            taskDialog3.MainInstruction = Strings.WrongGroupNameTitle;
                            taskDialog3.MainContent = DWGRCS.Properties.Lang.langu.txtWrongRevitName + sb +
                                                      DWGRCS.Properties.Lang.langu.txtWrongRevitNameCont;
                            taskDialog3.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, DWGRCS.Properties.Lang.langu.txtCommandLinkIntrinsic);
                            taskDialog3.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, DWGRCS.Properties.Lang.langu.txtCommandLinkCancel);
                            TaskDialogResult trslt =  taskDialog3.Show();
                             if(trslt==TaskDialogResult.CommandLink1)
                             {
                                isDerivedFromUnitBase = true;
                            }
                            else if (trslt == TaskDialogResult.CommandLink2)
                            { 
                                BlockTypesRevitParameters.RemoveAll(x => x.BlockName == block);

                                foreach (BlockRevitParameters pr in blkParamsTempLst)
                                {
                                    BlockTypesRevitParameters.Add(pr);
                                }

                                return;
                            } 
                        }

                        // Walks the row's cells from column 2 until a position has no element; an
                        // empty combo only advances to the next column.
                        while (true)
                        {
                            ComboBox cb = (ComboBox) grd.GetElementInPosition(i, z);
                            if (cb == null)
                            {
                                break;
                            }

                            else
                            {
                                if (cb.SelectedItem == null)
                                {
                                    z++;
                                }
                                else
                                {
                                    string columnName = ((clAcadAttribute) cb.SelectedItem).Name;
                                    // Every block in a group has the same values for the chosen
                                    // attributes, so the first block can stand for the whole type.
                                    clBlocks pickedBlock2 = bType.Blocks.FirstOrDefault();
                                    clAcadAttribute attributeRevitType =
                                        pickedBlock2.AcadAttributes.Where(x => x.Name == columnName)
                                            .FirstOrDefault();
                                    // The header combo in row 0 of the same column names the Revit
                                    // parameter that this attribute feeds.
                                    var combo2 =
                                    (ComboBox) grd.GetElementInPosition(0, z);
                                    Parameter revitParam = (Parameter) combo2.SelectedItem;
                                    int index =
                                    blkParams.RevitParameters.FindIndex(x =>
                                        x.Definition.Name.ToLower().Trim() == revitParam.Definition.Name.ToLower().Trim());
                                    Parameter param = blkParams.RevitParameters[index];

                                    // Numeric parameters (double or integer) receive the converted
                                    // AsFoot value as text, string parameters receive the raw
                                    // attribute value, and other storage types keep their copied
                                    // value.
                                    AcadParameterConverter converter =
                                    new AcadParameterConverter(attributeRevitType, revitParam);
                                    double value = converter.AsFoot();

                                    if (index != -1)
                                    {
                                        if (param.StorageType == StorageType.Double ||
                                            param.StorageType == StorageType.Integer)
                                        {
                                            blkParams.ParamValues[index] = value.ToString();
                                        }
                                        else
                                        {
                                            if (param.StorageType == StorageType.String)
                                            {
                                                blkParams.ParamValues[index] = attributeRevitType.Value;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        blkParams.RevitParameters.Add(revitParam);
                                        blkParams.ParamValues.Add(value.ToString());
                                    }

                                    z++;
                                }
                            }
                        }

                        BlockTypesRevitParameters.Add(blkParams);
                    }

                    blkParamsTempLst.Add(choosedBlockParams);
                    BlockTypesRevitParameters.Remove(choosedBlockParams);
                }

                // The button caption changes only when every row was processed without an early
                // return or an exception.
                txtAdjust = DWGRCS.Properties.Lang.langu.txtAdjusted;
            }
            catch (Exception ex)
            {
            }

            if (obj == null)
                return;
            obj.Close();
        }

        /// <summary>
        /// Removes the last column and all of its cells, but never one of the first two columns
        /// (block name and type). It then recomputes the measurable warning from the grid.
        /// Exceptions are swallowed.
        /// </summary>
        public void AdjustDelCol(ICloseable obj)
        {
            try
            {
                Window win = (Window) obj;
                Grid grd = (Grid) win.FindName("gridForAdjust");
                int colNum = grd.ColumnDefinitions.Count - 1;
                if (grd.ColumnDefinitions.Count == 2)
                {
                    return;
                }

                List<UIElement> colUIElements = new List<UIElement>();

                // Only a grid holding more than two children is changed; otherwise only the
                // warning is recomputed.
                if (grd.Children.Count > 2)
                {
                    foreach (UIElement el in grd.Children)
                    {
                        var col = Grid.GetColumn(el);
                        if (col == colNum)
                        {
                            colUIElements.Add(el);
                        }
                    }

                    foreach (UIElement el in colUIElements)
                    {
                        grd.Children.Remove(el);
                    }

                    grd.ColumnDefinitions.RemoveAt(grd.ColumnDefinitions.Count - 1);
                    grd.UpdateLayout();
                }

                if (grd.IsMeasuablearningVisible())
                {
                    MeasurableWarningVisibity = Visibility.Visible;
                }
                else
                {
                    MeasurableWarningVisibity = Visibility.Hidden;
                }

                OnPropertyChanged("MeasurableWarningVisibity");
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Appends a 100-wide column whose row-0 header combo lists cmdTypesRevitParameters. The
        /// handler is hooked before SelectedItem is set to null, so clearing the preselected first
        /// item immediately runs UpdateParameterTypesGrid with no parameter, which only updates
        /// OpenPopup.
        /// </summary>
        public void AdjustAddCol(ICloseable obj)
        {
            try
            {
                AdjustTypeWindow win = (AdjustTypeWindow) obj;
                Grid grd = (Grid) win.FindName("gridForAdjust");

                ComboBox color = new ComboBox();
                color.ItemsSource = cmdTypesRevitParameters;
                color.DisplayMemberPath = "Name";
                color.SelectedIndex = 0;
                color.Margin = new Thickness(0, 0, 0, 0);
                color.SelectedIndex = 0;
                color.HorizontalAlignment = HorizontalAlignment.Left;
                color.VerticalAlignment = VerticalAlignment.Top;
                color.Width = ADJUST_TYPE_COLUNM_WIDTH;
                ColumnDefinition cdw = new ColumnDefinition();
                cdw.Width = new GridLength(ADJUST_TYPE_COLUNM_WIDTH);
                grd.ColumnDefinitions.Add(cdw);
                int gc = grd.ColumnDefinitions.Count - 1;
                color.Style = (Style) win.FindResource("gridItemStyle");
                color.SetValue(Grid.ColumnProperty, gc);
                color.SetValue(Grid.RowProperty, 0);
                grd.Children.Add(color);

                color.SelectionChanged += UpdateParameterTypesGrid;
                color.SelectedItem = null;
                grd.UpdateLayout();

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Runs when a header combo changes. OpenPopup follows the grid's measurable warning. When
        /// a parameter is chosen, every block row's cell in that column is replaced by a new empty
        /// combo listing that block's attributes sorted by name. For integer or double parameters
        /// only attributes of type AttrTypes.Str are listed; otherwise all of them are.
        /// </summary>
        private void UpdateParameterTypesGrid(object sender, SelectionChangedEventArgs e)
        {
            ComboBox selectedCmb = (ComboBox) sender;
            Parameter selectedParameter = (Parameter) selectedCmb.SelectedItem;
            DependencyObject depObject = selectedCmb.GetTopElement();
            AdjustTypeWindow gdWin = (AdjustTypeWindow) depObject;
            Grid grd = (Grid) selectedCmb.Parent;

            if (grd.IsMeasuablearningVisible())
            {
                OpenPopup = true;
            }
            else
            {
                OpenPopup = false;
            }

            OnPropertyChanged("MeasurableWarningVisibity");

            if (selectedParameter != null)
            {
                selectedParameter = (Parameter) selectedCmb.SelectedItem;

                ColumnDefinition cdw = new ColumnDefinition();
                cdw.Width = new GridLength(ADJUST_TYPE_COLUNM_WIDTH);
                int rc = grd.RowDefinitions.Count;
                int i = Grid.GetColumn(selectedCmb);
                // Same row range as Adjust: row 0 and the final spacer row are left alone.
                for (int z = 1; z < rc - 1; z++)
                {
                    string block = ((TextBlock) ((Border) grd.GetElementInPosition(z, 0)).Child)
                        .Text;
                    UIElement el = grd.GetElementInPosition(z, i);
                    ComboBox gridCombo = new ComboBox();
                    if (el != null)
                    {
                        grd.Children.Remove(el);
                    }

                    gridCombo.SetValue(Grid.ColumnProperty, i);
                    gridCombo.SetValue(Grid.RowProperty, z);
                    List<clAcadAttribute> lstStringAttributes = null;
                    if (selectedParameter.StorageType == StorageType.Integer ||
                        selectedParameter.StorageType == StorageType.Double)
                    {
                        // The attributes come from the first block in lstRes with this name, so
                        // blocks of one name are assumed to share an attribute list.
                        lstStringAttributes =
                        lstRes.Where(x => x.Name == block).Select(y => y.AcadAttributes)
                            .FirstOrDefault().Where(x => x.Type == AttrTypes.Str).OrderBy(a => a.Name).ToList();
                    }
                    else
                    {
                        lstStringAttributes =
                        lstRes.Where(x => x.Name == block).Select(y => y.AcadAttributes)
                            .FirstOrDefault().OrderBy(a => a.Name).ToList();
                    }

                    if (lstStringAttributes == null)
                        continue;

                    gridCombo.ItemsSource = lstStringAttributes;

                    gridCombo.Style = (Style) gdWin.FindResource("gridItemStyle");

                    gridCombo.DisplayMemberPath = "Name";

                    gridCombo.SelectedItem = null;

                    grd.Children.Add(gridCombo);
                }

                grd.UpdateLayout();
            }
        }

        /// <summary>
        /// Keeps only the first two grid children, the first row and the first two columns, then
        /// rebuilds the rows from the current blocks. Exceptions are swallowed.
        /// </summary>
        public void AdjustReset(ICloseable obj)
        {
            try
            {
                Window win = (Window) obj;
                Grid grd = (Grid) win.FindName("gridForAdjust");
                List<UIElement> comboBoxesToFremove = new List<UIElement>();
                for (int i = 0; i < grd.Children.Count; i++)
                {
                    if (i != 0 && i != 1)
                    {
                        comboBoxesToFremove.Add(grd.Children[i]);
                    }
                }

                foreach (UIElement el in comboBoxesToFremove)
                {
                    grd.Children.Remove(el);
                }

                grd.RowDefinitions.RemoveRange(1, (grd.RowDefinitions.Count - 1));
                grd.ColumnDefinitions.RemoveRange(2, (grd.ColumnDefinitions.Count - 2));
                grd.UpdateLayout();

                AddElementsToAjust(win);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Clears the lists, resolves family ids, then adds one row per distinct block name with a
        /// family. Each row has a bordered name cell and an editable type combo offering
        /// BLOCK_TYPE_NONE and the name, with the name preselected. Writable parameters of each
        /// family type are gathered into the block's base entry and into the shared header list,
        /// and a 20-pixel spacer row ends the grid.
        /// </summary>
        public void AddElementsToAjust(Window adjustTypeWin)
        {
            MeasurableWarningVisibity = Visibility.Hidden;
            OnPropertyChanged("MeasurableWarningVisibity");
            cmdTypesRevitParameters = new List<Parameter>();
            BlockTypesRevitParameters = new List<BlockRevitParameters>();


            Grid atwGrid = (Grid) adjustTypeWin.FindName("gridForAdjust");
            SetFamilyIds();

            int i = 1;
            TextBlock nameTb;

            // Blocks still without a family after SetFamilyIds get no row and contribute no
            // parameters.
            foreach (clBlocks block in lstRes.Where(x => x.FamilyId != null).ToList())
            {
                List<string> combolines = null;
                BlockRevitParameters blkParamForBlockType = BlockTypesRevitParameters
                    .Where(x => x.BlockName == block.Name).FirstOrDefault();
                if (blkParamForBlockType == null)
                {
                    blkParamForBlockType = new BlockRevitParameters(block.Name, block.Name);
                    blkParamForBlockType.ParamValues = new List<string>();
                    blkParamForBlockType.RevitParameters = new List<Parameter>();
                    BlockTypesRevitParameters.Add(blkParamForBlockType);
                    RowDefinition rd = new RowDefinition();
                    rd.Height = new GridLength(22, GridUnitType.Pixel);
                    atwGrid.RowDefinitions.Add(rd);

                    Border brd = new Border();
                    brd.BorderThickness = new Thickness(0.5, 0, 0.5, 0.5);
                    brd.BorderBrush = Brushes.Black;
                    brd.Background = Brushes.WhiteSmoke;
                    brd.SetValue(Grid.ColumnProperty, 0);
                    brd.SetValue(Grid.RowProperty, i);

                    nameTb = new TextBlock();
                    nameTb.Text = block.Name;
                    nameTb.HorizontalAlignment = HorizontalAlignment.Center;
                    nameTb.Foreground = Brushes.Black;
                    nameTb.Background = Brushes.WhiteSmoke;

                    brd.Child = nameTb;

                    atwGrid.Children.Add(brd);

                    ComboBox cmd = new ComboBox();
                    cmd.SetValue(Grid.ColumnProperty, 1);
                    cmd.SetValue(Grid.RowProperty, i);
                    cmd.BorderThickness = new Thickness(0, 0, 0.5, 0.5);
                    cmd.BorderBrush = Brushes.Black;
                    cmd.IsEditable = true;
                    cmd.SelectedItem = null;

                    cmd.Style = (Style) adjustTypeWin.FindResource("gridItemStyle");

                    combolines = new List<string>();
                    combolines.Add(BLOCK_TYPE_NONE);
                    combolines.Add(block.Name);

                    cmd.ItemsSource = combolines;

                    cmd.SelectedIndex = 1;

                    atwGrid.Children.Add(cmd);

                    i++;
                }

                // Runs for every block, not once per name, so parameters of all families used
                // under one name merge into one base entry. Names matching after trim and
                // lowercase are added once.
                FamilySymbol fs = (FamilySymbol) _doc.GetElement(block.FamilyId);
                ParameterSet pSet = fs.Parameters;
                foreach (Parameter prm in pSet)
                {
                    if (prm.StorageType != StorageType.None && !prm.IsReadOnly &&
                        blkParamForBlockType.RevitParameters.Where(x =>
                                x.Definition.Name.ToLower().Trim() == prm.Definition.Name.ToLower().Trim())
                            .Count() ==
                        0)
                    {
                        blkParamForBlockType.RevitParameters.Add(prm);
                        if (prm.StorageType == StorageType.String)
                        {
                            // Values are stored as text, in the same order as RevitParameters;
                            // Adjust relies on matching indexes between the two lists.
                            blkParamForBlockType.ParamValues.Add(prm.AsString());
                        }
                        else if (prm.StorageType == StorageType.Integer)
                        {
                            blkParamForBlockType.ParamValues.Add(prm.AsInteger().ToString());
                        }
                        else if (prm.StorageType == StorageType.Double)
                        {
                            blkParamForBlockType.ParamValues.Add(prm.AsDouble().ToString());
                        }
                        else if (prm.StorageType == StorageType.ElementId)
                        {
                            blkParamForBlockType.ParamValues.Add(prm.AsInteger().ToString());
                        }

                        if (prm.StorageType != StorageType.None && !prm.IsReadOnly &&
                            cmdTypesRevitParameters.Where(x =>
                                    x.Definition.Name.ToLower().Trim() == prm.Definition.Name.ToLower().Trim())
                                .Count() == 0)
                        {
                            cmdTypesRevitParameters.Add(prm);
                        }

                        // Sorting reassigns the property, which raises a change notification after
                        // every added parameter.
                        cmdTypesRevitParameters = cmdTypesRevitParameters.OrderBy(x => x.Definition.Name).ToList();
                    }
                }
            }

            RowDefinition rd2 = new RowDefinition();
            rd2.Height = new GridLength(20, GridUnitType.Pixel);
            atwGrid.RowDefinitions.Add(rd2);
            OnPropertyChanged("BlockTypesRevitParameters");
            atwGrid.UpdateLayout();
        }

        /// <summary>
        /// Filters the current selection down to elements that pass _hostFilter and wraps each one
        /// in a Reference. The result is lazy, so it reads the selection and the filter when it is
        /// enumerated.
        /// </summary>
        private IEnumerable<Reference> CollectSelectedAllowedElem()
        {
            ICollection<ElementId> selectedIds = _uidoc.Selection.GetElementIds();

            var varHostfilter = selectedIds.Select(x => _doc.GetElement(x)).Where(x => _hostFilter.PassesFilter(x))
                .Select(x => new Reference(x));

            return varHostfilter;
        } 

        /// <summary>
        /// Ids of every FamilySymbol in the document that Data.IsElementProper accepts, narrowed to
        /// int for FamSymbs.
        /// </summary>
        private List<int> CollectFamilyInsteadBlockElements()
        {
            List<int> DistantIds = new Autodesk.Revit.DB.FilteredElementCollector(_doc)
                .OfClass(typeof(FamilySymbol)).Where(el => Data.IsElementProper(el))
                .Cast<FamilySymbol>().Select(x => (int)x.Id.Value)
                .ToList();
            return DistantIds;
        }

        /// <summary>
        /// Turns the int ids back into ElementIds in the same order, including the -1 and -10
        /// entries, for the grouped combos.
        /// </summary>
        private List<ElementId> FamSybsToElementsIds(List<int> Ids)
        {
            List<ElementId> elementIdsList = new List<ElementId>();
            foreach (int id in Ids)
            {
                elementIdsList.Add(new ElementId((long) id));
            }
            return elementIdsList;
        }

        private List<ElementId> CollectFamilyInsteadBlockElementsIds()
        {
            List<ElementId> DistantIds = new Autodesk.Revit.DB.FilteredElementCollector(_doc)
                .OfClass(typeof(FamilySymbol)).Where(el => Data.IsElementProper(el))
                .Cast<FamilySymbol>().Select(x => x.Id)
                .ToList();
            return DistantIds;
        }

        /// <summary>
        /// Returns every Level in the document wrapped in a LevelElement, in collector order.
        /// </summary>
        private List<LevelElement> CollectLevels(bool isSurfaceAreaEnabled)
        {
            List<LevelElement> lstLvls = new List<LevelElement>();

            lstLvls.AddRange(new FilteredElementCollector(_doc)
                .OfClass(typeof(Level)).Cast<Level>().Select(x => new LevelElement(x)).ToList());

            List<LevelElement> var = lstLvls;
            return var;
        }

        /// <summary>
        /// Apply is allowed only when the combo exists and has items, blocks are chosen, the
        /// selection is not -1, the main controls are enabled and the select-blocks button is
        /// enabled. For example, with blocks chosen but -1 selected, the result is false.
        /// </summary>
        private bool IsApplyActive()
        {
            bool res = groupedCmb != null && groupedCmb.GetCmbFromControl().Items.Count > 0
                                          && lstRes.Any()
                                          && groupedCmb.GetSelectedItemId().Value != -1
                                          && this.AreMainControlsEnabled
                                          && isSelectBlocksButtonEnabled;
            return res;
        }

        /// <summary>
        /// Copies the UI flags into St and writes them to clds. The family is saved by element
        /// name; -10 saves Strings.WithRespectToGroupMessage and -1 saves Strings.As_in_attribute
        /// instead. The level is saved by name.
        /// </summary>
        public void SaveSettings()
        {

            this.SelectedItem = groupedCmb.GetSelectedItemId().Value;
            St.isRotate = isRotate;
            St.isZForOffset = isUseZ;
            St.isNameAsInstance = isUseName;
            St.isLocateByBlockCener = isLocateByBlockCener;
            St.LevelId = this._selectedLevel.ElementId;
            St.FamilyId = new ElementId(SelectedItem);

            string value = string.Empty;
            if (St.FamilyId.Value != -1 && St.FamilyId.Value != -10)
            {
                value = _doc.GetElement(St.FamilyId).Name;
            }
            else
            {
                if (St.FamilyId.Value == -10)
                {
                    value= Strings.WithRespectToGroupMessage;
                }
                else
                {
                    if (St.FamilyId.Value == -1)
                    {
                      value= Strings.As_in_attribute;
                    }
                }
            }

            clds.WriteField(Strings.FamilyName, value);
            clds.WriteField(Strings.LevelName, _selectedLevel.Name);

            clds.WriteBoolField(Strings.UseBlockCenterAsLocationInst, St.isLocateByBlockCener);
            clds.WriteBoolField(Strings.UseAttribAsInstance, St.isNameAsInstance);
            clds.WriteBoolField(Strings.UseRotation, St.isRotate);
            clds.WriteBoolField(Strings.UseInstAsOffset, St.isZForOffset);
        }

        /// <summary>
        /// Restores the flags with false defaults and reapplies the family and level by name.
        /// isUseName runs its setter, so it can rewrite the attribute rows. Empty names leave the
        /// current selections unchanged.
        /// </summary>
        public void ReadDataFromStorage()
        {
            isLocateByBlockCener = clds.ReadBoolField(Strings.UseBlockCenterAsLocationInst, false);
            isRotate = clds.ReadBoolField(Strings.UseRotation, false);
            isUseName = clds.ReadBoolField(Strings.UseAttribAsInstance, false);

            isUseZ = clds.ReadBoolField(Strings.UseInstAsOffset, false);

            string FamilyName = clds.ReadField(Strings.FamilyName, string.Empty);
            string LevelName = clds.ReadField(Strings.LevelName, string.Empty);

            SetNameInCmbFamily(FamilyName);
            SetNameInCmbLevel(LevelName);
        }

        /// <summary>
        /// Scans every combo item without stopping at a match, so if two types share the stored
        /// name, the last one in combo order is selected.
        /// </summary>
        private void SetNameInCmbFamily(string FamilyName)
        {
            if (groupedCmb != null)
            {
                if (FamilyName != string.Empty)
                {
                    for (int i = 0; i <= groupedCmb.GetCmbFromControl().Items.Count - 1; i++)
                    {
                        FamilyToPlace fp = (FamilyToPlace) groupedCmb.GetCmbFromControl().Items[i];
                        long fam = fp.SymbId.Value;
                        if (_doc.GetElement(new ElementId(fam)).Name == FamilyName)
                        {
                            SelectedItem = fam;
                            groupedCmb.GetCmbFromControl().SelectedItem = groupedCmb.GetCmbFromControl().Items[i];
                        }
                    }
                }
            }
        }

        private void SetNameInCmbFamily(int FamilyId)
        {
            if (groupedCmb != null)
            {
                if (FamilyId != 0)
                {
                    for (int i = 0; i <= groupedCmb.GetCmbFromControl().Items.Count - 1; i++)
                    {
                        FamilyToPlace fp = (FamilyToPlace) groupedCmb.GetCmbFromControl().Items[i];
                        long fam = fp.SymbId.Value;
                        if (fam == FamilyId)
                        {
                            SelectedItem = fam;
                            groupedCmb.GetCmbFromControl().SelectedItem = groupedCmb.GetCmbFromControl().Items[i];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Also scans the whole list, so with duplicate level names the last match becomes
        /// SelectedLevel.
        /// </summary>
        private void SetNameInCmbLevel(string LevelName)
        {
            if (LevelName != string.Empty)
            {
                for (int i = 0; i <= LevelElementsList.Count - 1; i++)
                {
                    LevelElement lvl = LevelElementsList[i];
                    if (lvl.Name == LevelName)
                    {
                        SelectedLevel = lvl;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes, in its own transaction named by Strings.t2, every direct shape recorded on the
        /// chosen blocks that still exists. It then empties lstRes and lstBlocks. It must be called
        /// where Revit allows transactions, such as an external event handler.
        /// </summary>
        public static void EraseData(Document doc)
        {
            Transaction t = new Transaction(doc, Strings.t2);
            t.Start();
            for (int i = 0; i <= lstRes.Count - 1; i++)
            {
                Element ele = doc.GetElement(lstRes[i].DirectShapeId);
                if (ele != null)
                {
                    doc.Delete(ele.Id);
                }
            }

            t.Commit();
            lstRes.Clear();
            lstBlocks.Clear();
        }

        public bool IsAdjustCommandExecuted { get; set; }

        public bool IsAdjustWindowRun { get; set; }

        public bool IsAdjustTypeWindowRun { get; set; }

        /// <summary>
        /// Builds the adjust list window: one row named spBlockFamily1, spBlockFamily2 and so on
        /// for each distinct block name in lstBlocks. Each row holds an image and label border that
        /// toggles display on click, plus a family combo preselected from lstRes. ApplyList and
        /// ShowClick read these rows back by child index. Any exception shows the png-image message
        /// and leaves IsAdjustWindowRun false.
        /// </summary>
        public void AddAdjustWinowElements(Window adjustwin)
        {
            StackPanel spCurr;
            GroupedRevitCmb dynGridCurr;
            Border bWrpCurr;
            Image imgCurr;
            Label lblCurr;
            int num;
            Grid dynGrid;
            Grid grdFamComboCurr;
            List<int> famSymbsCur;

            string stlName;
            if (IsWaiting)
            {
                Data.EscSender = EscSender.SelectBlocksButton;
                PressKey.Esc();
            }

            try
            {
                IsSelectionBlocksEnabled = false;
                OnPropertyChanged("IsSelectionBlocksEnabled");

                lstBlocksForAdjust = new List<clBlocks>();


                // With blocks already chosen, the mapping list is rebuilt from the current
                // selection and the model highlights are cleared before the rows are drawn.
                if (lstRes.Count > 0)
                {
                    lstShown = lstRes;
                    SetBlockToRevit();
                    _ShowBlocksClearEvent.Raise();
                }

                num = 0;

                stlName = StylesOfAdjust.FirstStyle;
                dynGrid = (Grid) adjustwin.FindName("dpBlockFamilies");
                Style stl = (Style) ((AdjustListWindow) adjustwin).Resources[stlName];
                dynGrid.Children.Clear();
                dynGrid.RowDefinitions.Clear();
                foreach (clBlocks blk in lstBlocks)
                {
                    if (lstBlocksForAdjust.Where(x => x.Name == blk.Name).Count() == 0)
                    {
                        RowDefinition rDef = new RowDefinition();
                        dynGrid.RowDefinitions.Add(rDef);
                        dynGrid.Margin = new Thickness(5);
                        spCurr = new StackPanel();
                        spCurr.SetValue(FrameworkElement.NameProperty, "spBlockFamily" + (num + 1).ToString());
                        spCurr.Orientation = Orientation.Horizontal;
                        spCurr.HorizontalAlignment = HorizontalAlignment.Stretch;
                        spCurr.Height = 71;
                        StackPanel stackPanel = new StackPanel();
                        stackPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
                        stackPanel.VerticalAlignment = VerticalAlignment.Stretch;
                        stackPanel.SetValue(Grid.ColumnProperty, 2);
                        spCurr.SetValue(Grid.RowProperty, num);

                        Border bWrp = new Border();
                        bWrp.SetValue(Grid.RowProperty, num);
                        bWrp.BorderThickness = new Thickness(1);
                        bWrp.BorderBrush = Brushes.LightGray;

                        grdFamComboCurr = new Grid();
                        grdFamComboCurr.SetValue(FrameworkElement.NameProperty, "gridParamCMB" + (num + 1).ToString());
                        grdFamComboCurr.HorizontalAlignment = HorizontalAlignment.Stretch;
                        ColumnDefinition clmDef = new ColumnDefinition();
                        clmDef.Width = new GridLength(90);
                        ColumnDefinition clmDef2 = new ColumnDefinition();
                        clmDef2.Width = new GridLength(180);
                        ColumnDefinition clmDef3 = new ColumnDefinition();
                        clmDef3.Width = new GridLength(360);
                        grdFamComboCurr.ColumnDefinitions.Add(clmDef);
                        grdFamComboCurr.ColumnDefinitions.Add(clmDef2);
                        grdFamComboCurr.ColumnDefinitions.Add(clmDef3);

                        var bwrp2 = new Grid();
                        bwrp2.HorizontalAlignment = HorizontalAlignment.Stretch;
                        ColumnDefinition cld1 = new ColumnDefinition();
                        cld1.Width = new GridLength(90);
                        ColumnDefinition cld2 = new ColumnDefinition();
                        cld2.Width = new GridLength(180);
                        bwrp2.ColumnDefinitions.Add(cld1);
                        bwrp2.ColumnDefinitions.Add(cld2);

                        imgCurr = new Image();
                        // Create source
                        if (!String.IsNullOrEmpty(blk.ImagePath))
                        {
                            imgCurr.Source = new BitmapImage(new Uri(blk.ImagePath, UriKind.Absolute));
                        }

                        imgCurr.Height = 70;
                        imgCurr.Width = 70;
                        imgCurr.Tag = blk.Name;
                        imgCurr.HorizontalAlignment = HorizontalAlignment.Left;
                        imgCurr.SetValue(Grid.ColumnProperty, 0);
                        imgCurr.Margin = new Thickness(1, 1, 1, 1);
                        bwrp2.Children.Add(imgCurr);

                        lblCurr = new Label();
                        lblCurr.Content = "Name: " + blk.Name;
                        lblCurr.HorizontalAlignment = HorizontalAlignment.Stretch;
                        lblCurr.VerticalAlignment = VerticalAlignment.Stretch;
                        lblCurr.HorizontalContentAlignment = HorizontalAlignment.Left;
                        lblCurr.VerticalContentAlignment = VerticalAlignment.Center;
                        lblCurr.Margin = new Thickness(0, 0, 0, 0);
                        lblCurr.SetValue(Grid.ColumnProperty, 1);

                        bwrp2.Children.Add(lblCurr);

                        // famSymbsCur refers to the FamSymbs list itself, so adding -1 here adds
                        // it to the main family list too; ApplyList removes it later.
                        famSymbsCur = FamSymbs;
                        if (!famSymbsCur.Contains(-1))
                        {
                            famSymbsCur.Add(-1);
                        }

                        dynGridCurr = new GroupedRevitCmb(stackPanel, _doc, FamSybsToElementsIds(famSymbsCur));
                        ComboBox cmbFamilyTempCurr = dynGridCurr.GetCmbFromControl();
                        dynGridCurr.HorizontalAlignment = HorizontalAlignment.Stretch;
                        dynGridCurr.VerticalAlignment = VerticalAlignment.Stretch;
                        dynGridCurr.BorderThickness = new Thickness(0, 0, 0, 0);
                        dynGridCurr.Margin = new Thickness(0, 0, 0, 0);
                        dynGridCurr.Height = 71;

                        // A row starts on its block's current family when lstRes has a block of
                        // that name with a FamilyId; otherwise it starts on -1.
                        if (lstRes.Count > 0)
                        {
                            clBlocks blkTmp = lstRes.Where(x => x.Name == blk.Name).FirstOrDefault();
                            if (blkTmp != null && blkTmp.FamilyId != null)
                            {
                                dynGridCurr.SetSelectedItem((ElementId) blkTmp.FamilyId);
                            }
                            else
                            {
                                dynGridCurr.SetSelectedItem(new ElementId(-1));
                            }
                        }
                        else
                        {
                            dynGridCurr.SetSelectedItem(new ElementId(-1));
                        }

                        bWrpCurr = new System.Windows.Controls.Border();
                        bWrpCurr.SetValue(Grid.RowProperty, 0);
                        bWrpCurr.SetValue(Grid.ColumnProperty, 0);
                        bWrpCurr.SetValue(Grid.ColumnSpanProperty, 2);
                        if (stlName == StylesOfAdjust.FirstStyle)
                        {
                            bWrpCurr.BorderThickness = new Thickness(1);
                            bWrpCurr.BorderBrush = Brushes.LightGray;
                        }

                        bWrpCurr.Style = stl;

                        // Clicking the image and name area toggles the display of that block
                        // through ShowClick.
                        bWrpCurr.PreviewMouseLeftButtonUp += ShowClick;
                        bWrpCurr.Child = bwrp2;
                        grdFamComboCurr.Children.Add(bWrpCurr);
                        grdFamComboCurr.UpdateLayout();

                        grdFamComboCurr.Children.Add(stackPanel);
                        spCurr.Children.Add(grdFamComboCurr);

                        spCurr.UpdateLayout();
                        dynGrid.Children.Add(spCurr);

                        lstBlocksForAdjust.Add(blk);
                        AdjustItems.Add(spCurr);
                        num++;
                    }
                }

                dynGrid.UpdateLayout();

                IsAdjustWindowRun = true;

                adjustwin.Focus();
            }
            catch (Exception ex1)
            {
                IsAdjustWindowRun = false;
                MessageBox.Show("Can't find png image.", Strings.GenericMessage);
            }
        }

        public void SetIsSelectionBlocksEnabled(bool b)
        {
            IsSelectionBlocksEnabled = b;
            OnPropertyChanged("IsSelectionBlocksEnabled");
        }


        /// <summary>
        /// Adds one ListBoxItem per distinct block name to lstBxBlks. Each holds a panel whose
        /// children are, in order, the preview image, the name TextBlock and a hidden tick image.
        /// SetSelectedElemantsInListBox and ListBoxItem_Selected depend on those child positions.
        /// Selected and Unselected share one handler.
        /// </summary>
        public void AddElementsToSelectBlocks(Window win)
        {
            lstBlocksForAdjust = new List<clBlocks>();

            int num = 1;
            StackPanel lineSp;
            TextBlock blkName;
            Image blkImg;
            Image addedImg;
            foreach (clBlocks blk in lstBlocks)
            {
                if (lstBlocksForAdjust.Where(x => x.Name == blk.Name).Count() == 0)
                {
                    ListBox lstbx = (ListBox) win.FindName("lstBxBlks");
                    ListBoxItem lbi = new ListBoxItem();

                    lbi.Selected += ListBoxItem_Selected;
                    lbi.Unselected += ListBoxItem_Selected;

                    lstbx.Items.Add(lbi);
                    lineSp = new StackPanel();
                    lineSp.Height = 65;
                    lineSp.Name = "spBlk" + (num);
                    lineSp.Orientation = Orientation.Horizontal;
                    lineSp.HorizontalAlignment = HorizontalAlignment.Stretch;

                    lbi.Content = lineSp;

                    blkImg = new Image();

                    // Create source
                    if (!String.IsNullOrEmpty(blk.ImagePath))
                    {
                        blkImg.Source = new BitmapImage(new Uri(blk.ImagePath, UriKind.Absolute));
                    }

                    blkImg.Height = 65;
                    blkImg.Width = 65;
                    blkImg.HorizontalAlignment = HorizontalAlignment.Center;
                    blkImg.VerticalAlignment = VerticalAlignment.Center;
                    blkImg.SetValue(Grid.ColumnProperty, 0);
                    lineSp.Children.Add(blkImg);

                    blkName = new TextBlock();

                    blkName.Text = blk.Name;
                    blkName.Margin = new Thickness(20, 0, 0, 0);
                    blkName.FontSize = 12;
                    blkName.Width = 100;
                    blkName.HorizontalAlignment = HorizontalAlignment.Center;
                    blkName.VerticalAlignment = VerticalAlignment.Center;
                    blkName.SetValue(Grid.ColumnProperty, 1);
                    lineSp.Children.Add(blkName);

                    addedImg = new Image();
                    // Create source
                    if (!String.IsNullOrEmpty(blk.ImagePath))
                    {
                        // The tick image source is loaded only when the block has a preview path;
                        // otherwise the tick stays empty even when shown.
                        addedImg.Source = new BitmapImage(new Uri("Images//GreenTick.png", UriKind.Relative));
                    }

                    addedImg.Height = 40;
                    addedImg.Width = 40;
                    addedImg.HorizontalAlignment = HorizontalAlignment.Right;
                    addedImg.VerticalAlignment = VerticalAlignment.Center;
                    addedImg.SetValue(Grid.ColumnProperty, 0);
                    lineSp.Children.Add(addedImg);
                    addedImg.Visibility = Visibility.Hidden;

                    lstBlocksForAdjust.Add(blk);

                    num++;
                }
            }

            ListBox lb = (ListBox) win.FindName("lstBxBlks");
            lb.Items.Refresh();
            lb.UpdateLayout();
        }


        /// <summary>
        /// Toggles the display of the clicked row's block. If it is not shown, BlockForSelection is
        /// set and the clear and show-on events are queued. If it is shown, only the clear event is
        /// queued. The row's family id and name are read from the layout built by
        /// AddAdjustWinowElements, and the window is reached through four parent levels to a
        /// ScrollViewer. Exceptions are swallowed.
        /// </summary>
        private void ShowClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (IsWaiting)
                {
                    Data.EscSender = EscSender.Close;
                    PressKey.Esc();
                }

                String blockName = String.Empty;
                long idLng = -1;
                Window win = null;
                ScrollViewer sv = null;
                Border bw = sender as Border;
                if (bw != null)
                {
                    Grid grdItself = bw.Parent as Grid;
                    GroupedRevitCmb cmb = (GroupedRevitCmb) ((StackPanel) grdItself.Children[1]).Children[0];
                    idLng = cmb.GetSelectedItemId().Value;
                    blockName = ((Label) ((Grid) bw.Child).Children[1]).Content.ToString().Trim();
                    sv = (ScrollViewer) ((FrameworkElement) ((FrameworkElement) ((FrameworkElement) bw.Parent).Parent).Parent).Parent;
                    win = (Window) ((FrameworkElement) sv.Parent).Parent;
                }

                if (!IsBlockShowed(blockName))
                {
                    if (idLng == -1)
                    {
                        clBlocks blk = lstBlocks.Where(x => x.Name == blockName).FirstOrDefault();
                        BlockForSelection = blk;
                        _ShowBlocksClearEvent.Raise();
                        _ShowBlocksOnEvent.Raise();
                    }
                    else if (idLng != -1)
                    {
                        clBlocks blk = lstBlocks.Where(x => x.Name == blockName).FirstOrDefault();
                        BlockForSelection = blk;
                        _ShowBlocksClearEvent.Raise();
                        _ShowBlocksOnEvent.Raise();

                        int i = 1;
                        while (true)
                        {
                            StackPanel sp = FindStackPanel(win, "spBlockFamily" + i.ToString());
                            if (sp == null)
                            {
                                break;
                            }
                            else
                            {
                                Grid dg = (Grid) sp.Children[0];
                                StackPanel cmbSp = (StackPanel) dg.Children[2];
                                GroupedRevitCmb cmb = (GroupedRevitCmb) cmbSp.Children[0];
                                long idLng2 = cmb.GetSelectedItemId().Value;
                                i++;
                            }
                        }
                    }
                }
                else if (IsBlockShowed(blockName))
                {
                    clBlocks blk = lstBlocks.Where(x => x.Name == blockName).FirstOrDefault();
                    BlockForSelection = blk;
                    _ShowBlocksClearEvent.Raise();
                }
            }
            catch (Exception ex)
            {
                string s = ex.Message;
            }
        }

        /// <summary>
        /// Handles a block being ticked in the list box. It queues the selection event unless a
        /// pick is waiting, sets BlockForSelection from the name in child 1, and presses Esc tagged
        /// SelectListOn. Apply is enabled whenever lstRes already has blocks.
        /// </summary>
        public void StackPanelOnClick(StackPanel panel)
        {
            if (!IsWaiting)
            {
                _BloksSelectionEvent.Raise();
            }

            StackPanel sp = panel;
            String blockName = ((TextBlock) sp.Children[1]).Text;

            BlockForSelection = lstBlocks.Where(x => x.Name == blockName).FirstOrDefault();
            Data.EscSender = EscSender.SelectListOn;
            PressKey.Esc();

            if (lstRes.Count > 0)
            {
                IsApplyEnabled = true;
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        /// <summary>
        /// Mirror of StackPanelOnClick for removing a block, with the Esc tagged SelectListOff.
        /// </summary>
        public void StackPanelOffClick(StackPanel panel)
        {
            if (!IsWaiting)
            {
                _BloksSelectionEvent.Raise();
            }

            StackPanel sp = panel;
            String blockName = ((TextBlock) sp.Children[1]).Text;

            BlockForSelection = lstBlocks.Where(x => x.Name == blockName).FirstOrDefault();
            Data.EscSender = EscSender.SelectListOff;
            PressKey.Esc();

            if (lstRes.Count > 0)
            {
                IsApplyEnabled = true;
                OnPropertyChanged("IsApplyEnabled");
            }
        }

        /// <summary>
        /// Shows the tick (child 2) on each list row whose name appears in lstRes and hides it on
        /// every other row; after Clear this hides them all.
        /// </summary>
        public void SetSelectedElemantsInListBox()
        {
            ListBox lb = (ListBox) _win.FindName("lstBxBlks");
            foreach (ListBoxItem lbi in lb.Items)
            {
                StackPanel spTmp = (StackPanel) lbi.Content;

                String blockName = ((TextBlock) spTmp.Children[1]).Text;
                clBlocks block = lstRes.Where(x => x.Name == blockName)
                    .FirstOrDefault();
                if (block != null)
                {
                    lb.SelectedItems.Add(spTmp);
                    spTmp.Children[2].Visibility = Visibility.Visible;
                }
                else
                {
                    lb.SelectedItems.Remove(spTmp);
                    spTmp.Children[2].Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Toggles based on the tick's current visibility, not on whether the event was Selected or
        /// Unselected. A visible tick goes to StackPanelOffClick and a hidden one to
        /// StackPanelOnClick; a Collapsed tick is left as it is.
        /// </summary>
        private void ListBoxItem_Selected(object sender, RoutedEventArgs e)
        {
            ListBoxItem lstbx = e.Source as ListBoxItem;
            if (lstbx != null)
            {
                StackPanel sp = (StackPanel) lstbx.Content;

                if (sp.Children[2].Visibility == Visibility.Visible)
                {
                    sp.Children[2].Visibility = Visibility.Hidden;
                    StackPanelOffClick(sp);
                    
                }
                else if (sp.Children[2].Visibility == Visibility.Hidden)
                {
                    sp.Children[2].Visibility = Visibility.Visible;
                    StackPanelOnClick(sp);
                }
            }
        }

        /// <summary>
        /// Returns true only when no block in lstRes carries an attribute with this name; with an
        /// empty lstRes every name gives true.
        /// </summary>
        private bool CheckisMeasureable(string AttributeName)
        {
            foreach (clBlocks block in lstRes)
            {
                if (block.AcadAttributes.Where(x => x.Name == AttributeName).Count() > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// For each attribute row, chooses its parameter list (the measurable-only list when
        /// CheckisMeasureable is true, otherwise InstancesParametersList). It keeps the previous
        /// choice by case-insensitive name, falls back to As_in_attribute when that choice is gone,
        /// and defaults to As_Name when there was no choice. For example, a row on "comments" whose
        /// new list has "Comments" keeps it.
        /// </summary>
        public void SetDatagridComboboxes()
        {
            foreach (AttributeToInstance acadAtr in AttributeToInstanceList)
            {
                string acadAtrName = acadAtr.AttributeName;
                bool isMeasurable = CheckisMeasureable(acadAtrName);

                var a = acadAtr.SelectedParameter?.Name;
                if (isMeasurable)
                {
                    acadAtr.InstancesParameters =
                    new ObservableCollection<InstanceProperty>(lstFamiliesMeasurableOnlyParameters);
                }
                else
                {
                    acadAtr.InstancesParameters = new ObservableCollection<InstanceProperty>(InstancesParametersList);
                }

                if (!String.IsNullOrEmpty(a))
                {
                    InstanceProperty instPar =
                        acadAtr.InstancesParameters.Where(x => x.Name.ToLower() == a.ToLower()).FirstOrDefault();
                    if (instPar == null)
                    {
                        instPar =
                        acadAtr.InstancesParameters.Where(x =>
                            x.Name.ToLower() == Strings.As_in_attribute.ToLower()).FirstOrDefault();
                    }

                    acadAtr.SelectedParameter = instPar;
                }
                else
                {
                    InstanceProperty instPar =
                        acadAtr.InstancesParameters.Where(x =>
                            x.Name.ToLower() == Strings.As_Name.ToLower()).FirstOrDefault();
                    acadAtr.SelectedParameter = instPar;
                }
            }

            OnPropertyChanged("AttributeToInstanceList");
        }

        /// <summary>
        /// True only when the first block with this name has a DirectShapeId that still resolves to
        /// an element in the document; an unknown name, a null id or a deleted shape all give
        /// false.
        /// </summary>
        private bool IsBlockShowed(string blockName)
        {
            bool res = false;

            List<clBlocks> lstBlocksTmp = lstBlocks.Where(x => x.Name == blockName).ToList();
            clBlocks blockTmp = lstBlocksTmp.FirstOrDefault();
            if (blockTmp != null)
            {
                ElementId id = blockTmp.DirectShapeId;
                if (id == null)
                {
                    res = false;
                }
                else
                {
                    Element el = _doc.GetElement(id);
                    if (el != null)
                    {
                        res = true;
                    }
                    else
                    {
                        res = false;
                    }
                }
            }
            else
            {
                res = false;
            }

            return res;
        }
    }
}
