/*
 * Mark storage that wraps an in-sketch-mode mark storage interface, which its constructor
 * receives.
 */
using CurveDrawerNS.Entities.Storages.InSketchModeMarkStorageNS;

/// <inheritdoc/>
internal sealed class SketchModeMarks : MarkStorageBase
{
    private readonly IInSketchModeMarkStorage markStorage;

    /// <inheritdoc/>
    public SketchModeMarks(IInSketchModeMarkStorage axisMarkStorage)
    {
        // Stored as given, with no null check.
        this.markStorage = axisMarkStorage;
    }
}
