/*
 * Backs the window that imports Rhino model data into a Revit document. The constructor stores the
 * application and document and hands the document to helper classes. It then fills the bindable
 * lists the view shows: categories, levels, units, line styles, material options, worksets,
 * comments and phases. Parameter discovery creates temporary elements inside a transaction, reads
 * their parameters and rolls the transaction back on both of its return paths. UpdateTypes refills
 * the type list for two particular categories. Most list assignments are followed by
 * OnPropertyChanged so WPF bindings pick up the new values.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using GeometryConverter;
using GroupedCmbForRevitFamilies;
using InsertCivilData.Annotations;
using InsertCivilData.Entities.PreviewCreatorNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.Misc.DTO;
using Rhino;
using Rhino.FileIO;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.Geometryanakyzer.Geometry3SharpFunctions;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.Controls.Data;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Utilities = RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.Utilities;
using UserControl = System.Windows.Controls.UserControl;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;


internal partial class ExternalCivilDataViewModel : INotifyPropertyChanged
{
    #region Variables

    #region Static Values

    /// <summary>
    /// Name of the first, non-selectable row in CategoriesForGrid; that row carries
    /// ElementId.InvalidElementId and BuiltInCategory.INVALID rather than a real category.
    /// </summary>
    public static string CUSTOM_CATEGORY = "Custom";
    /// <summary>
    /// The placeholder value of a parameter that takes the element's own dimension; the settings window shows it empty.
    /// </summary>
    public const string dimensionsShouldMatch = "Dimensions should match";
    public static string REFERENCE_POINT_FAMILY = "Reference Point";

    #endregion

    #region Values

    /// <summary>
    /// Vertex and triangle ceilings. Because they are static and writable, one value applies to
    /// every instance of the view model.
    /// </summary>
    public static int MAX_NUMBET_OF_VERTICIES = 34000;
    public static int MAX_NUMBET_OF_TRIANGLES = 60000;

    private UIApplication _uiApp;
    private TransactionGroup _transactionGroup;

    private const string FileNotExistPostFix = "(doesn't exist)";
    private GeometryConverter.GeometryConverter _geometryConverter;

    #endregion

    #region For Parameter mapping by workset and comment


    public ObservableCollection<RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.RevitParameterInstance> ElementParameters { get; set; }

    public Dictionary<string, Workset> WorksetFilesDictionary { get; set; }

    public Dictionary<string, string> CommentFilesDictionary { get; set; }

    #region Properties

    public ObservableCollection<CategoryInstance> CategoriesForGrid { get; set; }

    public ObservableCollection<Workset> WorksetsItems { get; set; }
    public ObservableCollection<Phase> PhasesItems { get; set; }
    public ObservableCollection<string> CommentItems { get; set; }
    public List<ForgeTypeId> ParameterGroups { get; set; }

    #endregion

    #endregion

    #region Instances

    /// <summary>
    /// Static, so the loaded Rhino model is shared by all instances rather than owned by one
    /// window.
    /// </summary>
    public static Rhino.FileIO.File3dm RhinoModel;
    private List<ElementId> ItemsForView;
    private List<string> LoaddedFiles;
    public GroupedRevitCmb groupedCmb;

    #endregion

    #region PUBLIC/INTERNAL STATIC
    /// <summary>
    /// Static flags shared across instances; the constructor sets IsCloseButtonClicked to true each
    /// time a view model is built.
    /// </summary>
    public static bool IsRestart { get; set; }
    public static bool IsCloseButtonClicked { get; set; }
    public static bool IsSharedCoordinate { get; set; }
    #endregion


    #region Fields

    private List<int> _famSymbs;
    private Visibility _showButtonVisibility;
    private Visibility _selectBlocksVisibility;

    private bool _isDuplicate;
    private bool _isShared;
    private bool _isInternal;
    private bool _isGroup;

    private RhinoUnitInstance _rhinoUnit;

    private int _NameWidth;

    private int _LayerWidth;

    private int _CategoryWidth;

    private List<InstanceProperty> _instancesParametersList;

    private List<RhinoStyle> _rhinoRevitMaterials;
    private List<RhinoStyle> _rhinoRevitLineStyles;

    private UserControl _previewControl;
    private IPreviewCreator _previewCreator;
    #endregion

    private string _filePath;
    private Document _doc;
    private RhinoObject _selectedRhinoObject;
    private string _fileName;
    private string _rhinoFilePath;
    private SolidColorBrush _filePathBackgroundColor;
    private bool _isRenameAvailable;
    private bool _isChangeMaterialAvailable;
    private bool _isExplodeAvailable;
    private bool _isDeleteAvailable;
    private bool _isRebuildAvailable;
    private bool _isReassignVisibleEnabled;
    private string _visibleElementsText;
    private IList<DisplayStyleItem> _displayStyleItems;
    private DisplayStyleItem _selectedDisplayStyleItem;
    private string _rhinoFileName;
    private int _selectBlockWidth;
    private bool _isRemoveAvailable;
    private bool _importAsCategory;

    private bool _importAsFamily;

    private bool _isUnloadAvailable;
    private bool _isReloadAvailable;
    private bool _isReloadFromAvailable;
    private bool _isButtonsAvailable;

    private RevitTypeInstance _topoSolidType;

    private CategoryInstance _familyCategory;

    private List<CategoryInstance> _selectedCategory;
    private List<CategoryInstance> _categoriesList;
    private List<CategoryInstance> _familyCategoriesList;
    private List<RevitTypeInstance> _topoTypesList;
    private List<RhinoUnitInstance> _rhinoUnits;
    private List<string> _appliedMaterials;
    private List<string> _materialsComboboxItemSource;
    private List<string> _appliedMaterialsForRevit;

    private List<LevelElement> _levelElementsList;

    #endregion

    #region Events

    public event VoidDelegate CloseWindowEvent;

    #endregion

    #region Properties

    public double Top { get; set; }

    public double Left { get; set; }
    public string RevitVersion => _uiApp.Application.VersionNumber;
    private LevelElement _selectedLevel;
    private double _currentProgress;
    private string _progressBarLabel;
    private bool _isWorkSetsEnabled;
    public ObservableCollection<TreeItem> LayerItems { get; set; }

    #endregion
    /// <summary>
    /// InitVariables runs before anything reads _doc or _uiApp, and StartAction runs last, after
    /// every list the view binds to has been filled.
    /// </summary>
    public ExternalCivilDataViewModel(UIApplication uiApplication)
    {

        InitVariables(uiApplication);

        DisplayStyleItems = CollectDisplayStyleItems();
        SelectedDisplayStyleItem = SetSelectedDisplayStyle();
        // The document is copied into static fields of three helper types. They therefore act on
        // whichever document the most recently constructed view model assigned.
        Utilities.doc = _doc;
        LocationHelper.doc = _doc;
        Geometry3SharpFuncitons._doc = _doc;
        IsCloseButtonClicked = true;

        SelectBlockWidth = 0;
        OnPropertyChanged(nameof(SelectBlockWidth));

        SelectBlocksVisibility = Visibility.Hidden;
        OnPropertyChanged(nameof(SelectBlocksVisibility));

        LevelElementsList = CollectLevels(true);

        OnPropertyChanged(nameof(LevelElementsList));

        ShowButtonVisibility = Visibility.Visible;
        OnPropertyChanged(nameof(ShowButtonVisibility));

        NameWidth = 50;
        LayerWidth = 50;
        CategoryWidth = 50;

        OnPropertyChanged(nameof(NameWidth));
        OnPropertyChanged(nameof(LayerWidth));
        OnPropertyChanged(nameof(CategoryWidth));

        var categories = _doc.Settings.Categories;

        CategoriesList = new List<CategoryInstance>();
        // Only categories that DirectShape accepts for this document are visited, in name order.
        // Each category has its own try/catch, so a failing category is skipped without stopping
        // the loop, and the exception message is not used further.
        foreach (Category cat in _doc.Settings.Categories
                .Cast<Category>()
                .Where(x => DirectShape.IsValidCategoryId(x.Id, _doc))
                .OrderBy(x => x.Name)
                .ToList())
        {
            try
            {
                // Keeps model categories only and drops three categories given as raw enum values.
                if (cat != null && cat.CategoryType == CategoryType.Model && cat.BuiltInCategory != (BuiltInCategory)(-2008015)
                    && cat.BuiltInCategory != (BuiltInCategory)(-2000982) && cat.BuiltInCategory != (BuiltInCategory)(-2008043))
                {
                    CategoryInstance inst = new CategoryInstance(cat.Name, cat.Id, cat.BuiltInCategory);
                    CategoriesList.Add(inst);
                }

            }
            catch (Exception ex)
            {
                var a = ex.Message;
            }
        }

        CategoriesList = CategoriesList.OrderBy(x => x.Name).ToList();
        OnPropertyChanged(nameof(CategoriesList));

        // The grid list is the Custom row followed by CategoriesList in the same order. For
        // example, categories A and B give Custom, A, B.
        CategoriesForGrid = new ObservableCollection<CategoryInstance>();
        var customСategoryInstance = new CategoryInstance(CUSTOM_CATEGORY, ElementId.InvalidElementId, BuiltInCategory.INVALID);
        customСategoryInstance.IsSelectable = false;
        CategoriesForGrid.Add(customСategoryInstance);
        foreach (var category in CategoriesList)
        {
            CategoriesForGrid.Add(category);
        }

        OnPropertyChanged(nameof(CategoriesForGrid));

        var topoTypes = CategoriesList.Where(x => x.BuildInCategory == (BuiltInCategory)(-2000908));

        FamilyCategoriesList = new List<CategoryInstance>();
        // Family categories come from Utilities.GetCategoriesForFamily and are only checked for
        // being model categories; neither the DirectShape check nor the three exclusions above
        // apply here.
        foreach (Category cat in _doc.Settings.Categories
               .Cast<Category>().Where(x => Utilities.GetCategoriesForFamily().Contains(x.BuiltInCategory))
               .OrderBy(x => x.Name)
               .ToList())
        {
            try
            {
                if (cat != null && cat.CategoryType == CategoryType.Model)
                {
                    CategoryInstance inst = new CategoryInstance(cat.Name, cat.Id, cat.BuiltInCategory);
                    FamilyCategoriesList.Add(inst);
                }

            }
            catch (Exception ex)
            {
                var a = ex.Message;
            }
        }

        FamilyCategoriesList = FamilyCategoriesList.OrderBy(x => x.Name).ToList();

        OnPropertyChanged(nameof(FamilyCategoriesList));

        // Unit choices in display order, with "Automatic detection" first at index 0.
        RhinoUnits = new List<RhinoUnitInstance>();
        RhinoUnits.Add(new RhinoUnitInstance("Automatic detection"));
        RhinoUnits.Add(new RhinoUnitInstance("Millimeters"));
        RhinoUnits.Add(new RhinoUnitInstance("Centimeters"));
        RhinoUnits.Add(new RhinoUnitInstance("Meters"));
        RhinoUnits.Add(new RhinoUnitInstance("Inches"));
        RhinoUnits.Add(new RhinoUnitInstance("Feet"));
        RhinoUnits.Add(new RhinoUnitInstance("Feet/Inches/Fractional Inches"));

        OnPropertyChanged(nameof(RhinoUnits));

        ImportAsCategory = true;
        IsShared = true;

        OnPropertyChanged(nameof(ImportAsCategory));
        OnPropertyChanged(nameof(IsShared));

        // The first entry pairs a label with a null style. Each subcategory of the Lines category
        // then adds one entry holding its projection graphics style, named after that style.
        InstancesParametersList = new List<InstanceProperty>();
        var linesCategory = _doc.Settings.Categories[BuiltInCategory.OST_Lines];
        var defaultItem = new InstanceProperty("(none graphical style)", null);
        InstancesParametersList.Add(defaultItem);
        foreach (Category subcategory in linesCategory.SubCategories)
        {
            var graphicalStyle = subcategory.GetGraphicsStyle(GraphicsStyleType.Projection);
            var temp_item = new InstanceProperty(graphicalStyle.Name, graphicalStyle);
            InstancesParametersList.Add(temp_item);
        }

        OnPropertyChanged(nameof(InstancesParametersList));

        AppliedMaterials = new List<string>();
        AppliedMaterials.Add("By settings");
        AppliedMaterials.Add("By layers");
        AppliedMaterials.Add("By series");

        OnPropertyChanged(nameof(AppliedMaterials));

        MaterialsComboboxItemSource = new List<string>();
        MaterialsComboboxItemSource.Add("By Category");
        MaterialsComboboxItemSource.Add("By Rhino Display Color");
        MaterialsComboboxItemSource.Add("By Manually");

        OnPropertyChanged(nameof(MaterialsComboboxItemSource));

        AppliedMaterialsForRevit = new List<string>();
        AppliedMaterialsForRevit.Add("Category");
        AppliedMaterialsForRevit.Add("Rhino Display Color");
        AppliedMaterialsForRevit.Add("Display Color");

        OnPropertyChanged(nameof(AppliedMaterialsForRevit));

        IsGroup = true;

        OnPropertyChanged(nameof(IsGroup));

        LoaddedFiles = new List<string>();

        LayerItems = new ObservableCollection<TreeItem>();

        OnPropertyChanged(nameof(LayerItems));

        // Worksets can only be edited when the document is workshared.
        IsWorkSetsEnabled = _doc.IsWorkshared;
        OnPropertyChanged(nameof(IsWorkSetsEnabled));

        WorksetsItems = new ObservableCollection<Workset>(Utilities.GetAllWorkets());
        CommentItems = new ObservableCollection<string>(Utilities.GetAllComments());

        PhasesItems = new ObservableCollection<Phase>(Utilities.GetAllPhases());

        ParameterGroups = new List<ForgeTypeId>();

        WorksetFilesDictionary = new Dictionary<string, Workset>();
        CommentFilesDictionary = new Dictionary<string, string>();

        OnPropertyChanged(nameof(LayerItems));
        OnPropertyChanged(nameof(RhinoUnits));
        StartAction();


    }

    public long SelectedItem = -1;
    /// <summary>
    /// Visits only objects that have at least one shape and looks up the element of the first shape
    /// id. ElementParameters is replaced and announced once for each such object, so after the loop
    /// it holds the value from the last one visited.
    /// </summary>
    public void GetAllInstanceParameters(List<RhinoObject> rhinoObjects)
    {
        List<RevitParameterInstance> builtInParameterNames = new List<RevitParameterInstance>();

        foreach (RhinoObject obj in rhinoObjects)
        {
            if (obj.Shapes != null && obj.Shapes.Count > 0)
            {

                Element element = _doc.GetElement(obj.Shapes.FirstOrDefault());
                foreach (Parameter parameter in element.Parameters)
                {
                    var a = (Parameter)parameter;
                }

                ElementParameters = new ObservableCollection<RevitParameterInstance>(builtInParameterNames);

                OnPropertyChanged(nameof(ElementParameters));

            }

        }

    }

    /// <summary>
    /// Finds the FamilySymbol with the given id among all family symbols and places an instance of
    /// it at the origin on the first level in LevelElementsList. It changes the document, so it
    /// needs an open transaction. GetAllCategoryParameters calls it inside one and rolls that back,
    /// so the instance never persists. Returns null if the symbol lookup throws.
    /// </summary>
    private FamilyInstance TryCreateFamilyInstance(ElementId FamilyId)
    {
        var fillteredElements = new FilteredElementCollector(_doc);
        fillteredElements.OfClass(typeof(FamilySymbol));
        FamilySymbol symbol = null;
        try
        {
            var elms = fillteredElements.Where(f => f.Id == FamilyId).ToList();
            symbol = (FamilySymbol)elms.FirstOrDefault();
        }
        catch (Exception ex)
        {
            var b = ex.ToString();
            return null;
        }

        // Revit does not allow placing an instance of an inactive symbol, so the symbol is
        // activated first.
        if (!symbol.IsActive)
        {
            symbol.Activate();
        }

        var targetLevel = (Level)_doc.GetElement(LevelElementsList.FirstOrDefault().ElementId);
        var instance = _doc.Create.NewFamilyInstance(new XYZ(0, 0, 0), symbol, targetLevel, StructuralType.UnknownFraming);
        return instance;
    }

    /// <summary>
    /// Collects the parameters a user could fill in on elements of the given categories. For each
    /// category it builds a throwaway element: a DirectShape when FamilyId is null, otherwise a
    /// family instance. It then reads that element's parameters and rolls everything back. The
    /// result holds one RevitParameterInstance per matching parameter per category, without
    /// de-duplication. For example, two categories that both expose Comments give two Comments
    /// entries.
    /// </summary>
    public List<RevitParameterInstance> GetAllCategoryParameters(List<Category> categories, ElementId FamilyId = null)
    {

        var parameterInstances = new List<RevitParameterInstance>();
        var categoryIds = new List<ElementId>();
        foreach (Category c in categories)
        {
            categoryIds.Add(c.Id);
        }

        var filterableParams = ParameterFilterUtilities
            .GetFilterableParametersInCommon(_doc, categoryIds)
            .ToList();

        var builtInParameterList = new List<BuiltInParameter>();

        foreach (ElementId param in filterableParams)
        {
            var element = _doc.GetElement(param);

            // Only ids whose integer value is a defined BuiltInParameter member are converted. Any
            // other id fails this check and is skipped.
            var test = Enum.IsDefined(typeof(BuiltInParameter), (int)param.Value);
            if (test == true)
            {
                var builtInParameter = (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), param.Value.ToString());
                builtInParameterList.Add(builtInParameter);
            }
        }

        using Transaction A_Transaction = new Transaction(_doc);
        // The transaction exists only so temporary elements can be created. It is rolled back on
        // both return paths, so the document is never changed.
        A_Transaction.Start("Load parameters");

        // ParameterGroups is rebuilt on each call and ends up holding the distinct groups of the
        // parameters collected in this call.
        ParameterGroups = new List<ForgeTypeId>();

        foreach (var category in categories)
        {
            ElementId cat_Id = category.Id;

            DirectShape ds = null;
            ParameterSet parameterSet = null;
            try
            {
                if (FamilyId == null)
                {
                    ds = DirectShape.CreateElement(_doc, cat_Id);
                    parameterSet = ds.Parameters;
                }
                else
                {
                    var instance = TryCreateFamilyInstance(FamilyId);

                    parameterSet = instance?.Parameters;
                }
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException e)
            {
                // When Revit rejects the category for a DirectShape, the code falls back to a
                // family instance. If that also throws, the transaction is rolled back and an
                // empty list is returned for all categories, including ones already processed.
                if (e.ParamName == "categoryId")
                {
                    try
                    {
                        var instance = TryCreateFamilyInstance(FamilyId);
                        parameterSet = instance.Parameters;
                    }
                    catch (Exception exp)
                    {
                        exp.ToString();
                        A_Transaction.RollBack();
                        return new List<RevitParameterInstance>();
                    }
                }
            }

            // A category that produced no element, for example because TryCreateFamilyInstance
            // returned null, is skipped instead of ending the loop.
            if (parameterSet == null)
            {
                continue;
            }

            foreach (Parameter roomParam in parameterSet)
            {
                var definition = (InternalDefinition)roomParam.Definition;
                var group_by = definition.GetGroupTypeId();
                var type_id = definition.GetTypeId();

                // A parameter is kept if it is a writable, user-modifiable string, or if it is one
                // of a few specific built-ins: phase created, phase demolished, instance comments,
                // or one given by raw value. All other parameter kinds are ignored.
                if ((roomParam.IsReadOnly == false && roomParam.UserModifiable && roomParam.StorageType == StorageType.String)
                    || definition.BuiltInParameter == (BuiltInParameter)(-1002053)
                    || definition.BuiltInParameter == BuiltInParameter.PHASE_CREATED
                    || definition.BuiltInParameter == BuiltInParameter.PHASE_DEMOLISHED
                    || definition.BuiltInParameter == (BuiltInParameter)(-1002053)
                    || definition.BuiltInParameter == BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)
                {
                    // Each group is added only once, in the order it is first met.
                    if (!ParameterGroups.Contains(group_by))
                    {
                        ParameterGroups.Add(group_by);
                    }

                    // Value is the temporary element's current string, so it reflects the default
                    // for a freshly created element. The workset, comment and phase lists are
                    // assigned by reference, so all instances share the view model's collections.
                    var instance = new RevitParameterInstance();
                    instance.Parameter = definition.BuiltInParameter;
                    instance.Name = definition.Name;
                    instance.BuiltInGroup = group_by;
                    instance.Value = roomParam.AsString();
                    parameterInstances.Add(instance);
                    instance.WorksetItems = WorksetsItems;
                    instance.CommentItems = CommentItems;
                    instance.PhaseItems = PhasesItems;
                }
            }
        }

        // Discards the temporary elements; only the collected names, groups and values survive.
        A_Transaction.RollBack();

        return parameterInstances;


    }

    
    #region Methods
    /// <summary>
    /// CallerMemberName fills in the calling property's name, so setters can call this without
    /// arguments.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>
    /// Reads the document currently active in the UI, which can differ from the _doc captured at
    /// construction if the user has switched documents. Returns null when no UIApplication was
    /// stored.
    /// </summary>
    public Document GetDoc()
    {
        return
            _uiApp != null
            ?
            _uiApp.ActiveUIDocument.Document
            : null;
    }


    /// <summary>
    /// Refills TopoTypesList for two categories. For the category given by raw value it lists
    /// ToposolidType elements; for floors it lists FloorType elements that are not foundation
    /// slabs. Both lists are sorted by name. For any other category the list is left as it was, but
    /// the change notification is still raised.
    /// </summary>
    public void UpdateTypes(BuiltInCategory category)
    {
        if (category == (BuiltInCategory)(-2001079))
        {
            TopoTypesList = new List<RevitTypeInstance>();

            var document = _uiApp.ActiveUIDocument.Document;
            FilteredElementCollector fillteredElements = new FilteredElementCollector(document);

            var filters = new List<ElementFilter>();
            filters.Add(new ElementClassFilter(typeof(ToposolidType)));

            var filterList = filters as IList<ElementFilter>;


            var multifilter = new LogicalOrFilter(filterList);

            var tempElements = fillteredElements.WherePasses(multifilter).ToList();
            tempElements = tempElements
                .OrderBy(x => x.Name)
                .ToList();

            foreach (var element in tempElements)
            {
                RevitTypeInstance instance = new RevitTypeInstance(element.Name, element.Id);
                TopoTypesList.Add(instance);

            }
        }
        if (category == BuiltInCategory.OST_Floors)
        {
            TopoTypesList = new List<RevitTypeInstance>();

            var document = _uiApp.ActiveUIDocument.Document;
            FilteredElementCollector fillteredElements = new FilteredElementCollector(document);

            var filters = new List<ElementFilter>();
            filters.Add(new ElementClassFilter(typeof(FloorType)));

            var filterList = filters as IList<ElementFilter>;


            var multifilter = new LogicalOrFilter(filterList);

            var tempElements = fillteredElements.WherePasses(multifilter).ToList();
            tempElements = tempElements
                .OrderBy(x => x.Name)
                .ToList();

            foreach (FloorType element in tempElements)
            {
                // Foundation-slab floor types are excluded, so the list offers only ordinary floor
                // types.
                if (!element.IsFoundationSlab)
                {
                    RevitTypeInstance instance = new RevitTypeInstance(element.Name, element.Id);
                    TopoTypesList.Add(instance);
                }
            }
        }

        OnPropertyChanged(nameof(TopoTypesList));
    }



    #endregion
    /// <summary>
    /// Raised by OnPropertyChanged; WPF bindings subscribe to it to refresh the view.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
}
