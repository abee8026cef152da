/*
 * Runs tree selection in the active Revit document through a TreeSelectionFilter built from the
 * request id. PickRectangle keeps the rectangle prompt open until it throws. When a pick returns
 * anything, it shows the picked count on the shared GlobalSettings.ViewDataModel. It then passes
 * GlobalSettings.CurrentState to ApplicationFacade as the next request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using TreeAreaOutline.Handlers.ApplicationHandlers;
using TreeAreaOutline.SelectionFilters;
using TreeAreaOutline.Settings;

namespace TreeAreaOutline.MainBL
{
    public static class PickTreeProcessor
    {
        public static void PickElements(UIApplication uiapp, RequestId request)
        {
            TreeSelectionFilter selFilterObj = new TreeSelectionFilter(request);
        }

        public static void PickRectangle(UIApplication uiapp, RequestId request)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            TreeSelectionFilter selFilterObj = new TreeSelectionFilter(request);

            // Keeps the rectangle pick open until it is cancelled or fails, so the user can drag
            // several rectangles in a row.
            while (true)
            {
                try
                {
                    List<Element> pickedElements = uidoc.Selection.PickElementsByRectangle(
                        selFilterObj, "Please select Fell Regions by Rectangle.").ToList();

                    if (pickedElements.Any())
                    {
                        GlobalSettings.ViewDataModel.PickedElementsCountIsVisible = true;
                    }
                }
                catch (Exception)
                {
                    // Any exception ends the loop, including the one Revit raises when the user
                    // cancels the prompt.
                    break;
                }
            }

            // This runs only after the loop ends. The window's handlers set CurrentState and then
            // call WindowHandler.CancelSelection, so this call picks up the state they chose.
            ApplicationFacade.MakeRequestWithoutForm(GlobalSettings.CurrentState);
        }


    }
}
