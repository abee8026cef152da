/*
 * Reacts to the Revit selection and to ribbon state. CheckSelectionForWallEditor keeps the last
 * selection in SharedState and passes only newly selected walls that carry a given
 * extensible-storage schema to the wall command. CheckSelectionAndSetButtonVisibility shows or
 * hides ribbon panels and buttons, looked up by ids built around the tab name. It follows what
 * EnvironmentConnectorStatic reports about the document and selection, and returns whether
 * anything applies.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Microsoft.VisualBasic.CompilerServices;
using prjEnvironmentConnector;
using Selection = Autodesk.Revit.UI.Selection.Selection;
using Document = Autodesk.Revit.DB.Document;
using Wall = Autodesk.Revit.DB.Wall;
using ComponentManager = Autodesk.Windows.ComponentManager;

namespace Environment
{
    public class CheckSelection
    {
        public static void CheckSelectionForWallEditor(UIDocument uidoc, Document doc)
        {
            // Keeps only walls, and of those only the ones that hold data for the schema whose
            // Guid is decoded here.
            var filter = new LogicalAndFilter(
                new ElementClassFilter(typeof(Wall)),
                new ExtensibleStorageFilter(new Guid(StringDecoder.Decode(1483169500)))
            );

            // Collect all wall elements that pass the filter
            var wallElements = new FilteredElementCollector(doc).WherePasses(filter).ToElements();
            var currentSelection = uidoc.Selection.GetElementIds();
            // Ids that were already in the stored selection are dropped first, so a wall that
            // stays selected does not trigger the command again. Of the new ids, only those found
            // among the filtered walls are kept. Example: stored {1,2}, current {2,3,4}, where 3
            // is a schema wall and 4 is not, gives [3].
            var selectedElementIds =
                currentSelection.Except(SharedState.SelectedElementIds).ToList().Where(id =>
                    {
                        return wallElements.Any(element => element.Id == id);
                    })
                    .ToList();
            // Stored whether or not any new wall was found, so the next call compares against this
            // selection.
            SharedState.SelectedElementIds = currentSelection;
            if (selectedElementIds.Any())
            {
                Finder.GetWallsCommand.Run(doc, selectedElementIds);
            }
        }
    }

    public class CheckSelectionAndSetButtonVisibility
    {
        public static bool ModifyTopoButtonsVisibility(Document doc, Selection sel, string ApiTabName)
        {
            var Ribbon = ComponentManager.Ribbon;
            // Each id is a decoded prefix, then the tab name, then a decoded suffix. All buttons
            // share one prefix and differ only in their suffix.
            var panelModify = RibbonPanelHelper2.FindPanelById(
                StringDecoder.Decode(1483169527) + ApiTabName + StringDecoder.Decode(1483169434),
                StringDecoder.Decode(1483169412));
            var buttonMatchRef22 = RibbonPanelHelper2.FindItemById(panelModify,
                StringDecoder.Decode(1483169457) + ApiTabName + StringDecoder.Decode(1483169360));
            var buttonMatchRef23 = RibbonPanelHelper2.FindItemById(panelModify,
                StringDecoder.Decode(1483169457) + ApiTabName + StringDecoder.Decode(1483169395));
            var needTopoButtonsDoVisible =
                EnvironmentConnectorStatic.NeedTopoButtonsDoVisibleInModifyPanel(doc, sel);
            // When the topo buttons apply, the panel and both buttons are shown. Before 2024 that
            // ends the check and the method returns true.
            if (needTopoButtonsDoVisible)
            {
                panelModify.IsVisible = true;
                buttonMatchRef22.IsVisible = true;
                buttonMatchRef23.IsVisible = true;
                if (Convert.ToInt32(doc.Application.VersionNumber) < 2024)
                {
                    return true;
                }
            }

            object buttonMatchRef24 = null;

            // From 2024 on, a third button is looked up. Its visibility is set through late
            // binding with a decoded member name instead of a typed property.
            if (Convert.ToInt32(doc.Application.VersionNumber) >= 2024)
            {
                buttonMatchRef24 = RibbonPanelHelper2.FindItemById(panelModify,
                    StringDecoder.Decode(1483169457) + ApiTabName + StringDecoder.Decode(1483169294));
                var needMatchRefButtonDoVisible =
                    EnvironmentConnectorStatic.NeedMatchRefButtonDoVisibleInModifyPanel(doc, sel);

                // If the match-reference button applies, the panel stays visible. The topo buttons
                // are hidden unless they also apply, and true is returned either way.
                if (needMatchRefButtonDoVisible)
                {
                    NewLateBinding.LateSet(buttonMatchRef24, null, StringDecoder.Decode(1483169758),
                        new object[] { true }, null, null);
                    panelModify.IsVisible = true;
                    panelModify.IsVisible = true;
                    if (!needTopoButtonsDoVisible)
                    {
                        buttonMatchRef22.IsVisible = false;
                        buttonMatchRef23.IsVisible = false;
                    }

                    return true;
                }
            }

            // Fall-through means the match-reference button does not apply. The topo buttons are
            // hidden unless they apply, and on 2024+ the match-reference button is hidden.
            if (buttonMatchRef22 != null && !needTopoButtonsDoVisible) buttonMatchRef22.IsVisible = false;
            if (buttonMatchRef23 != null && !needTopoButtonsDoVisible) buttonMatchRef23.IsVisible = false;

            if (buttonMatchRef24 != null && Convert.ToInt32(doc.Application.VersionNumber) >= 2024)
            {
                NewLateBinding.LateSet(buttonMatchRef24, null, StringDecoder.Decode(1483169758),
                    new object[] { false }, null, null);
            }

            // On 2024 and later, reaching this line means the match-reference check was false, so
            // the result rests only on the topo check.
            return needTopoButtonsDoVisible;
        }

        /// <summary>
        /// Uses the same topo check for a different panel with a single button. Both are shown when
        /// the check holds and hidden otherwise, and the return value equals the check.
        /// </summary>
        public static bool UltimaButtonsVisibility(Document doc, Selection sel, string ApiTabName)
        {
            var Ribbon = ComponentManager.Ribbon;
            var panelModify = RibbonPanelHelper2.FindPanelById(
                StringDecoder.Decode(1483169527) + ApiTabName + StringDecoder.Decode(1483169742),
                StringDecoder.Decode(1483169788));
            var buttonEnv_wall_editor = RibbonPanelHelper2.FindItemById(panelModify,
                StringDecoder.Decode(1483169457) + ApiTabName + StringDecoder.Decode(1483169774));
            var needTopoButtonsDoVisible =
                EnvironmentConnectorStatic.NeedTopoButtonsDoVisibleInModifyPanel(doc, sel);
            if (needTopoButtonsDoVisible)
            {
                panelModify.IsVisible = true;
                buttonEnv_wall_editor.IsVisible = true;
                return true;
            }

            panelModify.IsVisible = false;
            buttonEnv_wall_editor.IsVisible = false;
            return false;
        }
    }
}
