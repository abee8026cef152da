/// <summary>
/// Declares an empty sealed type with no fields, members or behavior.
/// </summary>
internal sealed class EmptyMarker
{
}
