using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Shifts a set of topography points by a fixed offset and can revert the shift.
/// </summary>
internal sealed class ElementShifter : ICommandItem
{
    private readonly IList<ITopoPoint> _points;
    private readonly XYZ _offset;

    public ElementShifter(IList<ITopoPoint> points, XYZ offset)
    {
        _points = points;
        _offset = offset;
    }

    public string Name
    {
        get
        {
            return ResourceCache.bhv(2099180788);
        }
    }

    /// <summary>
    /// Execute applies the negated offset and Undo the offset itself, so the two calls cancel each
    /// other out.
    /// </summary>
    public void Execute()
    {
        ServiceLocator.eof().__nf4f4bf3a1c15412a4984efe1(_points, _offset.Negate());
    }

    public void Undo()
    {
        ServiceLocator.eof().__nf4f4bf3a1c15412a4984efe1(_points, _offset);
    }
}
