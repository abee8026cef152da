/*
 * Public contract uniting a TestGroup into a list of CurveLoop objects in a Document.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS
{
    public interface IContoursUniter
    {
        IList<CurveLoop> Unite(Document doc, TestGroup testGroup);
    }
}
