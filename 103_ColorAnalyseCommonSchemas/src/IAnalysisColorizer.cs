using System.Collections.Generic;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Misc;

/// <summary>
/// Sorts a source's mesh triangles into the ranges they fall in, by analysis type.
/// </summary>
internal interface IAnalysisColorizer
{
    Dictionary<EnvRangeElementNew, IList<SlopedFace>> BuildColorMap(IList<MeshTriangle> triangles, IList<EnvRangeElementNew> rangeElements, AnalysType analysType, AnalysisSource source);
}
