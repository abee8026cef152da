/*
 * Holds one set of options for dispersing Revit elements: spacing, rotation, boundary and grid
 * values, the placement method, the families to place, host and level data, and assembly naming.
 * Simple values are auto-properties and the rest sit behind Get/Set method pairs; most setters
 * store what they are given without checks. CreateDefault yields a fresh instance with the
 * declared defaults. Clone builds a copy whose lists are new containers, while the Revit objects
 * they point to stay shared.
 */
using DisperseElementsNew.Common;
using DisperseElementsNew.Common.Entities.Data.MultipleFamilies;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;

internal sealed class DisperseSettings
{
    private bool _useCustomSpacing = false;
    private bool _keepInsideBoundary = false;
    private bool _alignToGrid = false;
    /// <summary>
    /// Defaults to 100; SetMaxAttempts accepts any value, including zero or a negative number.
    /// </summary>
    private int _maxAttempts = 100;
    private Element _baseElement = null;
    /// <summary>
    /// This list, _familyNames and _multipleFamiliesElements start empty rather than null, so
    /// Clone's ToList and Select calls have a list to copy on a fresh instance.
    /// </summary>
    private IList<ElementId> _selectedElementIds = new List<ElementId>();
    private FamilySymbol _placementFamily = null;
    private Element _targetElement = null;
    private Element _hostElement;
    private IList<string> _familyNames = new List<string>();
    private List<MultipleFamiliesElement> _multipleFamiliesElements = new List<MultipleFamiliesElement>();
    private string _plantingGroupName = string.Empty;
    private bool _keepHostAssociation = false;
    private Autodesk.Revit.DB.Level _referenceLevel;
    private int _hostCount = 0;
    private string _assemblyName = string.Empty;


    public DisperseSettings()
    {
    }


    public bool GetUseCustomSpacing() => _useCustomSpacing;


    public void SetUseCustomSpacing(bool _b) => _useCustomSpacing = _b;


    public double RotationAngle { get; set; } = 0;


    public bool IsRandomRotation { get; set; } = false;


    public double OffsetFromBoundary { get; set; } = 0;

    /// <summary>
    /// Defaults to UnitConstants.MetersToFeet, which is one meter in feet, Revit's internal length
    /// unit; GridWidth and NoOverlap use the same one-meter default.
    /// </summary>
    public double GridLength { get; set; } = UnitConstants.MetersToFeet;


    public double GridWidth { get; set; } = UnitConstants.MetersToFeet;


    public bool IsWidthAndLengthSame { get; set; } = false;


    public PlacementType PlacementMethod { get; set; } = PlacementType.Rectangular;


    public bool GetKeepInsideBoundary() => _keepInsideBoundary;


    public void SetKeepInsideBoundary(bool _b) => _keepInsideBoundary = _b;


    public bool GetAlignToGrid() => _alignToGrid;


    public void SetAlignToGrid(bool _b) => _alignToGrid = _b;


    public int GetMaxAttempts() => _maxAttempts;


    public void SetMaxAttempts(int _n) => _maxAttempts = _n;


    public double NoOverlap { get; set; } = UnitConstants.MetersToFeet;


    public double GridRotation { get; set; } = 0;


    public int Randomizing { get; set; } = 0;


    public Element GetBaseElement() => _baseElement;


    public void SetBaseElement(Element _e) => _baseElement = _e;


    /// <summary>
    /// Returns the stored list itself, so adding to or removing from it changes these settings
    /// directly.
    /// </summary>
    public IList<ElementId> GetSelectedElementIds() => _selectedElementIds;


    /// <summary>
    /// Keeps the caller's list object rather than a copy, so later changes the caller makes to that
    /// list show up here.
    /// </summary>
    public void SetSelectedElementIds(IList<ElementId> list) => _selectedElementIds = list;


    public FamilySymbol GetPlacementFamily() => _placementFamily;


    public void SetPlacementFamily(FamilySymbol fs) => _placementFamily = fs;


    public Element GetTargetElement() => _targetElement;


    public void SetTargetElement(Element e) => _targetElement = e;


    public Element GetHostElement() => _hostElement;


    public void SetHostElement(Element e) => _hostElement = e;


