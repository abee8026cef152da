/*
 * Declares one operation that turns a list of VisiblePoint values, seen from a viewpoint XYZ, into
 * a list of VisibleContour results.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.VisibleContoursCollectorNS
{
    interface IVisibleContoursDefiner
    {
        IList<VisibleContour> Get(IList<VisiblePoint> visiblePoints, XYZ viewPoint);
    }
}
