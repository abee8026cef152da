/*
 * Holds the terracing inputs in static fields shared by the dialog and the code that uses them.
 * SetSettingsByInterface opens WindowSettings, whose constructor prefills from these fields. After
 * Apply it takes the source elements and reads the dialog's controls back into the fields.
 * Cancelling, or any exception while reading, returns false. Reset restores the defaults.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using Terracing.Entities;
using Terracing.Extensions;

namespace Terracing.Settings
{
    static class TerracingSettings
    {
        /// <summary>
        /// Replaced with a new list on each assignment, never added to.
        /// </summary>
        public static List<Element> SourceElements = new List<Element>();
        public static ProductCategory ProductCategory = ProductCategory.Floor;
        /// <summary>
        /// Null makes the dialog select the first type of the category.
        /// </summary>
        public static ElementType ProductType = null;
        /// <summary>
        /// The four lengths are in internal units. The dialog converts them from internal units for
        /// display and stores what TryParse returns.
        /// </summary>
        public static double Step = 0;
        public static double HeightRoundOff = 0;
        public static double OffsetFromStepElevation = 0;
        public static double Overlapping = 0;

        /// <summary>
        /// Assigns a fresh list instead of clearing the old one, so a list handed out earlier is
        /// left unchanged.
        /// </summary>
        public static void Reset()
        {
            SourceElements = new List<Element>();
            ProductCategory = ProductCategory.Floor;
            ProductType = null;
            Step = 0;
            HeightRoundOff = 0;
            OffsetFromStepElevation = 0;
            Overlapping = 0;
        }

        public static bool SetSettingsByInterface()
        {
            var windowSettings = new Interface.WindowSettings();

            Tools.WindowTools.SetStartupLocation(GlobalVars.UIapp, windowSettings);
            // Blocks until the dialog closes. Its controls stay readable afterward.
            windowSettings.ShowDialog();

            // On cancel every field keeps its previous value.
            if (!windowSettings.ContinueTerracing) return false;

            try
            {
                var selectedElements = GlobalVars.UIdoc.Selection.GetElementIds().Select(x => GlobalVars.Doc.GetElement(x)).ToList();
                // Only floors and topography surfaces from the current selection count as sources.
                selectedElements = selectedElements.Where(x => x is Floor || x is Autodesk.Revit.DB.Architecture.TopographySurface).ToList();

                if (!selectedElements.Any())
                {
                    // If UIdoc is null this call is skipped, but the next line throws and the
                    // catch returns false. Cancelling the pick also throws and returns false.
                    GlobalVars.UIdoc?.SetGraphicalView();
                    SourceElements = GlobalVars.UIdoc.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, new Entities.Selections.SelectionFilters.SourceElementsSelectionFilter(), Common.MLService.Translate("msgSelectSourceElements")).Select(x => GlobalVars.Doc.GetElement(x)).ToList();
                }
                else SourceElements = selectedElements;

                // Relies on the combo box items being in ProductCategory enum order.
                ProductCategory = (ProductCategory)windowSettings.cbxCategory.SelectedIndex;
                // The type is matched by name only, across every element type in the document.
                // First() throws if nothing matches, and that is handled by the catch. With
                // duplicate names a type whose class matches the chosen category is preferred.
                ProductType = new FilteredElementCollector(GlobalVars.Doc).WhereElementIsElementType().OfClass(typeof(ElementType)).Cast<ElementType>().Where(x => x.Name.Equals((windowSettings.cbxProductType.SelectedItem as System.Windows.Controls.TextBlock).Text)).OrderBy(x => x.GetType().Name == ProductCategory.ToString() + "Type" ? 0 : 1).First();

                // The same variable is reused for all four fields and reset before each, so a field
                // whose text fails to parse gets 0.
                double parseValue = 0;

                // Parses the text as the dialog last formatted it, which includes unit text.
                GlobalVars.clOldConnector.TryParse(windowSettings.txbTerracingStep.Text, GlobalVars.Units, InternalUnitType.Length, ref parseValue);
                Step = parseValue;

                parseValue = 0;
                GlobalVars.clOldConnector.TryParse(windowSettings.txbHeightRoundOff.Text, GlobalVars.Units, InternalUnitType.Length, ref parseValue);
                HeightRoundOff = parseValue;

                parseValue = 0;
                GlobalVars.clOldConnector.TryParse(windowSettings.txbOffsetFromStepElevation.Text, GlobalVars.Units, InternalUnitType.Length, ref parseValue);
                OffsetFromStepElevation = parseValue;

                parseValue = 0;
                GlobalVars.clOldConnector.TryParse(windowSettings.txbOverlapping.Text, GlobalVars.Units, InternalUnitType.Length, ref parseValue);
                Overlapping = parseValue;
            }
            catch { return false; }

            // Reached only when selection, type lookup and parsing all finish without an
            // exception.
            return true;
        }
    }
}
