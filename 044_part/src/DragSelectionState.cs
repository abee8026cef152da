using Autodesk.Revit.UI;

/// <summary>
/// Управление состоянием DragOnSelection
/// </summary>
internal static class DragSelectionState
{
    /// <summary>
    /// Состояние DragOnSelection до его отключения
    /// </summary>
    public static bool DragOnSelection;

    /// <summary>
    /// Запомнить и отключить DragOnSelection
    /// </summary>
    public static void DisableDragOnSelection()
    {
        // The current value is saved before it is set to false so it can be put back later.
        // Calling this twice saves false.
        var options = SelectionUIOptions.GetSelectionUIOptions();
        DragOnSelection = options.DragOnSelection;
        options.DragOnSelection = false;
    }

    /// <summary>
    /// Восстановить DragOnSelection
    /// </summary>
    public static void RestoreDragOnSelection()
    {
        var options = SelectionUIOptions.GetSelectionUIOptions();
        options.DragOnSelection = DragOnSelection;
    }
}
