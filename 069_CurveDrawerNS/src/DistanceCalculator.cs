/// <summary>
/// Sealed IndexSource subclass that declares no members of its own.
/// </summary>
internal sealed class DistanceCalculator : IndexSource
{
}
