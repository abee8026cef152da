/*
 * Contract for an interactive curve drawing session in Revit. Start takes initial curves and a
 * sketch plane and returns a CurveDrawingResult. While drawing, events report preview changes,
 * added, removing and changed curves, and selection changes. Undo, redo and stopping are driven
 * from outside through the listed methods.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;
using CurveDrawerNS.PublicClassesNS;
using System;
using System.Collections.Generic;

namespace CurveDrawerNS.Entities.SelectionProviderNS;

public interface ICurveDrawerSelectionProvider
{
    CurveDrawingResult Start(UIApplication uiApp,
                              IList<Curve> initialCurves,
                              Plane plane);

    void StopDrawing();

    void UndoLast();

    void RedoLast();

    /// <summary>
    /// Options are optional and default to null.
    /// </summary>
    void InitDrawer(UIApplication uiApp, CurveDrawerManagerOptions? options = null);

    /// <summary>
    /// The caller supplies undo and redo behaviour as delegates: record a step, undo, redo, read
    /// and restore a history position, and report how many undo and redo steps are possible.
    /// </summary>
    void SetUndoRedoActions(Action addToUndoMethod,
                            Action undo,
                            Action redo,
                            Func<int> getCurrentPositionFunc,
                            Action<int> returnToPositionAction,
                            Func<int> getPossibleUndoCount,
                            Func<int> getPossibleRedoCount);

    bool IsInEditSketchMode();

    event Action TransactionCommittedRollbacked;

    void StopAfterFinish();

    event Action<IList<Curve>> PreviewCurveChanged;

    event Action<IList<EnvCurveElement>> CurveAdded;

    event Action<IList<EnvCurveElement>> CurveRemoving;

    event Action<IList<CurvesChangedArgs>> CurvesChanged;

    event Action<IList<EnvCurveElement>> SelectionChanged;

    #region alignment tools

    /// <summary>
    /// The alignment tools exchange lists of ControlPointData and have their own undo and redo
    /// methods, apart from the delegates given to SetUndoRedoActions.
    /// </summary>
    List<ControlPointData> GetAlignmentToolsResult();

    void SetAlignmentToolsData(List<ControlPointData> controlPointsData);

    void AlignmentToolsUndo();

    void AlignmentToolsRedo();

    #endregion
}
