#nullable disable
/// <summary>
/// Carries no members; it exists only to satisfy the interface.
/// </summary>
internal sealed class DefaultHandler2 : IRefreshable2
{
}
