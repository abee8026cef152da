/*
 * Plain holder for a document hash, an element id, a view and an element, each settable through a
 * property.
 */
using System.Diagnostics;

using Autodesk.Revit.DB;

namespace ML;

public class _ChangeLog
{
    /// <summary>
    /// Backing fields are hidden from the debugger, so only the properties below show there;
    /// reference fields stay null until set.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int _docHash;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ElementId _id;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private View _view;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Element _el;
    
    public int docHash
    {
        get => _docHash;
        set => _docHash = value;
    }

    public ElementId id
    {
        get => _id;
        set => _id = value;
    }

    public View view
    {
        get => _view;
        set => _view = value;
    }

    public Element el
    {
        get => _el;
        set => _el = value;
    }
}
