using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class FallbackTestCase : INamed
{
    private readonly UIApplication application_;
    private readonly int index_;
    private Document document_;

    public FallbackTestCase(UIApplication application, int index)
    {
        this.application_ = application;
        this.index_ = index;
    }

    public string Name => ResourceStrings.GetString(81277262) + index_.ToString();

    private void InitDocument()
    {
        // This throws if no document is active, since there is no fallback here.
        document_ = application_.ActiveUIDocument.Document;
    }

    /// <summary>The fallback job only takes the active document.</summary>
    public StatusMessage Execute()
    {
        InitDocument();
        return StatusMessage.CreateSucceeded();
    }

    public void ReleaseResources()
    {
    }
}
