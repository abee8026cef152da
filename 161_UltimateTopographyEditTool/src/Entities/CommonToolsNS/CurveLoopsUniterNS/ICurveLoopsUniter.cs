/*
 * Declares uniting two curve lists in a Document into one curve list.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurveLoopsUniterNS
{
    internal interface ICurveLoopsUniter
    {
        IList<Curve> Unite(Document doc, IList<Curve> firstSet, IList<Curve> secondSet);
    }
}
