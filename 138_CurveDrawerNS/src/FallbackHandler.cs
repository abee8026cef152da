/// <summary>
/// Declares no members; everything it does comes from HandlerBase.
/// </summary>
internal sealed class FallbackHandler : HandlerBase
{
}
