/// <summary>
/// Implementation of ISettingsRepository with no state.
/// </summary>
internal sealed class EmptyTopoTask : ISettingsRepository
{
    public EmptyTopoTask()
    {
    }
}
