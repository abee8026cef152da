/// <summary>
/// The key under which DelegateTypeFactory caches a delegate type; it keeps the signature name once
/// it has been built.
/// </summary>
internal sealed class DelegateCacheKey
{
    public string dql;
}
