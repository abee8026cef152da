using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface OptionsProvider
{
    IList<Toposolid> Merge(IList<Toposolid> toposolids, IList<CurveLoop> curveLoops);
}
