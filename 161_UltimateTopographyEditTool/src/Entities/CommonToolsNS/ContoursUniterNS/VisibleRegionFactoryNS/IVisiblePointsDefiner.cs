/*
 * Declares getting a VisiblePoint list from given points, an RTree of curves and a view point XYZ
 * in a Document.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RTree;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleRegionFactoryNS
{
    internal interface IVisiblePointsDefiner
    {
        IList<VisiblePoint> Get(Document doc, IList<VisiblePoint> points, RTree<Curve> curvesTree, XYZ viewPoint);
    }
}
