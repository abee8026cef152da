/*
 * Unite turns a document and a TestGroup into a list of CurveLoops.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS;

public interface IContoursUniter
{
    IList<CurveLoop> Unite(Document doc, TestGroup testGroup);
}
