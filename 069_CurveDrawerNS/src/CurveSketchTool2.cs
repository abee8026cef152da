/*
 * Action dispatcher for sketching curves. The constructor receives the click handler, command
 * helper, curve provider, settings services, stage controller, point comparer and curve source.
 * The remaining fields hold per-run state: document and UI application, curve type, current shape,
 * a running flag, the last point, picked references and finish, cancel and refresh callbacks.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Common.XYZComparerNS;

internal sealed partial class CurveSketchTool2 : IActionDispatcher
{
    private readonly ClickPointHandler m_clickHandler;
    private readonly CommandHelper m_commandHelper;
    private readonly CurveProvider m_curveProvider;
    private readonly IAppSettingsService m_appSettings;
    private readonly IStageController m_stageController;
    private readonly ICurveSettings m_curveSettings;
    private readonly IRTreeXYZComparer m_xyzComparer;
    private readonly EnvCurveSource m_curveSource;
    private CurveShapeBase m_currentShape;
    private UIApplication m_uiApplication;
    private Document m_document;
    private CurveTypeKind m_curveType;
    private bool m_isRunning;
    private XYZ m_lastPoint;
    private IList<Reference> m_references;
    /// <summary>
    /// The finish callback receives a bool.
    /// </summary>
    private Action<bool> m_onFinished;
    private Action m_onCancel;
    private Action m_onRefresh;

    /// <summary>
    /// Stores only the injected services; the document, application, shape and callbacks stay null
    /// until set elsewhere.
    /// </summary>
    public CurveSketchTool2(ClickPointHandler clickHandler, CommandHelper commandHelper, CurveProvider curveProvider,
        IAppSettingsService appSettings, IStageController stageController, ICurveSettings curveSettings,
        IRTreeXYZComparer xyzComparer, EnvCurveSource curveSource)
    {
        m_clickHandler = clickHandler;
        m_commandHelper = commandHelper;
        m_curveProvider = curveProvider;
        m_appSettings = appSettings;
        m_stageController = stageController;
        m_curveSettings = curveSettings;
        m_xyzComparer = xyzComparer;
        m_curveSource = curveSource;
    }
}
