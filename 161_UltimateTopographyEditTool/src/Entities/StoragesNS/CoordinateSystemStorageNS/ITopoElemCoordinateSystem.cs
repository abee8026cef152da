/*
 * Converts points and curves to and from a coordinate system, with overloads for XYZ and Curve,
 * and lets the vertical direction be set.
 */
using UltimateTopographyEditTool.Common.EnumsNS;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS
{
    internal interface ITopoElemCoordinateSystem
    {
        XYZ TransformToSystem(XYZ point);
        XYZ TransformFromSystem(XYZ point);
        Curve TransformToSystem(Curve curve);
        Curve TransformFromSystem(Curve curve);

        void SetVerticalDirection(VerticalDirection verticalDirection);
    }
}
