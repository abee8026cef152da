/*
 * Tree node holding a list of 3D points and a list of child nodes; both start empty, and the
 * setters store the given list itself.
 */
using System.Collections.Generic;

namespace DisperseElementsNew.Common; // the host's Autodesk.Revit.DB.PointNode is named by other global files

internal sealed class PointNode
{
    /// <summary>
    /// Hidden from the debugger so only the properties show.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private List<Point3D> points = new List<Point3D>();

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private List<PointNode> children = new List<PointNode>();

    public List<Point3D> Points
    {
        get => this.points;
        set => this.points = value;
    }

    public List<PointNode> Children
    {
        get => this.children;
        set => this.children = value;
    }
}
