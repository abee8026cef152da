/*
 * Holds the state of one curve pick session. The constructor stores the drawer, pick, options and
 * element-cache collaborators and starts with an empty picked-curve list. The remaining fields,
 * such as precision, result, picked point, endpoint kind, selection filter and document, keep
 * their defaults until assigned.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.PublicClassesNS;
using WizardPickObjects.MultiPickObject;

/// <inheritdoc/>
internal sealed class CurvePickSession : PickSessionBase
{
    private readonly DrawerContext drawerContext;
    private readonly PickContext pickContext;
    private readonly OptionsProvider optionsProvider;
    private readonly ElementCache elementCache;
    private PickProcessor pickProcessor;
    /// <summary>
    /// Nullable, so a session can hold no precision value at all, as distinct from a value of zero.
    /// </summary>
    private double? precision;
    private PickResult pickResult;
    private XYZ pickedPoint;
    private EndpointKind endpointKind;
    private ISelectionFilter selectionFilter;
    private Document document;
    private IList<EnvCurveElement> pickedCurves;

    /// <summary>
    /// Callback that takes the list of picked curves; it is hidden from debugger variable windows.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Action<IList<EnvCurveElement>> curvesPicked;

    private CurveDrawerManagerOptions managerOptions;

    /// <summary>
    /// Initializes a new instance of the CurvePickSession class.
    /// </summary>
    public CurvePickSession(DrawerContext drawerContext, PickContext pickContext, OptionsProvider optionsProvider, ElementCache elementCache)
    {
        this.drawerContext = drawerContext;
        this.pickContext = pickContext;
        this.optionsProvider = optionsProvider;
        this.elementCache = elementCache;
        // Created empty here, so the list is not null even before any curve is picked.
        pickedCurves = new List<EnvCurveElement>();
    }
}
