/*
 * Holds the settings for one line-scatter run, and RotateOption is a bindable rotation choice.
 * ArrayOptions stores values through getters and setters without checks. The one exception is the
 * path curve loop: setting it also builds a separate working loop. CreateDefault returns an
 * enabled instance, while the plain constructor leaves it disabled. Clone gives a copy that has
 * its own id list and path loops but shares the Revit element references.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using ScatterOptions;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class ArrayOptions
{
    /// <summary>
    /// Starts as an empty list, not null, so GetElementIds and Clone's ToList work on a fresh
    /// instance.
    /// </summary>
    private List<ElementId> ids = new List<ElementId>();
    private FamilySymbol chosenFamily = null;
    private FamilyInstance selectedFamilyInstance = null;
    private Element hostElement = null;
    /// <summary>
    /// pathLoop is the working copy that SetPathCurveLoop derives from pathCurveLoop, and
    /// SetPathLoop can also replace it directly.
    /// </summary>
    private CurveLoop pathLoop = null;
    private CurveLoop pathCurveLoop = null;
    /// <summary>
    /// Defaults to 20 until SetItemCount changes it; no range is enforced, so zero or negative
    /// counts are stored as given.
    /// </summary>
    private int itemCount = 20;
    private Level currentLevel = null;
    private int assemblyIndex = 0;
    private bool isEnabled = false;

    public bool KeepRelatedPosition { get; set; } = false;
    public List<ElementId> GetElementIds()
    {
        return ids;
    }
    public void SetElementIds(List<ElementId> value)
    {
        ids = value;
    }
    public FamilySymbol GetFamilySymbol()
    {
        return chosenFamily;
    }
    public void SetFamilySymbol(FamilySymbol value)
    {
        chosenFamily = value;
    }
    public FamilyInstance GetFamilyInstance()
    {
        return selectedFamilyInstance;
    }
    public void SetFamilyInstance(FamilyInstance value)
    {
        selectedFamilyInstance = value;
    }
    public Element GetHostElement()
    {
        return hostElement;
    }
    public void SetHostElement(Element value)
    {
        hostElement = value;
    }
    public CurveLoop GetPathLoop()
    {
        return pathLoop;
    }
    public void SetPathLoop(CurveLoop value)
    {
        pathLoop = value;
    }
    public CurveLoop GetPathCurveLoop()
    {
        return pathCurveLoop;
    }
    public void SetPathCurveLoop(CurveLoop value)
    {
        pathCurveLoop = value;
        // Keeps pathLoop a separate copy, so editing the working loop leaves the stored curve loop
        // unchanged. A null or no-longer-valid loop makes GetValueOrDefault return false, which
        // sets pathLoop to null.
        SetPathLoop((value?.IsValidObject).GetValueOrDefault() ? CurveLoop.CreateViaCopy(value) : null);
    }
    public ScatterMode PlacementMethod { get; set; } = ScatterMode.Regular;   //摆放方式
    public int GetItemCount()
    {
        return itemCount;
    }
    public void SetItemCount(int value)
    {
        itemCount = value;
    }
    public double DistanceBetweenItems { get; set; } = UnitConstants.MetersToFeet; //物体之间的距离
    public bool FlipDirection { get; set; } = false;  //翻转方向
    public bool AdaptToPathLength { get; set; } = false;
    public RotationMode RotateCondition { get; set; } = RotationMode.RandomRotation;    //旋转控制
    public double AdditionalAngle { get; set; } = 0;
    public int Randomizing { get; set; } = 0;
    public Level GetLevel()
    {
        return currentLevel;
    }
    public void SetLevel(Level value)
    {
        currentLevel = value;
    }
    public double OffsetFromLevel { get; set; } = 0;
    public bool IsFindMyHost { get; set; } = false;
    public int GetAssemblyIndex()
    {
        return assemblyIndex;
    }
    public void SetAssemblyIndex(int value)
    {
        assemblyIndex = value;
    }
    public bool CreateAssembly { get; set; } = true;
    public bool GetIsEnabled()
    {
        return isEnabled;
    }
    public void SetIsEnabled(bool value)
    {
        isEnabled = value;
    }
    /// <summary>
    /// The only path shown here that turns isEnabled on; new ArrayOptions() stays disabled.
    /// </summary>
    public static ArrayOptions CreateDefault()
    {
        var options = new ArrayOptions();
        options.SetIsEnabled(true);
        return options;
    }
    /// <summary>
    /// Copies plain settings by value. FamilySymbol, FamilyInstance, host element and Level stay
    /// shared references to the same Revit objects, while the element ids go into a new list.
    /// </summary>
    public ArrayOptions Clone()
    {
        var options = new ArrayOptions()
        {
            KeepRelatedPosition = this.KeepRelatedPosition,
            PlacementMethod = this.PlacementMethod,
            DistanceBetweenItems = this.DistanceBetweenItems,
            FlipDirection = this.FlipDirection,
            AdaptToPathLength = this.AdaptToPathLength,
            RotateCondition = this.RotateCondition,
            AdditionalAngle = this.AdditionalAngle,
            Randomizing = this.Randomizing,
            OffsetFromLevel = this.OffsetFromLevel,
            IsFindMyHost = this.IsFindMyHost,
            CreateAssembly = this.CreateAssembly
        };
        options.SetElementIds(this.GetElementIds().ToList());
        options.SetFamilySymbol(this.GetFamilySymbol());
        options.SetFamilyInstance(this.GetFamilyInstance());
        options.SetHostElement(this.GetHostElement());
        options.SetItemCount(this.GetItemCount());
        options.SetLevel(this.GetLevel());
        options.SetAssemblyIndex(this.GetAssemblyIndex());
        options.SetIsEnabled(this.GetIsEnabled());
        // A null or empty loop gives null. Otherwise the clone gets its own copy, and
        // SetPathCurveLoop copies that again into the clone's pathLoop, so no loop is shared with
        // the source.
        options.SetPathCurveLoop((GetPathCurveLoop()?.Any()).GetValueOrDefault() ? CurveLoop.CreateViaCopy(GetPathCurveLoop()) : null);
        return options;
    }
}

/// <summary>
/// Pairs a name and a RotationMode with a visibility flag for binding; every setter raises
/// PropertyChanged, even when the value is unchanged.
/// </summary>
internal sealed class RotateOption : System.ComponentModel.INotifyPropertyChanged
{
    private string nameProperty = string.Empty;
    private RotationMode rotateConditionProperty = RotationMode.RandomRotation;
    private bool isvisibleProperty = true;
    public RotateOption(string name, RotationMode rc, bool isVisible)
    {
        this.Name = name;
        this.RotateCondition = rc;
        this.IsVisible = isVisible;
    }
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
    public string Name
    {
        get { return this.nameProperty; }
        set
        {
            this.nameProperty = value;
            this.OnPropertyChanged("Name");
        }
    }
    public RotationMode RotateCondition
    {
        get { return this.rotateConditionProperty; }
        set
        {
            this.rotateConditionProperty = value;
            this.OnPropertyChanged("RotateCondition");
        }
    }
    public bool IsVisible
    {
        get { return this.isvisibleProperty; }
        set
        {
            this.isvisibleProperty = value;
            this.OnPropertyChanged("IsVisible");
        }

    }
    /// <summary>
    /// Goes through IsVisible so bindings hear about the change.
    /// </summary>
    public void SetVisibility(bool isGood)
    {
        this.IsVisible = isGood;
    }
}
