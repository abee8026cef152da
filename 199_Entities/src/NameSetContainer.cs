/// <summary>
/// Holds sets of names.
/// </summary>
internal sealed class NameSetContainer
{
}
