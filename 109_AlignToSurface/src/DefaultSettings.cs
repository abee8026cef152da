internal sealed partial class DefaultSettings : IAppStartup
{
    /// <summary>
    /// Starts as null, so "no value yet" is distinct from every number.
    /// </summary>
    private int? cachedValue;
}
