/// <summary>
/// Holds no members and no behavior.
/// </summary>
internal sealed class ReservedPlaceholder
{
}
