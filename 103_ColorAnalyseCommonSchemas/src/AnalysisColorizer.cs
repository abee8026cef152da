/*
 * Builds, for each range element, the list of sloped faces that belong to it, using a face grouper
 * chosen by analysis type. Slope analyses resolve a GroupingBase and elevation analyses resolve a
 * LegendManager from the main container, and that grouper then does the grouping. Any other type
 * maps every range element to an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Misc;

internal sealed class AnalysisColorizer : IAnalysisColorizer
{
    public Dictionary<EnvRangeElementNew, IList<SlopedFace>> BuildColorMap(
        IList<MeshTriangle> triangles,
        IList<EnvRangeElementNew> rangeElements,
        AnalysType analysType,
        AnalysisSource source)
    {
        var faceGrouper = GetFaceGrouper(analysType);
        if (faceGrouper == null)
        {
            // ToDictionary throws if rangeElements holds the same element twice.
            return rangeElements.ToDictionary<EnvRangeElementNew, EnvRangeElementNew, IList<SlopedFace>>(
                m => m,
                m => new List<SlopedFace>());
        }

        return faceGrouper.GroupFacesByElement(triangles, rangeElements, source);
    }

    private IFaceGrouper? GetFaceGrouper(AnalysType analysType)
    {
        switch (analysType)
        {
            case AnalysType.Slope:
                return ColorAnalyseCommonSchemas.IoCContainerNS.IoCContainer.ResolveMain<GroupingBase>();
            case AnalysType.Elevation:
                return ColorAnalyseCommonSchemas.IoCContainerNS.IoCContainer.ResolveMain<LegendManager>();
            default:
                return null;
        }
    }
}
