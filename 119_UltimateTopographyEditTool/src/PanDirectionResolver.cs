using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

sealed class PanDirectionResolver : IPointProjector
{
    // Returns left-right-up-down vector depending on the direction of the given view
    public XYZ ProjectPoint(Direction2 direction, View v)
    {
        var axises = new List<XYZ>
        {
            XYZ.BasisX, XYZ.BasisX.Negate(), XYZ.BasisY, XYZ.BasisY.Negate(),
            XYZ.BasisZ, XYZ.BasisZ.Negate()
        };
        var axis = GetAxisInAccordanceWithDirection(direction, v);
        return axises.OrderBy(x => x.AngleTo(axis)).FirstOrDefault();
    }

    private XYZ GetAxisInAccordanceWithDirection(Direction2 direction, View v)
    {
        switch (direction)
        {
            case Direction2.Left:
                return v.RightDirection.Negate();
            case Direction2.Right:
                return v.RightDirection;
            case Direction2.Up:
                return v.UpDirection;
            case Direction2.Down:
                return v.UpDirection.Negate();
            default:
                throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
        }
    }
}
