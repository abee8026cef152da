/*
 * Declares GetMissed, which takes a reference list and a list to check of Revit Line objects and
 * returns a Line list.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.LineComparerNS
{
    internal interface ILineComparer
    {
        IList<Line> GetMissed(IList<Line> referenceLines, IList<Line> linesToCheck);
    }
}
