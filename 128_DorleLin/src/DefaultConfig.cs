/// <summary>
/// Config with no members of its own, registered as the IConfig implementation.
/// </summary>
internal sealed class DefaultConfig : IConfig
{
}
