namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Implementation of ISettingsRepository with no state.
/// </summary>
internal sealed class EmptyTopoTask : ISettingsRepository
{
    public EmptyTopoTask()
    {
    }
}
