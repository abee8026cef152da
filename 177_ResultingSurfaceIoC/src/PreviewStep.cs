using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The preview step of the rectangle pick: while it runs, elements are scanned with the rectangle drawn on the view.
/// </summary>
internal sealed class PreviewStep(IResultApplier resultApplier) : IEditStep
{
    public void WhenConstructed(UIApplication application) => resultApplier.Apply(ScanOptions.WithRectangle);

    public void WhenFinished() => resultApplier.Apply(ScanOptions.Idle);
}
