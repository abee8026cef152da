using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace WizardPickObjects.MultiPickObject
{
    /// <summary>
    /// The settings of one pick-objects session: what is picked, with which filters and prompts, and
    /// what happens after a pick.
    /// </summary>
    public class PickProcessorOptions
    {
        /// <summary>
        /// An extra check on each element that the filters let through; the link instance is null
        /// for an element of the host document.
        /// </summary>
        public Func<RevitLinkInstance, Element, bool> AdditionalElementCheck { get; set; }

        public ActionAfterSelection CloseAfterPickObjectSelection { get; set; }

        public ActionAfterSelection CloseAfterRectangleSelection { get; set; }

        /// <summary>
        /// The graphics style whose line weight the highlight styles take; an invalid id lets the
        /// session create its own style.
        /// </summary>
        public ElementId DefaultCurvesGraphicStyleId { get; set; } = ElementId.InvalidElementId;

        public bool IteratingOverElementsByTab { get; set; }

        public ObjectType ObjectType { get; set; } = ObjectType.Element;

        public ISelectionFilter PickObjectSelectionFilter { get; set; }

        public string PromptPickObject { get; set; }

        public string PromptPickRectangle { get; set; }

        public ISelectionFilter RectangleSelectionFilter { get; set; }

        public bool RollbackChangesAfterSelection { get; set; }

        public bool SelectElementsInGroups { get; set; }

        public bool UseDirectShapeCurvesIterating { get; set; }

        public bool UseLinks { get; set; }

        /// <summary>
        /// Whether a click pick that the mouse drags turns into a rectangle selection (the window hook does it).
        /// </summary>
        public bool UsePickObjectToRectangleSwitch { get; set; } = true;

        public bool UseSubTransactions { get; set; }

        /// <summary>
        /// Whether the session ends after a pick.
        /// </summary>
        public enum ActionAfterSelection
        {
            StayActive,
            CloseAfterSelection,
            CloseAfterSelectionIfThereAreSelectedElements
        }
    }
}
