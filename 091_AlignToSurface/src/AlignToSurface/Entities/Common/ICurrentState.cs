namespace AlignToSurface.Entities.Common
{
    /// <summary>
    /// The state that the window and the selection loop share while hosts are picked.
    /// </summary>
    public interface ICurrentState
    {
        bool IsHostSelectionStarted { get; set; }

        SelectionMode SelectionMode { get; set; }

        Status Status { get; set; }
    }
}
