/// <summary>
/// An IElementFinder implementation whose body declares no members.
/// </summary>
internal sealed class ElementFinder : IElementFinder
{
}
