/// <summary>
/// Static holder with no members.
/// </summary>
internal static class IteratorHolder
{
}
