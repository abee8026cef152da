/// <summary>
/// Stateless class with only an empty constructor; it implements ISettingsStore2.
/// </summary>
internal sealed class EmptyRecipe : ISettingsStore2
{
    public EmptyRecipe()
    {
    }
}
