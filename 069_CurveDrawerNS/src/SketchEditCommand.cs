/*
 * Curve tool for editing a sketch. It holds the Revit selection, UI document and application, a
 * filter factory, settings stores, pointer input, dimension and overlay services, curve stores, a
 * command runner, an element checker and a pick resolver. Only the curve list, the editing flag
 * and the counter can change after construction.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

internal sealed partial class SketchEditCommand : CurveToolBase
{
    /// <summary>
    /// Curves currently being edited; the only collection field that can be replaced.
    /// </summary>
    private IList<Curve> m_curves;
    private readonly Selection m_selection;
    private readonly ISelectionFilterFactory m_filterFactory;
    private readonly UIApplication m_uiApplication;
    private readonly CurveProvider2 m_curveProvider;
    private readonly CurveSettingsStore m_settingsStore;
    private readonly ClickPointHandler m_clickHandler;
    private readonly ICurveSettings m_curveSettings;
    private readonly CurveSource m_curveSource;
    private readonly IPointerInput m_pointerInput;
    private readonly DimensionService m_dimensionService;
    private readonly OverlayFactory m_overlayFactory;
    private bool m_isEditing;
    private readonly IStageController m_stageController;
    private readonly ICurveElementStore m_curveStore;
    private readonly CommandRunner m_commandRunner;
    private readonly CurveElementChecker m_elementChecker;
    private readonly IPickResolver m_pickResolver;
    /// <summary>
    /// Counter starting at zero, the default for an int field.
    /// </summary>
    private int m_counter;
    private readonly UIDocument m_uiDocument;
}
