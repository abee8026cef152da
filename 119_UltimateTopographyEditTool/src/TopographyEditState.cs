/*
 * Holds the tool's shared mode and selection state as plain fields behind IToolContext, with one
 * getter per field and setters mostly named ApplyState, overloaded by argument type. Callers write
 * a value before running a command, as the import view model does with CommandId.ImportList, and
 * later readers see only the last value written. Nothing is validated and no change is announced.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyEditState : IToolContext
{
    private CommandId _commandId;
    private PickState _pickState;
    private HighlightMode _highlightMode;
    private bool _isActive;
    private ToolStatus _toolStatus;
    private Direction2 _direction;
    private ElementFilter2 _elementFilter;
    private RangeBound _rangeBound;
    private System.Drawing.Point _additionalFormLocation;
    private bool _isClosedAdditional;
    /// <summary>
    /// Holds the caller's list reference exactly as passed to ApplyState, so GetViews returns that
    /// same list object.
    /// </summary>
    private IList<View> _views;
    private int _preSelectedLvlElevation;
    private int _preSelectedLvlElevationForWater;
    private ReferenceMatchMode _referenceMatchMode;
    private SketchEditMode _sketchEditMode;
    private BoolFlag _boolFlag;
    /// <summary>
    /// Reference-typed fields such as this one and the views list are null until applied;
    /// value-typed fields start at their defaults.
    /// </summary>
    private ElementId _classificationSchemeId;

    public MainMode MainMode { get; set; }

    public CommandId GetCommandId()
    {
        return _commandId;
    }

    public void ApplyState(CommandId value)
    {
        _commandId = value;
    }

    public PickState GetPickState()
    {
        return _pickState;
    }

    public void ApplyState(PickState value)
    {
        _pickState = value;
    }

    public HighlightMode GetHighlightMode()
    {
        return _highlightMode;
    }

    public void ApplyState(HighlightMode value)
    {
        _highlightMode = value;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    /// <summary>
    /// The overload decides the field. ApplyState(bool) sets the active flag, whereas
    /// SetLevel(bool) sets the closed flag for the additional form, so a bool must go through the
    /// right method name.
    /// </summary>
    public void ApplyState(bool value)
    {
        _isActive = value;
    }

    public ToolStatus GetToolStatus()
    {
        return _toolStatus;
    }

    public void ApplyState(ToolStatus value)
    {
        _toolStatus = value;
    }

    public Direction2 GetDirection()
    {
        return _direction;
    }

    public void ApplyState(Direction2 value)
    {
        _direction = value;
    }

    public ElementFilter2 GetElementFilter()
    {
        return _elementFilter;
    }

    public void ApplyState(ElementFilter2 value)
    {
        _elementFilter = value;
    }

    public RangeBound GetRangeBound()
    {
        return _rangeBound;
    }

    public void ApplyState(RangeBound value)
    {
        _rangeBound = value;
    }

    public System.Drawing.Point GetAdditionalFormLocation()
    {
        return _additionalFormLocation;
    }

    public void ApplyState(System.Drawing.Point value)
    {
        _additionalFormLocation = value;
    }

    public bool IsClosedAdditional()
    {
        return _isClosedAdditional;
    }

    public void SetLevel(bool value)
    {
        _isClosedAdditional = value;
    }

    /// <summary>
    /// IsOpened and Document are plain auto-properties with public setters, outside the getter and
    /// ApplyState pairs.
    /// </summary>
    public bool IsOpened { get; set; }
    public Document Document { get; set; }

    public IList<View> GetViews()
    {
        return _views;
    }

    public void ApplyState(IList<View> value)
    {
        _views = value;
    }

    public int GetPreSelectedLvlElevation()
    {
        return _preSelectedLvlElevation;
    }

    /// <summary>
    /// An int passed to ApplyState stores the preselected level elevation; the water variant is
    /// reached only through SetLevel(int).
    /// </summary>
    public void ApplyState(int value)
    {
        _preSelectedLvlElevation = value;
    }

    public int GetPreSelectedLvlElevationForWater()
    {
        return _preSelectedLvlElevationForWater;
    }

    public void SetLevel(int value)
    {
        _preSelectedLvlElevationForWater = value;
    }

    public ReferenceMatchMode GetReferenceMatchMode()
    {
        return _referenceMatchMode;
    }

    public void ApplyState(ReferenceMatchMode value)
    {
        _referenceMatchMode = value;
    }

    public SketchEditMode GetSketchEditMode()
    {
        return _sketchEditMode;
    }

    public void ApplyState(SketchEditMode value)
    {
        _sketchEditMode = value;
    }

    public BoolFlag GetBoolFlag()
    {
        return _boolFlag;
    }

    public void ApplyState(BoolFlag value)
    {
        _boolFlag = value;
    }

    public ElementId GetClassificationSchemeId()
    {
        return _classificationSchemeId;
    }

    public void ApplyState(ElementId value)
    {
        _classificationSchemeId = value;
    }
}
