/// <summary>
/// Implements IRefreshable2 without any members of its own.
/// </summary>
internal sealed class FallbackToolState : IRefreshable2
{
}
