using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on TopographyEditState, its implementation.
/// </summary>
internal interface IToolContext
{
    MainMode MainMode { get; set; }
    CommandId GetCommandId();
    void ApplyState(CommandId value);
    PickState GetPickState();
    void ApplyState(PickState value);
    HighlightMode GetHighlightMode();
    void ApplyState(HighlightMode value);
    bool IsActive();
    void ApplyState(bool value);
    ToolStatus GetToolStatus();
    void ApplyState(ToolStatus value);
    Direction2 GetDirection();
    void ApplyState(Direction2 value);
    ElementFilter2 GetElementFilter();
    void ApplyState(ElementFilter2 value);
    void ApplyState(RangeBound value);
    void ApplyState(System.Drawing.Point value);
    void SetLevel(bool value);
    Document Document { get; set; }
    IList<View> GetViews();
    void ApplyState(IList<View> value);
    void ApplyState(int value);
    void SetLevel(int value);
    ReferenceMatchMode GetReferenceMatchMode();
    void ApplyState(ReferenceMatchMode value);
    SketchEditMode GetSketchEditMode();
    void ApplyState(SketchEditMode value);
    void ApplyState(BoolFlag value);
    void ApplyState(ElementId value);
}
