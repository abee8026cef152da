namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// Differs from IndexedCommand only in the prefix lookup used for its name and in its initial text.
/// </summary>
internal sealed class TopoCommandByIndex : INamed
{
    private Document _doc;
    private readonly int _index;
    private bool _isDone;
    private readonly UIApplication _application;
    private string _text = StringLookup.fsm(-502857422);

    /// <summary>
    /// The document is left unset; only the application and index are fixed.
    /// </summary>
    public TopoCommandByIndex(UIApplication application, int index)
    {
        _isDone = false;
        _index = index;
        _application = application;
    }

    /// <summary>
    /// The name is the prefix, a separator shared with IndexedCommand, then the index.
    /// </summary>
    public string Name => $"{StringLookup.fsm(-502848260)}{StringLookup.fsm(-502850351)}{_index}";
}
