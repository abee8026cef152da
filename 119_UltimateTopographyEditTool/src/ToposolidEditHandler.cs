/*
 * Handles document and surface-type notifications for the topography edit: HandleDocument only
 * stores the document, and HandleArgs switches the type of the topography being edited. Of the
 * injected services, HandleArgs uses only the profile editor and the tool view controller.
 */
using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToposolidEditHandler : IDocumentHandler3
{
    private readonly IProfileEditor _profileEditor;
    private readonly IInterfaceManager _interfaceManager;
    private readonly ISegmentManager _segmentManager;
    private readonly IToolViewController _toolViewController;
    private readonly ITopographyBuilder _topographyBuilder;
    private readonly IElementSettingsAccessor _elementSettingsAccessor;
    private readonly IInvalidatable _invalidatable;
    private readonly ICurveIndex _curveIndex;
    private readonly IElementChecker _elementChecker;
    private Document _document;

    public ToposolidEditHandler(IProfileEditor profileEditor, IInterfaceManager interfaceManager, ISegmentManager segmentManager, IToolViewController toolViewController, ITopographyBuilder topographyBuilder, IElementSettingsAccessor elementSettingsAccessor, IInvalidatable invalidatable, ICurveIndex curveIndex, IElementChecker elementChecker)
    {
        _profileEditor = profileEditor;
        _interfaceManager = interfaceManager;
        _segmentManager = segmentManager;
        _toolViewController = toolViewController;
        _topographyBuilder = topographyBuilder;
        _elementSettingsAccessor = elementSettingsAccessor;
        _invalidatable = invalidatable;
        _curveIndex = curveIndex;
        _elementChecker = elementChecker;
    }

    /// <summary>
    /// Only keeps the reference; no work on the document happens here.
    /// </summary>
    public void HandleDocument(Document document)
    {
        _document = document;
    }

    /// <summary>
    /// Does nothing when the current type already equals the requested one; otherwise it sets the
    /// new type and marks the tool view busy only when that type is Toposolid, and not busy for any
    /// other type.
    /// </summary>
    public void HandleArgs(UltimateTopographyEditTool.Common.EnumsNS.TopoElemType surfaceKind)
    {
        ITopographyElement topography = _profileEditor.GetTopography();
        if (topography.Type.Equals(surfaceKind))
        {
            return;
        }

        topography.Type = surfaceKind;
        _toolViewController.SetBusy(topography.Type.Equals(UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Toposolid));
    }
}
