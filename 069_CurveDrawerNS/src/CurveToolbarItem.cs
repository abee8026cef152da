/// <summary>
/// Declares no members of its own and only implements IElementSelector.
/// </summary>
internal sealed class CurveToolbarItem: IElementSelector
{
}
