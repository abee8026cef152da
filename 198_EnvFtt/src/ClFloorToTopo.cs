/*
 * Drives the Visibility ConvertFloorsButton calls from the current Revit document and selection.
 * Application_SelectionChanged stores the active UIDocument in the shared static cUIDocument and
 * calls Refresh. SelectionChangedEvent, which Subscribe attaches to the Modify ribbon tab's
 * PropertyChanged, also calls Refresh, but only when the tab's Title changes. Refresh hands a
 * valid document and its selection to Visibility.ConvertFloorsButtonVisibility; in every other
 * case it calls ConvertFloorsButtonSetUnVisibility. An exception inside ViewAtiv or the tab
 * handler detaches that handler from the tab.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Windows;
using Microsoft.VisualBasic.CompilerServices;

namespace EnvFtt
{
    public class ClFloorToTopo
    {
        private const string ModifyTabName = "Modify";

        private const string PropertyName = "Title";

        public List<string> ElementIdList;

        public bool IsEnabled;

        public List<Element> SelectedElements;

        /// <summary>
        /// Looked up once when the type initializes. It stays null if the ribbon has no tab with Id
        /// "Modify" at that moment, so the methods below look it up again before use.
        /// </summary>
        private static RibbonTab _modifyTab = Enumerable.FirstOrDefault(ComponentManager.Ribbon.Tabs, x => x.Id.Equals("Modify"));

        /// <summary>
        /// Shared by every static method here and set only by Application_SelectionChanged. Refresh
        /// therefore reads the document that was last active and valid, or null before the first
        /// selection event.
        /// </summary>
        public static UIDocument cUIDocument = null;

        public ClFloorToTopo()
        {
            this.ElementIdList = new List<string>();
            this.SelectedElements = new List<Element>();
            this.IsEnabled = false;
        }

        /// <summary>
        /// Adds SelectionChangedEvent to the Modify tab's PropertyChanged. Calling this twice adds
        /// the handler twice, so each Title change would then run Refresh twice.
        /// </summary>
        public static void Subscribe()
        {
            if ((ClFloorToTopo._modifyTab==null))
            {
                ClFloorToTopo._modifyTab = Enumerable.FirstOrDefault<RibbonTab>(ComponentManager.Ribbon.Tabs, (RibbonTab x) => x.Id.Equals("Modify"));
            }
            ClFloorToTopo._modifyTab.PropertyChanged += new PropertyChangedEventHandler(ClFloorToTopo.SelectionChangedEvent);
        }

        public static void Unsubscribe()
        {
            if ((ClFloorToTopo._modifyTab==null))
            {
                ClFloorToTopo._modifyTab = Enumerable.FirstOrDefault<RibbonTab>(ComponentManager.Ribbon.Tabs, (RibbonTab x) => x.Id.Equals("Modify"));
            }
            // A new delegate for the same static method compares equal to the one added in
            // Subscribe, so this removes one earlier subscription. If there is none, nothing
            // changes.
            ClFloorToTopo._modifyTab.PropertyChanged -= new PropertyChangedEventHandler(ClFloorToTopo.SelectionChangedEvent);
        }

        /// <summary>
        /// Runs Refresh on demand. If Refresh throws, the tab handler is removed so later Title
        /// changes no longer call Refresh, and the exception is not rethrown.
        /// </summary>
        public static void ViewAtiv()
        {
            try
            {

                ClFloorToTopo.Refresh();


            }
            catch (Exception ex1)
            {
                // SetProjectError and ClearProjectError set and then reset the Visual Basic Err
                // state; the exception goes no further than this.
                ProjectData.SetProjectError(ex1);
                Exception exception = ex1;
                if ((ClFloorToTopo._modifyTab==null))
                {
                    ClFloorToTopo._modifyTab = Enumerable.FirstOrDefault<RibbonTab>(ComponentManager.Ribbon.Tabs, (RibbonTab x) => x.Id.Equals("Modify"));
                }
                if (!(ClFloorToTopo._modifyTab==null))
                {
                    ClFloorToTopo._modifyTab.PropertyChanged -= new PropertyChangedEventHandler(ClFloorToTopo.SelectionChangedEvent);
                }
                ProjectData.ClearProjectError();
            }
        }

        public static void Refresh()
        {
            // flag records whether reading Document.IsValidObject threw, as it does when
            // cUIDocument is null. When it threw, the valid-document branch is skipped.
            bool flag = false;
            try
            {
                bool isValidObject = ClFloorToTopo.cUIDocument.Document.IsValidObject;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Exception exception1 = ex;
                flag = true;
                ProjectData.ClearProjectError();
            }
            if ((!flag))
            {
                UIDocument document = ClFloorToTopo.cUIDocument;
                // If the document is null at either level, the chain gives a null bool?, and
                // GetValueOrDefault turns that into false. So only a non-null, valid document
                // reaches the ConvertFloorsButtonVisibility call.
                bool? nullable = ((document==null) ? null : ((document.Document==null) ? null : new bool?(document.Document.IsValidObject)));
                if (nullable.GetValueOrDefault())
                {
                    Visibility.ConvertFloorsButtonVisibility(ClFloorToTopo.cUIDocument.Document, ClFloorToTopo.cUIDocument.Selection);
                    return;
                }
            }
            // Reached when the read threw, the document is null, or IsValidObject is false.
            // cUIDocument is passed as it stands and may be null.
            Visibility.ConvertFloorsButtonSetUnVisibility(ClFloorToTopo.cUIDocument);
        }

        public static void SelectionChangedEvent(object sender, PropertyChangedEventArgs args)
        {
            try
            {

                // PropertyChanged fires for any tab property; only a change of Title leads to a
                // Refresh.
                if ((!args.PropertyName.Equals("Title")))
                {
                    return;
                }
                ClFloorToTopo.Refresh();


            }
            catch (Exception ex1)
            {
                ProjectData.SetProjectError(ex1);
                Exception exception = ex1;
                if ((ClFloorToTopo._modifyTab==null))
                {
                    ClFloorToTopo._modifyTab = Enumerable.FirstOrDefault<RibbonTab>(ComponentManager.Ribbon.Tabs, (RibbonTab x) => x.Id.Equals("Modify"));
                }
                if (!(ClFloorToTopo._modifyTab==null))
                {
                    ClFloorToTopo._modifyTab.PropertyChanged -= new PropertyChangedEventHandler(ClFloorToTopo.SelectionChangedEvent);
                }
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// sender is cast to UIApplication. If the active document is missing or no longer valid,
        /// cUIDocument keeps its previous value and no Refresh runs.
        /// </summary>
        public static void Application_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UIApplication uIApplication = (UIApplication)sender;
            Document document = ((uIApplication==null) ? null : ((uIApplication.ActiveUIDocument==null) ? null : uIApplication.ActiveUIDocument.Document));
            if (document != null && document.IsValidObject)
            {
                ClFloorToTopo.cUIDocument = ((uIApplication==null) ? null : uIApplication.ActiveUIDocument);
                ClFloorToTopo.Refresh();
            }
        }
    }
}
