/*
 * Declares a sketch-drawing mode that is set up and started from a UIApplication and exposes WPF
 * UserControl instances. It receives its undo/redo wiring as delegates rather than as a manager
 * object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS
{
    interface ICurveDrawerEditSketch
    {
        void Init(UIApplication uiApp);
        void Start(UIApplication uiApp);
        void SendStop();
        IList<UserControl> GetControls();
        /// <summary>
        /// Takes seven delegates in a fixed order: three Actions, a Func&lt;int&gt; for the current
        /// position, an Action&lt;int&gt; to return to a position, then two Func&lt;int&gt; counts;
        /// swapping same-typed arguments still compiles but mixes up their roles.
        /// </summary>
        void InitUndoRedoActions(Action undoLast, Action redLast, Action addToUndo, Func<int> getCurrentPositionFunc, Action<int> returnToPositionAction, 
            Func<int> getPossibleUndoCount, Func<int> getPossibleRedoCount);
        void UndoLast();
        void RedoLast();
        bool IsInEditSketchMode();
        void StopAfterFinish();
    }
}
