using System;
using System.Windows.Controls;
using Autodesk.Revit.DB;

namespace RevitWPFConnector.Model.Interaction.CheckBoxElementsSelection
{
    public class CheckBoxElementSelectorOptions
    {
        /// <summary>
        /// Placement of the checkbox relative to the element.
        /// </summary>
        public CheckBoxAlignment CheckBoxAlignment = CheckBoxAlignment.ElementCenter;

        /// <summary>
        /// Called with the element id and the new checked state.
        /// </summary>
        public Action<ElementId, bool> CheckedAction;
    }
}
