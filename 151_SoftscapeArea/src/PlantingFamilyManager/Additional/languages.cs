namespace PlantingFamilyManager.Additional;

/// <summary>
/// The keys of the planting tools' messages that the softscape window translates (Localizer.Translate);
/// no part holds the table, so each key is its own name.
/// </summary>
internal static class languages
{
    internal const string Message_undoRedo_cancel = nameof(Message_undoRedo_cancel);
}
