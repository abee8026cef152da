namespace AlignToSurface.Entities.Common
{
    /// <summary>
    /// One per session (the container hands out the same instance), so the window's buttons reach the selection loop.
    /// </summary>
    public class CurrentState : ICurrentState
    {
        public bool IsHostSelectionStarted { get; set; }

        public SelectionMode SelectionMode { get; set; }

        public Status Status { get; set; }
    }
}
