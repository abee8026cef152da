/*
 * Holds the tool's shared static state: the disabled Revit root window, the external event, both
 * tool windows, the plan views and the pending range entries. Reset returns everything to its
 * defaults.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Windows;

namespace ViewRangeControl.Entities {
    internal static class ViewRangeSettings {
        /// <summary>
        /// The lists are replaced with new instances, not cleared, so code still holding the old
        /// lists keeps their contents.
        /// </summary>
        public static void Reset() {
            CloseWindowRangeUI = false;
            WindowRoot = null;
            ExternalEvent = null;
            WindowViewsUI = null;
            WindowViewRange = null;
            ViewPlans = new List<ViewPlan>();
            ListViewRange = new List<ViewRangeManagement>();
        }

        public static Window WindowRoot = null;
        public static ExternalEvent ExternalEvent = null;
        public static Window WindowViewsUI = null;
        public static Window WindowViewRange = null;
        public static List<ViewPlan> ViewPlans = new List<ViewPlan>();
        public static List<ViewRangeManagement> ListViewRange = new List<ViewRangeManagement>();
        public static bool CloseWindowRangeUI = false;
    }
}
