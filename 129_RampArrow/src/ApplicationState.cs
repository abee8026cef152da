internal static partial class ApplicationState
{
    /// <summary>
    /// Nullable, so "not set yet" stays distinct from any real state value.
    /// </summary>
    private static int? state;
}
