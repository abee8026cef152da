/*
 * Keeps its services as readonly fields passed in through the constructor: color mapping,
 * materials, tessellation and range calculation. It also holds mutable per-run state, namely the
 * UI application, a surface source, the document, the analysis type and an element id. The
 * constructor leaves all of that state unset.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.MaterialsManagerNS;
using ColorAnalyseCommonSchemas.Misc;

internal sealed partial class TopographySurfaceBuilder : IGeometryProvider
{
    #region Private Members

    private readonly IAnalysisColorMapper _colorMapper;
    private readonly IMaterialsManager _materialsManager;
    private readonly ITessellationProcessor _tessellationProcessor;
    private readonly IRangeCalculator _rangeCalculator;
    private UIApplication _uiApplication;
    private SurfaceSource _surfaceSource;
    private Document _document;
    private AnalysType _analysisType;
    private ElementId _elementId;

    #endregion

    #region Constructors

    public TopographySurfaceBuilder(
        IAnalysisColorMapper colorMapper,
        IMaterialsManager materialsManager,
        ITessellationProcessor tessellationProcessor,
        IRangeCalculator rangeCalculator)
    {
        _colorMapper = colorMapper;
        _materialsManager = materialsManager;
        _tessellationProcessor = tessellationProcessor;
        _rangeCalculator = rangeCalculator;
    }

    #endregion
}
