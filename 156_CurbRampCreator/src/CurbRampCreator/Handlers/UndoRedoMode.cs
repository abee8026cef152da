namespace CurbRampCreator.Handlers
{
    /// <summary>
    /// The step the undo/redo control asked for, cleared once it has run.
    /// </summary>
    public enum UndoRedoMode
    {
        None,
        Undo,
        Redo
    }
}