    public IList<string> GetFamilyNames() => _familyNames;


    public void SetFamilyNames(IList<string> e) => _familyNames = e;


    public bool IsMultipleFamilies { get; set; } = false;


    public List<MultipleFamiliesElement> GetMultipleFamiliesElements() => _multipleFamiliesElements;


    public void SetMultipleFamiliesElements(List<MultipleFamiliesElement> l) => _multipleFamiliesElements = l;


    public string GetPlantingGroupName() => _plantingGroupName;


    public void SetPlantingGroupName(string s) => _plantingGroupName = s;


    public bool AutomaticallyUpdateByPlantingGroup { get; set; } = true;


    public bool GetKeepHostAssociation() => _keepHostAssociation;


    public void SetKeepHostAssociation(bool _) => _keepHostAssociation = _;


    public Autodesk.Revit.DB.Level GetReferenceLevel() => _referenceLevel;

    public void SetReferenceLevel(Autodesk.Revit.DB.Level _l) => _referenceLevel = _l;


    public double OffsetFromLevel { get; set; }

    public bool IsFindMyHost { get; set; } = false;


    public int GetHostCount() => _hostCount;


    public void SetHostCount(int _p) => _hostCount = _p;


    public bool CreateAssembly { get; set; } = true;


    public string GetAssemblyName() => _assemblyName;


    /// <summary>
    /// A null name is stored as an empty string, so GetAssemblyName never returns null.
    /// </summary>
    public void SetAssemblyName(string _s) => _assemblyName = _s ?? string.Empty;


    /// <summary>
    /// Same as calling the constructor: every field and property keeps its declared default, for
    /// example MaxAttempts 100 and CreateAssembly true.
    /// </summary>
    public static DisperseSettings CreateDefault()
    {
        return new DisperseSettings();
    }


    /// <summary>
    /// Copies every field and property onto a new instance. Each list gets a fresh container, so
    /// adding or removing entries in one copy leaves the other untouched, and each
    /// MultipleFamiliesElement is copied through its own Clone. Element, FamilySymbol and Level
    /// references are passed as they are, so both copies point at the same Revit objects.
    /// </summary>
    public DisperseSettings Clone()
    {
        DisperseSettings _options = new DisperseSettings();
        _options.SetUseCustomSpacing(GetUseCustomSpacing());
        _options.RotationAngle = RotationAngle;
        _options.IsRandomRotation = IsRandomRotation;
        _options.OffsetFromBoundary = OffsetFromBoundary;
        _options.GridLength = GridLength;
        _options.GridWidth = GridWidth;
        _options.IsWidthAndLengthSame = IsWidthAndLengthSame;
        _options.PlacementMethod = PlacementMethod;
        _options.SetKeepInsideBoundary(GetKeepInsideBoundary());
        _options.SetAlignToGrid(GetAlignToGrid());
        _options.SetMaxAttempts(GetMaxAttempts());
        _options.NoOverlap = NoOverlap;
        _options.GridRotation = GridRotation;
        _options.Randomizing = Randomizing;
        _options.SetBaseElement(GetBaseElement());
        _options.SetSelectedElementIds(GetSelectedElementIds().ToList());
        _options.SetPlacementFamily(GetPlacementFamily());
        _options.SetTargetElement(GetTargetElement());
        _options.SetHostElement(GetHostElement());
        _options.SetFamilyNames(GetFamilyNames().ToList());
        _options.IsMultipleFamilies = IsMultipleFamilies;
        _options.SetMultipleFamiliesElements(GetMultipleFamiliesElements().Select(m => m.Clone()).ToList());
        _options.SetPlantingGroupName(GetPlantingGroupName());
        _options.AutomaticallyUpdateByPlantingGroup = AutomaticallyUpdateByPlantingGroup;
        _options.CreateAssembly = CreateAssembly;
        _options.SetKeepHostAssociation(GetKeepHostAssociation());
        _options.SetReferenceLevel(GetReferenceLevel());
        _options.OffsetFromLevel = OffsetFromLevel;
        _options.IsFindMyHost = IsFindMyHost;
        _options.SetHostCount(GetHostCount());
        _options.SetAssemblyName(GetAssemblyName());

        return _options;
    }
}
