using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Test helper that closes a document only when this instance recorded that it created one.
/// </summary>
internal sealed class DocumentDrawer : INamed
{
    private readonly int _index;
    private readonly UIApplication _uiApplication;
    private bool _documentCreated;
    private Document _fileName;

    public DocumentDrawer(UIApplication x, int y)
    {
        _index = y;
        _uiApplication = x;
        _documentCreated = false;
    }

    public string Name => string.Format(ResourceStrings.bct(81267354), ResourceStrings.bct(81267435), _index);

    public void CloseIfOpened()
    {
        if (_documentCreated)
        {
            // The null check guards the case where the created flag is set but no document was
            // stored.
            _fileName?.Close();
        }
    }
}
