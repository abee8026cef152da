/*
 * Public contract splitting a curve at one point, or at two points, into a list of curves.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.CurveSplitterNS
{
    public interface ICurveSplitter
    {
        IList<Curve> Split(Curve curve, XYZ point);
        IList<Curve> Split(Curve curve, XYZ firstPoint, XYZ secondPoint);
    }
}
