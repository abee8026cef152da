/*
 * Keeps the services a selection step works with, handed in through the constructor: setting
 * application, face and element selection, selection filter creation, highlighting, add-in control
 * and translated texts.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Selection = Autodesk.Revit.UI.Selection.Selection;

internal sealed class RevitSelectionHandler : IIdSelectionApplier
{
    private readonly ISettingApplier _settingApplier;
    private readonly IFaceSelector _faceSelector;
    private readonly ISelectionFilterFactory _selectionFilterFactory;
    private readonly IHighlightController _highlightController;
    private readonly IElementSelector _elementSelector;
    private readonly IAddinController _addinController;
    private readonly IMultilingualTextProvider _multiLan;
    /// <summary>
    /// These four Revit handles are not readonly and are not set by the constructor, so they are
    /// null right after construction.
    /// </summary>
    private UIApplication _uiApplication;
    private Selection _selection;
    private Document _document;
    private UIDocument _uiDocument;

    /// <summary>
    /// Stores each argument exactly as given, with no null checks, so a null service is simply kept
    /// as null.
    /// </summary>
    public RevitSelectionHandler(
        ISettingApplier settingApplier,
        IFaceSelector faceSelector,
        ISelectionFilterFactory selectionFilterFactory,
        IHighlightController highlightController,
        IElementSelector elementSelector,
        IAddinController addinController,
        IMultilingualTextProvider multiLan)
    {
        _settingApplier = settingApplier;
        _faceSelector = faceSelector;
        _selectionFilterFactory = selectionFilterFactory;
        _highlightController = highlightController;
        _elementSelector = elementSelector;
        _addinController = addinController;
        _multiLan = multiLan;
    }
}
