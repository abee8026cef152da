using System;

/// <summary>
/// Undoable edit command; Type names the highlight target it affects.
/// </summary>
internal interface IEditCommand
{
    void Execute();
    void Undo();
    void Redo();
    TopographyEnums.HighlightTarget Type
    {
        get;
    }
    void Commit();
}
