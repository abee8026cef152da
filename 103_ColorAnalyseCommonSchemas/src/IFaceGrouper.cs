using System.Collections.Generic;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;

/// <summary>
/// Sorts a source's faces into the ranges they belong to.
/// </summary>
internal interface IFaceGrouper
{
    Dictionary<EnvRangeElementNew, IList<SlopedFace>> GroupFacesByElement(IList<MeshTriangle> triangles, IList<EnvRangeElementNew> elements, AnalysisSource source);
}
