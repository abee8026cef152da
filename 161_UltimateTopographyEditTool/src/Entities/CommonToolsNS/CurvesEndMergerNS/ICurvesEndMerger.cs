/*
 * Takes a list of Revit curves and returns another curve list through a single MergeEnds call.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurvesEndMergerNS
{
    internal interface ICurvesEndMerger
    {
        IList<Curve> MergeEnds ( IList<Curve> curves );
    }
}
