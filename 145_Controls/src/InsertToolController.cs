/*
 * Gathers the nine collaborators an insert tool uses and stores each constructor argument in a
 * field as given, with no null checks. uiDoc, doc, settingsRecord and isActive are not set by the
 * constructor, so they start at their default values, with isActive false.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class InsertToolController : IApplicationStarter
{
    private readonly IToolHost existingReferenceFloorPicker;
    private readonly IToolController existingTopoConversion;
    private readonly IElementProcessor existingTopoPoint;
    private UIDocument uiDoc;
    /// <summary>
    /// This field is not readonly, unlike the other injected services, so it can be replaced after
    /// construction.
    /// </summary>
    private IAsyncRunner asyncRunner;
    private readonly IWindowHost existingCreasePointPlacementSelected;
    private readonly IInnerLineStyler existingTopoPointStorage;
    private readonly ISketchEditor existingTopoPointSearcher;
    /// <summary>
    /// BorderCollector is a concrete type, unlike the collaborators typed as interfaces.
    /// </summary>
    private readonly BorderCollector existingPriorityCategoryCreator;
    private readonly ISelectionFilterFactory existingTopoPointRTree;
    private Document doc;
    private ElementSettingsRecord settingsRecord;
    private bool isActive;
    /// <summary>
    /// Parameters map one to one onto the fields in declaration order.
    /// </summary>
    public InsertToolController(IToolHost existingReferenceFloorPicker, IToolController existingTopoConversion, IElementProcessor existingTopoPoint, IAsyncRunner asyncRunner, IWindowHost existingCreasePointPlacementSelected, IInnerLineStyler existingTopoPointStorage, ISketchEditor existingTopoPointSearcher, BorderCollector existingPriorityCategoryCreator, ISelectionFilterFactory existingTopoPointRTree)
    {
        this.existingReferenceFloorPicker = existingReferenceFloorPicker;
        this.existingTopoConversion = existingTopoConversion;
        this.existingTopoPoint = existingTopoPoint;
        this.asyncRunner = asyncRunner;
        this.existingCreasePointPlacementSelected = existingCreasePointPlacementSelected;
        this.existingTopoPointStorage = existingTopoPointStorage;
        this.existingTopoPointSearcher = existingTopoPointSearcher;
        this.existingPriorityCategoryCreator = existingPriorityCategoryCreator;
        this.existingTopoPointRTree = existingTopoPointRTree;
    }
}
