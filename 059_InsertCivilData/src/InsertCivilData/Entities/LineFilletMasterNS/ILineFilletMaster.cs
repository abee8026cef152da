/*
 * Declares building a list of Revit curves from lines whose ends are already merged, together with
 * a list of XML point nodes.
 */
using InsertCivilData.Entities.MultiCurveNS;
using System.Collections.Generic;
using System.Xml;
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.LineFilletMasterNS
{
    internal interface ILineFilletMaster
    {
        IList<Curve> CreateFillets(IList<Line> linesWithMergedEnds, List<XmlNode> pointNodes);
    }
}
