namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
/// <summary>
/// Marker type with no members; it carries no state, so any instance stands for the same nothing.
/// </summary>
internal sealed class EmptyContext
{
}
