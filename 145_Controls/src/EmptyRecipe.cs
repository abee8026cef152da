namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Stateless class with only an empty constructor; it implements ISettingsStore2.
/// </summary>
internal sealed class EmptyRecipe : ISettingsStore2
{
    public EmptyRecipe()
    {
    }
}
