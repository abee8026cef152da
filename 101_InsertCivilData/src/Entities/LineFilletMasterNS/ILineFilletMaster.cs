/*
 * Turns lines whose ends are already merged, together with their XML point nodes, into civil
 * curves joined by fillets, and builds a parabola between two lines from given in and out lengths.
 */
using System.Collections.Generic;
using System.Xml;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MultiCurveNS;

namespace InsertCivilData.Entities.LineFilletMasterNS
{
    internal interface ILineFilletMaster
    {
        IList<CivilCurve> CreateFillets(IList<Line> linesWithMergedEnds, List<XmlNode> pointNodes);

        Curve CreateAstelsatracParabola(Line planeInLine, Line planeOutLine, double inLine,
            double outLine);
    }
}
