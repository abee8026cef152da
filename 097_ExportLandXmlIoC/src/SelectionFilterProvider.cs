/// <summary>
/// An ISelectionFilterProvider implementation whose body declares no members.
/// </summary>
internal sealed class SelectionFilterProvider : ISelectionFilterProvider
{
}
