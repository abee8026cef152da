using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Undoable edit command; Type names the highlight target it affects.
/// </summary>
internal interface IEditCommand
{
    void Execute();
    void Undo();
    void Redo();
    global::Controls.SelectedElementKind Type
    {
        get;
    }
    void Commit();
}
