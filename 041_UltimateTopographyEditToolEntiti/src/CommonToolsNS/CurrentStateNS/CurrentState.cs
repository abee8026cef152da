/*
 * Holds the tool's shared session state as plain settable properties: modes, the pending action,
 * selection and highlight settings, loop counters, the active document and views, and the starting
 * element id. It has no logic, so each value is only what a caller last assigned.
 */
using System.Collections.Generic;
using System.Drawing;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS
{
    internal class CurrentState : ICurrentState
    {
        public MainMode MainMode { get; set; }
        public PostAction PostAction { get; set; }
        public SelectionMode SelectionMode { get; set; }
        public HighlightAction HighlightAction { get; set; }
        public bool IsReferenceSame { get; set; }
        public EscSender EscSender { get; set; }
        public Arrows MoveArrow { get; set; }
        public MainSelectionMode MainSelectionMode { get; set; }
        public PreliminaryPath PreliminaryPath { get; set; }
        /// <summary>
        /// Fully qualified because Autodesk.Revit.DB also defines a Point type; this is an integer
        /// X/Y point, not a model coordinate.
        /// </summary>
        public System.Drawing.Point LastPoint { get; set; }
        public bool IsReset { get; set; }
        public bool IsMainWindowActive { get; set; }
        public Document Document { get; set; }
        public IList<View> ActiveViews { get; set; }
        public int PickObjectCycleNumber { get; set; }
        public int SpecifyRegionLoopNumber { get; set; }
        public StartMode StartMode { get; set; }
        public RestartType RestartType { get; set; }
        public FinishCreationType FinishCreationType { get; set; }
        public ElementId InitialElementId { get; set; }
    }
}
