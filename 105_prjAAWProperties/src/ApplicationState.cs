using prjAAWProperties.Common;

internal static partial class ApplicationState
{
    /// <summary>
    /// The wall path tool's choice from its window (apply, cancel, finish), read by its handler.
    /// </summary>
    public static State CurrentState { get; set; }

    /// <summary>
    /// True once a value in the wall path tool's window changed after the last apply.
    /// </summary>
    public static bool IsViewModelInitialized { get; set; }
}
