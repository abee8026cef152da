/*
 * Holds the tool's shared runtime state as read-write properties. It covers the modes, the escape
 * sender, the arrow and last screen point, the document and active views, loop counters, start and
 * restart kinds, the finish type and the initial element id. Every member is settable, so any
 * holder of the interface can change it.
 */
using System.Collections.Generic;
using System.Drawing;
using UltimateTopographyEditTool.Common.EnumsNS;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS
{
    internal interface ICurrentState
    {
        MainMode MainMode { get; set; }
        PostAction PostAction { get; set; }
        SelectionMode SelectionMode { get; set; }
        HighlightAction HighlightAction{ get; set; }
        bool IsReferenceSame { get; set; }
        EscSender EscSender { get; set; }
        Arrows MoveArrow { get; set; }
        MainSelectionMode MainSelectionMode { get; set; }
        PreliminaryPath PreliminaryPath { get; set; }
        /// <summary>
        /// Written fully qualified because both imported namespaces, System.Drawing and
        /// Autodesk.Revit.DB, declare a Point type, so a bare Point would be ambiguous.
        /// </summary>
        System.Drawing.Point LastPoint { get; set; }
        bool IsReset { get; set; }
        bool IsMainWindowActive { get; set; }
        Document Document { get; set; }
        IList<View> ActiveViews { get; set; }
        int PickObjectCycleNumber { get; set; }
        int SpecifyRegionLoopNumber { get; set; }
        StartMode StartMode { get; set; }
        RestartType RestartType { get; set; }
        FinishCreationType FinishCreationType { get; set; }
        ElementId InitialElementId { get; set; }
    }
}
