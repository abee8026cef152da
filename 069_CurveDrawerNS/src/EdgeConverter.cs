/// <summary>
/// Implements IEdgeConverter but declares no members of its own.
/// </summary>
internal sealed class EdgeConverter : IEdgeConverter
{
}
