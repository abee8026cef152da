using System.Collections.Generic;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;

/// <summary>
/// The grouping of an elevation analysis: the pieces of the triangles between each range's heights,
/// kept from Prepare to Clear.
/// </summary>
internal abstract class LegendManager : IFaceGrouper
{
    public abstract void Clear();

    public abstract Dictionary<EnvRangeElementNew, IList<SlopedFace>> GroupFacesByElement(IList<MeshTriangle> triangles, IList<EnvRangeElementNew> elements, AnalysisSource source);

    public abstract void Prepare();
}
