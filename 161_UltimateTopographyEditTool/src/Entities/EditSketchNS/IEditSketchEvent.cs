/*
 * Declares two event-style contracts with the same Init and Raise shape. One raises with a list of
 * CurveLoop, and the other raises with an ElementId and a PositionMark.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.EditSketchNS
{
    interface IEditSketchEvent
    {
        void Init();
        void Raise(IList<CurveLoop> curveLoops);
    }

    interface IEditSketchReturnEvent
    {
        void Init();
        void Raise(ElementId copyiedElemId, CommonToolsNS.UndoRedoManagerNS.PositionMark positionMark);
    }
}
