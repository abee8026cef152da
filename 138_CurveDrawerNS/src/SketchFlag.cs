/// <inheritdoc/>
internal sealed class SketchFlag : CurveToolBase2
{
    /// <summary>
    /// Mutable flag that stays false until something assigns it.
    /// </summary>
    private bool isEnabled;
}
