/*
 * Builds a ContourBuilderApp, an ExternalAppBase that is also an IElementCreator, from eighteen
 * injected services. The shown code only stores each service in a readonly field of the same role,
 * so any later work by the object goes through these references. Construction leaves the document
 * and the iternal flag at their defaults, null and false.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ContourBuilderApp : ExternalAppBase, IElementCreator
{
    /// <summary>
    /// These readonly fields are assigned once in the constructor, in the same order as the
    /// parameter list, and cannot be replaced later, so a different service needs a new instance.
    /// </summary>
    private readonly IUsageCheck usageCheck;
    private readonly IToposolidBuilder toposolidBuilder;
    private readonly ISettingsApplier settingsApplier;
    private readonly IToposolidAttacher toposolidAttacher;
    private readonly ITopoEditor topoEditor;
    private readonly IToposolidHandler toposolidHandler;
    private readonly ContourStorage contourStorage;
    private readonly IFaceAnalyzer faceAnalyzer;
    private readonly IDrawingController drawingController;
    private readonly IToposolidResolver toposolidResolver;
    private readonly ILineMerger2 lineMerger;
    private readonly IToolHost toolHost;
    private readonly IPointFilter pointFilter;
    private readonly IRTreeXYZComparer comparer;
    private readonly PointFactory pointFactory;
    private readonly ElementResolver elementResolver;
    private readonly IRTreeIndexer treeIndexer;
    private readonly ILineGenerator lineGenerator;

    /// <summary>
    /// _doc is not set by the constructor, so it stays null until assigned; code that reads it must
    /// not assume a document exists right after construction.
    /// </summary>
    private Document _doc;
    private bool iternal;
    /// <summary>
    /// Each argument is stored as given, with no null check, so the constructor accepts a null
    /// service without error.
    /// </summary>
    public ContourBuilderApp(IUsageCheck usageCheck, IToposolidBuilder toposolidBuilder, ISettingsApplier settingsApplier, IToposolidAttacher toposolidAttacher, ITopoEditor topoEditor, IToposolidHandler toposolidHandler, ContourStorage contourStorage, IFaceAnalyzer faceAnalyzer, IDrawingController drawingController, IToposolidResolver toposolidResolver, ILineMerger2 lineMerger, IToolHost toolHost, IPointFilter pointFilter, IRTreeXYZComparer comparer, PointFactory pointFactory, ElementResolver elementResolver, IRTreeIndexer treeIndexer, ILineGenerator lineGenerator)
    {
        this.usageCheck = usageCheck;
        this.toposolidBuilder = toposolidBuilder;
        this.settingsApplier = settingsApplier;
        this.toposolidAttacher = toposolidAttacher;
        this.topoEditor = topoEditor;
        this.toposolidHandler = toposolidHandler;
        this.contourStorage = contourStorage;
        this.faceAnalyzer = faceAnalyzer;
        this.drawingController = drawingController;
        this.toposolidResolver = toposolidResolver;
        this.lineMerger = lineMerger;
        this.toolHost = toolHost;
        this.pointFilter = pointFilter;
        this.comparer = comparer;
        this.pointFactory = pointFactory;
        this.elementResolver = elementResolver;
        this.treeIndexer = treeIndexer;
        this.lineGenerator = lineGenerator;
    }


}
