using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Keeps the ids of the elements that the host reports failures on while the tracked transaction commits (the surface
/// creator deletes and builds them again another way); the warnings themselves are taken off, so no dialog stops the
/// build.
/// </summary>
internal sealed class ElementTracker : IElementTracker, IFailuresPreprocessor
{
    private readonly List<ElementId> _trackedIds = new List<ElementId>();

    public void Track(Transaction transaction)
    {
        _trackedIds.Clear();
        transaction.SetFailureHandlingOptions(transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(this));
    }

    public IList<ElementId> GetTrackedIds() => _trackedIds.ToList();

    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        foreach (FailureMessageAccessor failure in failuresAccessor.GetFailureMessages())
        {
            _trackedIds.AddRange(failure.GetFailingElementIds().Where(id => !_trackedIds.Contains(id)));
            if (failure.GetSeverity() == FailureSeverity.Warning)
                failuresAccessor.DeleteWarning(failure);
        }
        return FailureProcessingResult.Continue;
    }
}
