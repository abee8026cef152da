/// <summary>
/// A public, mutable, process-wide switch that starts switched on.
/// </summary>
static class RuntimeFlags
{
    public static bool IsFeatureEnabled = true;
}
