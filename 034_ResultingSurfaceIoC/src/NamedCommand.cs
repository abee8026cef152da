namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// A command whose display name combines a numeric index with a free label; it starts as not done.
/// </summary>
internal sealed class NamedCommand : INamed
{
    private readonly int _index;
    private readonly string _label;
    private bool _isDone;
    private readonly UIApplication _application;
    private Document _doc;
    /// <summary>
    /// The initial text comes from the shared string lookup, not a literal.
    /// </summary>
    private string _text = StringLookup.fsm(-502847530);

    /// <summary>
    /// The document stays unset here; only the application, index and label are fixed at
    /// construction.
    /// </summary>
    public NamedCommand(UIApplication application, int index, string label)
    {
        _index = index;
        _label = label;
        _isDone = false;
        _application = application;
    }

    /// <summary>
    /// Builds the name from fixed lookup pieces around the index and the label, so changing the
    /// label alters only the middle part.
    /// </summary>
    public string Name => StringLookup.fsm(-502847978) + _index.ToString() + StringLookup.fsm(-502856534) + _label + StringLookup.fsm(-502856525);
}
