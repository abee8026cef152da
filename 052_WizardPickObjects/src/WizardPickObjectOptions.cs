/// <summary>
/// State that the pick-objects session shares with its hooks and helpers.
/// </summary>
internal static class WizardPickObjectOptions
{
    /// <summary>
    /// The name of the direct shapes that the session creates as copies of linked elements.
    /// </summary>
    public const string DirectShapeName = "WizardPickObjects";

    /// <summary>
    /// Set while an Escape that the code itself sends is on its way, so that the cancelled pick is
    /// not taken for a cancel by the user.
    /// </summary>
    public static bool IsEscProgrammatically;

    /// <summary>
    /// Set by a tool that lets the session go on to a rectangle selection after its picks (the
    /// curve drawer's alignment tools clear it while they drag points).
    /// </summary>
    public static bool SwitchToRectangleSelection;
}
