using System.Collections.Generic;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;

/// <summary>
/// The grouping of a slope analysis: faces by the slope range they fall in.
/// </summary>
internal abstract class GroupingBase : IFaceGrouper
{
    public abstract Dictionary<EnvRangeElementNew, IList<SlopedFace>> GroupFacesByElement(IList<MeshTriangle> triangles, IList<EnvRangeElementNew> elements, AnalysisSource source);
}
