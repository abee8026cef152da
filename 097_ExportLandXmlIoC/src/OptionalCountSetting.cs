/// <summary>
/// Application gate that holds an optional count, null until assigned.
/// </summary>
internal sealed class OptionalCountSetting : IApplicationGate
{
    private int? _count;
}
