/// <summary>
/// The key under which DynamicDelegateFactory caches a delegate type; it keeps the signature name
/// once it has been built.
/// </summary>
internal sealed class DelegateKey
{
    public string hw;
}
