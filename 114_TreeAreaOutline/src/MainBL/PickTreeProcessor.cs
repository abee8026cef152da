using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using MultiLan;
using TreeAreaOutline.Entities;
using TreeAreaOutline.Handlers.ApplicationHandlers;
using TreeAreaOutline.Handlers.WindowsHandlers;
using TreeAreaOutline.SelectionFilters;
using TreeAreaOutline.Settings;

namespace TreeAreaOutline.MainBL
{
    /// <summary>
    /// ProcessHandler.
    /// </summary>
    public static class PickTreeProcessor
    {
        /// <summary>
        /// The PickElements method.
        /// </summary>
        /// <param name="uiapp">Current UIApplication.</param>
        /// <param name="request">Current Model Request.</param>
        public static void PickElements(UIApplication uiapp, RequestId request)
        {
            TreeSelectionFilter treeFilter = new TreeSelectionFilter(request);
        }

        /// <summary>
        /// The PickRectangle method.
        /// </summary>
        /// <param name="uiapp">Current UIApplication.</param>
        /// <param name="request">Current Model Request.</param>
        public static void PickRectangle(UIApplication uiapp, RequestId request)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;

            TreeSelectionFilter treeFilter = new TreeSelectionFilter(request);

            while (true)
            {
                try
                {
                    // Loops until the pick is cancelled; any exception ends the loop.
                    List<Element> listElements = uidoc.Selection.PickElementsByRectangle(
                        treeFilter, Resource.PickPoints).ToList();

                    if (listElements.Any())
                    {
                        GlobalSettings.ViewDataModel.PickedElementsCountIsVisible = true;
                    }
                }
                catch (Exception)
                {
                    break;
                }
            }

            // Refreshes the panel for the current state once the loop has ended.
            ApplicationFacade.MakeRequestWithoutForm(GlobalSettings.CurrentState);
        }
    }
}
