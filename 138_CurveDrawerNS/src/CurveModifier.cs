/*
 * Curve editor derived from EnvCurveEditorBase. It holds the Revit application and document,
 * picking, value, geometry, sketch drawing, transaction and view navigation helpers, a ModifyType
 * and a sketch command. Every field is readonly, so each can be set only during construction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Misc;

internal sealed class CurveModifier : EnvCurveEditorBase
{
    private readonly UIApplication uiApplication;
    private readonly PlaneTracker planeTracker;
    private readonly Document document;
    private readonly ElementCache elementCache;
    private readonly CurveEventSource curveEventSource;
    private readonly PointPicker pointPicker;
    private readonly ValueProvider valueProvider;
    private readonly GeometryHelper geometryHelper;
    private readonly SketchDrawer sketchDrawer;
    private readonly TransactionRunner transactionRunner;
    private readonly ModifyType modifyType;
    private readonly IViewNavigator viewNavigator;
    private readonly SketchCommandBase sketchCommand;
}
