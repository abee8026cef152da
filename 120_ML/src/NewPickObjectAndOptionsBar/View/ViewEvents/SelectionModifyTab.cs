/*
 * Shows a text-note options bar whenever the current selection consists only of elements that pass
 * the text-note schema filter. Two handlers drive it: changes to the IsVisible property of the
 * Modify ribbon tab, and Revit's SelectionChanged event. Both share static state: the document the
 * bar was built for, the UniqueIds it was built from, the resolved elements, the active
 * ViewModelManager and IsEnabled. Subscribe and Unsubscribe must be paired. Any exception inside
 * the tab handler unsubscribes it, and it stays silent until Subscribe is called again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Windows;
using ML.LGData.ExtendMethod.Abstracts;
using ML.NewPickObjectAndOptionsBar.Handlers;

#pragma warning disable CA1416

namespace ML.NewPickObjectAndOptionsBar.View.ViewEvents
{
    public static class SelectionModifyTab
    {
        /// <summary>
        /// This lookup runs at type initialization, when the tab may not exist yet, so Subscribe
        /// and Unsubscribe repeat it while the field is null.
        /// </summary>
        private static RibbonTab? _ribbonTab =
            ComponentManager.Ribbon.Tabs.FirstOrDefault(tab =>
                tab.Id == "CustomCtrl_%CustomCtrl_%MODIFY\">TAB_Modify");
        
        /// <summary>
        /// Holds element UniqueIds; the comparison below resolves selected ids to UniqueIds.
        /// </summary>
        public static List<string> ElementIdList = new();
        /// <summary>
        /// The document the current bar was built for. It is set from
        /// ApplicationSettings.DocPrevious only when a bar is shown, so until then every IsVisible
        /// change just hides the bar.
        /// </summary>
        public static Document? cDocument = null;
        
        /// <summary>
        /// True only while a text-note bar built by one of the handlers is open. Every hide path
        /// resets it.
        /// </summary>
        public static bool IsEnabled = false;//判断是否已经生成窗体。避免重复生成窗体。
        public static List<Element> SelectedElements = new();
        public static ViewModelManager? ViewModelManager = null;

        public static void Subscribe()
        {
            if (_ribbonTab == null)
            {
                _ribbonTab = ComponentManager.Ribbon.Tabs.FirstOrDefault(tab =>
                    tab.Id == "CustomCtrl_%CustomCtrl_%MODIFY\">TAB_Modify");
            }

            _ribbonTab!.PropertyChanged += SelectionChangedEvent;
        }

        public static void Unsubscribe()
        {
            if (_ribbonTab == null)
            {
                _ribbonTab = ComponentManager.Ribbon.Tabs.FirstOrDefault(tab =>
                    tab.Id == "CustomCtrl_%CustomCtrl_%MODIFY\">TAB_Modify");
            }

            _ribbonTab!.PropertyChanged -= SelectionChangedEvent;
        }

        public static void SelectionChangedEvent(object? sender, PropertyChangedEventArgs args)
        {
            try
            {
                // Only IsVisible changes are acted on; every other property change of the tab is
                // ignored.
                if (!args.PropertyName.Equals("IsVisible")) return;
                // Set when merely touching cDocument throws, in which case the document-switch
                // check below is skipped.
                var tempDoc = false;
                try
                {
                    if (cDocument != null && cDocument.IsValidObject)
                    {
                        var unused = cDocument.IsValidObject;
                    }
                }
                catch (Exception)
                {
                    tempDoc = true;
                }
                // If the document is still valid but is no longer the current DocPrevious, the
                // active document has changed and the old bar is closed.
                if (!tempDoc && cDocument?.IsValidObject == true)
                {
                    if (!ML.Common.SubMethods.CompareDocuments(ApplicationSettings.DocPrevious, cDocument))
                        OptionsBarController.HideOptionsBar();
                }
                if (cDocument != null)
                {
                    if (cDocument.IsValidObject)
                    {
                        // Ids are read from cDocument's selection but are resolved below in
                        // DocPrevious.
                        var uiDocument = new UIDocument(cDocument);
                        var elementIds = uiDocument.Selection.GetElementIds();
                        var doc = ApplicationSettings.DocPrevious;
                        if (elementIds.Count() > 0)
                        {
                            // A selection of a different size, or containing other ids, closes the
                            // bar before it is rebuilt below; the same selection keeps the open bar.
                            if (elementIds.Count() != ElementIdList.Count())
                                OptionsBarController.HideOptionsBar();
                            else
                            {
                                // Maps each selected id to its UniqueId. An id that no longer
                                // resolves counts as a mismatch. For example, if two ids are
                                // stored and the same two are selected, this is true, and the open
                                // bar is kept only if IsEnabled is set and the document is
                                // unchanged; otherwise the bar is rebuilt.
                                var bcomparison = elementIds.Select(elementId => cDocument.GetElement(elementId)?.UniqueId).All(id => id != null && ElementIdList.Contains(id));
                                if (!bcomparison)
                                    OptionsBarController.HideOptionsBar();
                                else if (IsEnabled && ML.Common.SubMethods.CompareDocuments(ApplicationSettings.DocPrevious, cDocument))
                                    return;
                            }
                            SelectedElements = elementIds.Select(id => doc.GetElement(id)).ToList();
                            // If any id failed to resolve in DocPrevious, the bar is hidden
                            // instead.
                            if (SelectedElements.All(element => element != null))
                            {
                                // The filter passes only elements that carry an entity of the
                                // schema whose GUID TextNoteUtils returns.
                                var filterTextNote =
                                    new ExtensibleStorageFilter(new Guid(TextNoteUtils.GetSchemaGuid()));
                                if (SelectedElements.All(element => filterTextNote.PassesFilter(element)))
                                {
                                    // Returns early so IsEnabled stays true; every other path
                                    // but the kept bar above falls through and resets it.
                                    cDocument = ApplicationSettings.DocPrevious;
                                    ElementIdList = SelectedElements.Select(element => element.UniqueId).ToList();
                                    ViewModelManager =
                                        TextNoteCheckElevation(doc, SelectedElements.Cast<TextNote>().ToList());
                                    IsEnabled = true;
                                    return;
                                }
                                OptionsBarController.HideOptionsBar();// 是文字，但不符合条件则隐藏OptionsBar
                            }
                            else
                                OptionsBarController.HideOptionsBar();
                        }
                        else
                            OptionsBarController.HideOptionsBar();
                    }
                    else
                        OptionsBarController.HideOptionsBar();
                }
                else
                    OptionsBarController.HideOptionsBar();

                // Reached by every path that hid the bar.
                IsEnabled = false;
            }
            catch (Exception)
            {
                // On any error the handler detaches itself, so it stops firing until Subscribe
                // runs again, and the bar is closed.
                _ribbonTab ??= ComponentManager.Ribbon.Tabs.FirstOrDefault(tab =>
                    tab.Id == "CustomCtrl_%CustomCtrl_%MODIFY\">TAB_Modify");
                if (_ribbonTab != null)
                {
                    _ribbonTab.PropertyChanged -= SelectionChangedEvent;
                }

                OptionsBarController.HideOptionsBar();
                IsEnabled = false;
            }
        }
        
        /// <summary>
        /// Builds the modify view and its view model through a new manager, shows it (creating the
        /// presenter row on first use) and returns the manager so it can be stored in
        /// ViewModelManager.
        /// </summary>
        private static ViewModelManager TextNoteCheckElevation(Document doc, List<TextNote> selectedTextNoteList)
        {
            var manager = new ViewModelManager();
            var revitParentControl = manager.CreateAndSetupModifyTextNoteWindow(doc, selectedTextNoteList);
            OptionsBarController.ShowOptionsBar(revitParentControl);
            return manager;
        }

        /// <summary>
        /// Handles Revit's SelectionChanged event. Elements are resolved in the event's document. A
        /// non-empty, fully resolved selection always closes the current bar first, and a new bar
        /// is opened only if every element passes the schema filter. An empty or partly unresolved
        /// selection leaves the bar as it is, and filter or view errors are swallowed with
        /// IsEnabled left false.
        /// </summary>
        public static void Application_SelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            var doc = e.GetDocument();
            var elementIds = e.GetSelectedElements();
            if (elementIds.Count() > 0)
            {
                SelectedElements = elementIds.Select(id => doc.GetElement(id)).ToList();
                if (SelectedElements.All(element => element != null))
                {
                    OptionsBarController.HideOptionsBar();
                    IsEnabled = false;
                    try
                    {
                        var filter =
                            new ExtensibleStorageFilter(new Guid(TextNoteUtils.GetSchemaGuid()));
                        if (SelectedElements.All(element => filter.PassesFilter(element)))
                        {
                            cDocument = ApplicationSettings.DocPrevious;
                            ElementIdList = SelectedElements.Select(element => element.UniqueId).ToList();
                            ViewModelManager = TextNoteCheckElevation(doc, SelectedElements.Cast<TextNote>().ToList());
                            IsEnabled = true;
                        }
                    }
                    catch (Exception) { }
                }
            }
        }
    }
}
