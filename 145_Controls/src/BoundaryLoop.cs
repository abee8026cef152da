/*
 * Builds a boundary loop for a topo element by running a fixed sequence of resolve, collect and
 * mark steps over the wrapper's points, inner lines and curves, then choosing the topo kind and
 * adding extra creases. All of the constructor's work goes through overloaded helpers, so the
 * order of the calls below is the order in which the loop's state is filled in. A null wrapper
 * stops construction after the chained parameterless constructor, and the remaining fields keep
 * their default values.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Controls;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class BoundaryLoop
{
    private readonly IIntersectionFinder intersectionFinder;
    private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS.IRTreeXYZComparer compareXYZByCoordinates;
    private IList<XYZ> pointList;
    private Document doc;
    private readonly BorderCollector priorityCategoryCreator;
    private readonly CurveCollectionBuilder basePointStorage;
    private readonly CurveProvider creasePointList;
    private IToposolidBuilder cellIndexComparer;
    private readonly IInnerLineStyler topoPointStorage;
    private readonly IResultProvider2 topographySurfaceAreaProperties;
    private IList<XYZ> topoPoints;
    private readonly IElementProcessor topoPoint;
    private readonly IPointSampler topoPointAndCreateaseSearcherAndStorage;
    private readonly IGeometryBuffer transparencySetter;
    private readonly IElementPairLinker2 removeTopos;
    private readonly IResultProvider indexAndCellConverter;
    private readonly ICurveTrimmer topoSurfaceAndMeshConverter;
    private readonly NameProviderBase checkLeveller;
    private readonly IToposolidResolver checkLinearTranslationFee;
    private readonly IList<XYZ> cgalTopoPoints;
    private readonly ICurveMerger CGALTopoGenerator;
    private readonly IPointFilter cellIndexesByPointCloudCreator;
    private readonly IWindowHost creasePointPlacementSelected;
    private readonly ICurveMatcher pointsOverlapNeighbors;
    private readonly IList<Curve> creaseCurves;
    private readonly UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS.IAdditionalCreasesStorage additionalCreasesStorage;
    private IList<XYZ> creasePoints;
    private IList<XYZ> lineDirectionalPoints;
    private IList<Curve> mycurveArray;
    private IList<Face> faces;
    private bool bIsFaceAndReferencePointNotNull;
    private IList<Curve> curveArray;
    private IList<Curve> curves;
    private IList<Mesh> myMeshes;
    private ElementId id;
    private IList<CurveLoop> geometryObjects;
    private readonly TopoKind topoType;
    private bool isLeveled;
    private IList<Line> mylineArray;
    private bool isTopoIncised;
    private IList<Line> lineArray;
    private IList<Line> transparencys;
    private IList<Line> transparentLine;
    /// <summary>
    /// id goes to Resolve and is used again for the crease lookup. curveArray goes to Collect. type
    /// defaults to TopoKind.Invalid, which means the kind is taken from the window host.
    /// </summary>
    public BoundaryLoop(ITopoElementWrapper sender, ElementId id, IList<Curve> curveArray, IList<XYZ> cgalTopoPoints, IList<Curve> creaseCurves, TopoKind type = TopoKind.Invalid) : this()
    {
        // Returns before Initialize, so with a null sender cgalTopoPoints, creaseCurves and
        // topoType keep their default values.
        if (sender == null) return;
        Initialize(sender);
        this.cgalTopoPoints = cgalTopoPoints;
        this.creaseCurves = creaseCurves;
        Resolve(id);
        Resolve(sender.GetPoints().ToList());
        // The result of the parameterless Resolve is copied into a list before Collect receives
        // it.
        Collect(Resolve().ToList());
        Resolve(sender.GetPoints());
        Resolve(Collect(sender));
        Resolve(topoPointStorage.GetInnerLines());
        Collect(curveArray);
        Mark(Inspect(sender));
        Resolve(Resolve(sender));

        // Example: with the default TopoKind.Invalid the kind comes from
        // creasePointPlacementSelected.GetTopoKind(). Any other kind that is passed in is kept as
        // given.
        topoType = type == TopoKind.Invalid ? creasePointPlacementSelected.GetTopoKind() : type;

        // The sender's points are resolved again here, after topoType has been fixed.
        Resolve(sender.GetPoints());

        // Mark receives true when the existing curves, cast to Curve, do not match the crease
        // curves passed in, and false when they match.
        Mark(!pointsOverlapNeighbors.CurvesMatch(GetExistingCurves().Cast<Curve>().ToList(), creaseCurves));
        // Additional creases are looked up for the element with the constructor's id in doc, a
        // field that this constructor does not assign directly.
        AddCreases(additionalCreasesStorage.GetAdditionalCreases(doc.GetElement(id)));
    }
}
