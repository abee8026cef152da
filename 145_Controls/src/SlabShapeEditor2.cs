/*
 * Holds ten injected services for an IMeshAligner: face and edge providers, an R-tree indexer and
 * comparer, a borders analyser, a batch writer, a logger, a failure handler, a face analyzer and
 * an element connector. It also holds a document, a UI application and a millimetre tolerance.
 */
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SlabShapeEditor2 : IMeshAligner
{
    private readonly IFaceAnalyzer faceAnalyzer;
    private readonly IRTreeIndexer treeIndexer;
    private readonly ITopoBordersAnalyser viewAnalyser;
    private readonly IFaceProvider2 faceProvider;
    private readonly IRTreeXYZComparer comparer;
    private readonly IBatchWriter batchWriter;
    private readonly ILogger logger;
    private readonly IEdgeProvider2 edgeProvider;
    private readonly IFailureHandler2 failureHandler;
    private readonly IElementConnector elementConnector;
    /// <summary>
    /// Uses the full namespace because this file imports Autodesk.Revit.UI but not
    /// Autodesk.Revit.DB.
    /// </summary>
    private Autodesk.Revit.DB.Document _doc;
    private UIApplication uiApp;
    /// <summary>
    /// One millimetre in Revit's internal length unit, the foot: 1 / 304.8 = 0.0032808398950131233.
    /// The field is neither readonly nor const, so each instance can change it.
    /// </summary>
    double precisMillimeter = 0.0032808398950131233;
    public SlabShapeEditor2(IFaceAnalyzer faceAnalyzer, IRTreeIndexer treeIndexer, ITopoBordersAnalyser viewAnalyser, IFaceProvider2 faceProvider, IRTreeXYZComparer comparer, IBatchWriter batchWriter, ILogger logger, IEdgeProvider2 edgeProvider, IFailureHandler2 failureHandler, IElementConnector elementConnector)
    {
        this.faceAnalyzer = faceAnalyzer;
        this.treeIndexer = treeIndexer;
        this.viewAnalyser = viewAnalyser;
        this.faceProvider = faceProvider;
        this.comparer = comparer;
        this.batchWriter = batchWriter;
        this.logger = logger;
        this.edgeProvider = edgeProvider;
        this.failureHandler = failureHandler;
        this.elementConnector = elementConnector;
    }

}
