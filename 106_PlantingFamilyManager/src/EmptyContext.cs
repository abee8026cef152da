/// <summary>
/// Marker type with no members; it carries no state, so any instance stands for the same nothing.
/// </summary>
internal sealed class EmptyContext
{
}
