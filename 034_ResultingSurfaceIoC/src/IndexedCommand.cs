namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// Same shape as NamedCommand but without a label; the name depends only on the index.
/// </summary>
internal sealed class IndexedCommand : INamed
{
    private readonly int _index;
    private Document _doc;
    private readonly UIApplication _application;
    private bool _isDone;
    private string _text = StringLookup.fsm(-502850470);

    /// <summary>
    /// The document is left unset; only the application and index are fixed.
    /// </summary>
    public IndexedCommand(UIApplication application, int index)
    {
        _index = index;
        _application = application;
        _isDone = false;
    }

    /// <summary>
    /// The second lookup piece is the same one TopoCommandByIndex uses between its prefix and the
    /// index.
    /// </summary>
    public string Name => $"{StringLookup.fsm(-502850317)}{StringLookup.fsm(-502850351)}{_index}";
}
