/// <summary>
/// Holds export state shared with the precondition.
/// </summary>
internal sealed class DefaultExportContext : IStateHolder
{
}
