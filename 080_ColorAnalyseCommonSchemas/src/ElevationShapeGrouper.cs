using System.Collections.Generic;
using ColorAnalyseCommonSchemas.Entities.ColorAnalyseCreatorNS.PreliminaryShapesGrouperNS.ElevationPreliminaryShapesGrouperNS;

/// <summary>
///     Класс для группировки фигур по отметкам
/// </summary>
internal sealed partial class ElevationShapeGrouper : IColoredMeshMapper, IMeshColorMapper
{
    /// <summary>
    /// Grouped by string key, then by range limit, each holding its triangles.
    /// </summary>
    private Dictionary<string, Dictionary<RangeLimit, IList<TrianglePoints>>> _groupedShapes;
}
