namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;

/// <summary>
/// Tree node of 3D points, each able to hold child nodes of its own.
/// </summary>
internal sealed class PointNode
{
    #region Identity

    private List<Point3D> _points = new List<Point3D>();
    private List<PointNode> _children = new List<PointNode>(); 

    #endregion

    #region Interface

    public PointNode()
    {
    }

    public List<Point3D> Points
    {
        get
        {
            return _points;
        }

        // The setter replaces the list itself, so a null value leaves Points null.
        set
        {
            _points = value;
        }
    }

    public List<PointNode> Children
    {
        get
        {
            return _children;
        }

        set
        {
            _children = value;
        }
    } 

    #endregion
}
