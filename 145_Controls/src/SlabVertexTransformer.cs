/*
 * Builds toposolids from five injected services: a closed-curve detector, an element processor, a
 * point extractor, a vertex setter and a point sampler. These are fixed at construction.
 */
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SlabVertexTransformer: IToposolidBuilder
{
    private readonly IClosedCurveDetector _closedCurveDetector;
    private readonly IElementProcessor _sketch;
    private readonly IElementPointExtractor _geometryConverter;
    private readonly IVertexSetter _getInitPoints;
    private readonly IPointSampler _boolLineSegmentsParser;
    /// <summary>
    /// The document is not nullable, yet the constructor does not set it, so it holds null until
    /// assigned.
    /// </summary>
    private Document _document;

    public SlabVertexTransformer(IClosedCurveDetector closedCurveDetector, IElementProcessor sketch, IElementPointExtractor geometryConverter, IVertexSetter getInitPoints, IPointSampler boolLineSegmentsParser)
    {
        _closedCurveDetector = closedCurveDetector;
        _sketch = sketch;
        _geometryConverter = geometryConverter;
        _getInitPoints = getInitPoints;
        _boolLineSegmentsParser = boolLineSegmentsParser;
    }
}
