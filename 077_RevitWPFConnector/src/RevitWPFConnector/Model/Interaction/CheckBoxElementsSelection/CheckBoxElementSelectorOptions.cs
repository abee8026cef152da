using Autodesk.Revit.DB;
using System;

namespace RevitWPFConnector.Model.Interaction.CheckBoxElementsSelection
{
    /// <summary>
    /// Configuration options for the checkbox element selection.
    /// </summary>
    public class CheckBoxElementSelectorOptions
    {
        /// <summary>
        /// Specifies the alignment of checkboxes relative to the Revit elements.
        /// </summary>
        public CheckBoxAlignment CheckBoxAlignment;

        /// <summary>
        /// An action that gets invoked when the checkbox for a specific element is checked.
        /// </summary>
        public Action<ElementId, bool> CheckedAction;
    }
}
