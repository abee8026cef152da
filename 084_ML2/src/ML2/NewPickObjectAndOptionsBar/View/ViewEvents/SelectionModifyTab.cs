/*
 * Watches for a selection made up only of elements that carry set-elevation extensible storage
 * data, and opens the modify options bar for them. It has two entry points: SelectionChangedEvent,
 * attached to a ribbon tab's PropertyChanged by Subscribe and Unsubscribe, and
 * Application_SelectionChanged, taking Revit selection events. Both read the selection and hide
 * the bar. When every selected element resolves and passes the storage filter, they record the
 * document, the element ids and a new ViewModelManager in public static fields, show the bar, and
 * set IsEnabled. Any other outcome leaves IsEnabled false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Windows;
using ML2.Common;
using ML2.NewPickObjectAndOptionsBar.Handlers;
using ML2.NewPickObjectAndOptionsBar.View.DBStorage;
using UIFramework;

namespace ML2.NewPickObjectAndOptionsBar.View.ViewEvents
{
    public static class SelectionModifyTab
    {
        /// <summary>
        /// Looked up once when the type initializes; it can be null then, so Subscribe and
        /// Unsubscribe search again.
        /// </summary>
        private static RibbonTab _selectionModifyTab = ComponentManager.Ribbon.Tabs
            .FirstOrDefault(t => t != null && t.Id != null && t.Id.Equals("Ribbon_AddIn_ID_SELECTIONMODIFY_FORM"));

        /// <summary>
        /// ElementId.ToString() values of the elements the bar was last opened for; a new selection
        /// is compared against them.
        /// </summary>
        public static List<string> ElementIdList = new();
        public static Document cDocument = null;
        /// <summary>
        /// True only while the modify bar is open for a qualifying selection.
        /// </summary>
        public static bool IsEnabled = false;
        public static List<Element> SelectedElements = new();
        public static ViewModelManager ViewModelManager = null;

        public static void Subscribe()
        {
            if (_selectionModifyTab == null)
            {
                _selectionModifyTab = ComponentManager.Ribbon.Tabs
                    .FirstOrDefault(t => t != null && t.Id != null && t.Id.Equals("Ribbon_AddIn_ID_SELECTIONMODIFY_FORM"));
            }
            _selectionModifyTab.PropertyChanged += SelectionChangedEvent;
        }

        public static void Unsubscribe()
        {
            if (_selectionModifyTab == null)
            {
                _selectionModifyTab = ComponentManager.Ribbon.Tabs
                    .FirstOrDefault(t => t != null && t.Id != null && t.Id.Equals("Ribbon_AddIn_ID_SELECTIONMODIFY_FORM"));
            }
            _selectionModifyTab.PropertyChanged -= SelectionChangedEvent;
        }

        /// <summary>
        /// Reacts only to the tab's IsActive changes, and checks again whether the current
        /// selection still matches the open bar.
        /// </summary>
        public static void SelectionChangedEvent(object sender, PropertyChangedEventArgs args)
        {
            try
            {
                if (!args.PropertyName.Equals("IsActive")) return;               

                bool isInvalid = false;
                // Reading IsValidObject inside a try marks a document that throws on access as
                // invalid instead of letting it fail the whole handler.
                try
                {
                    if (cDocument != null)
                    {
                        _ = cDocument.IsValidObject;
                    }
                }
                catch
                {
                    isInvalid = true;
                }

                // A stored document that is still valid but differs from
                // ApplicationSettings.DocPrevious means the bar belongs to another document, so it
                // is hidden.
                if (!isInvalid && cDocument?.IsValidObject == true && !SubMethods.CompareDocuments(ApplicationSettings.DocPrevious, cDocument))
                {
                    OptionsBarController.HideOptionsBar();
                }

                if (cDocument != null && cDocument.IsValidObject)
                {
                    var uiDoc = new Autodesk.Revit.UI.UIDocument(cDocument);
                    Document doc = ApplicationSettings.DocPrevious;
                    ICollection<ElementId> selectedIds = uiDoc.Selection.GetElementIds();

                    // Hides when the new selection differs from ElementIdList; e.g. stored
                    // {"101","102"} and selected {101,103} have equal counts, but "103" is
                    // missing, so the bar hides.
                    if (selectedIds.Count > 0)
                    {
                        if (selectedIds.Count != ElementIdList.Count)
                        {
                            OptionsBarController.HideOptionsBar();
                        }
                        else
                        {
                            bool allMatch = selectedIds.Select(elementId => elementId.ToString())
                                                       .All(id => ElementIdList.Contains(id));
                            if (!allMatch)
                            {
                                OptionsBarController.HideOptionsBar();
                            }
                        }

                        // Elements are resolved from DocPrevious, and an id that does not resolve
                        // gives null.
                        SelectedElements = selectedIds.Select(id => doc.GetElement(id)).ToList();

                        if (SelectedElements.All(element => element != null))
                        {
                            // The filter passes only elements that hold data for the set-elevation
                            // schema; every element must pass, or the bar is hidden.
                            var filter = new ExtensibleStorageFilter(new Guid(DBStorageGuid.SetElevationDataGuid));
                            if (SelectedElements.All(element => filter.PassesFilter(element)))
                            {
                                cDocument = ApplicationSettings.DocPrevious;
                                ElementIdList = SelectedElements.Select(element => element.Id.ToString()).ToList();
                                // Cast throws if a passing element is not a TextNote, which sends
                                // control to the outer catch.
                                ViewModelManager = OpenModifyCheckElevationParameterBar(doc, SelectedElements.Cast<TextNote>().ToList());
                                IsEnabled = true;
                                // Returning here is the only way the handler leaves IsEnabled set
                                // to true.
                                return;
                            }
                            else
                            {
                                OptionsBarController.HideOptionsBar();
                            }
                        }
                        else
                        {
                            OptionsBarController.HideOptionsBar();
                        }
                    }
                    else
                    {
                        OptionsBarController.HideOptionsBar();
                    }
                }
                else
                {
                    OptionsBarController.HideOptionsBar();
                }
                IsEnabled = false;
            }
            catch
            {
                // On any exception the handler removes itself from the tab when the tab is known,
                // then hides the bar and clears IsEnabled.
                if (_selectionModifyTab == null)
                {
                    _selectionModifyTab = ComponentManager.Ribbon.Tabs
                        .FirstOrDefault(t => t != null && t.Id != null && t.Id.Equals("Ribbon_AddIn_ID_SELECTIONMODIFY_TAB"));
                }
                if (_selectionModifyTab != null)
                {
                    _selectionModifyTab.PropertyChanged -= SelectionChangedEvent;
                }
                OptionsBarController.HideOptionsBar();
                IsEnabled = false;
            }
        }

        /// <summary>
        /// Builds a fresh ViewModelManager for each opening and puts its modify view into the
        /// options bar.
        /// </summary>
        private static ViewModelManager OpenModifyCheckElevationParameterBar(Document doc, List<TextNote> selectedTextNoteList)
        {
            var viewModelManager = new ViewModelManager();
            var modifyTextNoteContainer = viewModelManager.CreateAndSetupModifyTextNoteWindow(doc, selectedTextNoteList);
            OptionsBarController.ShowOptionsBar(modifyTextNoteContainer);            
            return viewModelManager;
        }

        /// <summary>
        /// An empty selection, or one with any id that fails to resolve, leaves the bar as it is;
        /// otherwise the bar is hidden first and reopened only if every element passes the storage
        /// filter.
        /// </summary>
        public static void Application_SelectionChanged(object sender, Autodesk.Revit.UI.Events.SelectionChangedEventArgs e)
        {
            Document doc = e.GetDocument();
            ICollection<ElementId> elementIds = e.GetSelectedElements();

            if (elementIds.Count > 0)
            {
                SelectedElements = elementIds.Select(id => doc.GetElement(id)).ToList();

                if (SelectedElements.All(element => element != null))
                {
                    OptionsBarController.HideOptionsBar();
                    IsEnabled = false;

                    // Exceptions from the filter, the cast or opening the bar are swallowed, which
                    // leaves the bar hidden and IsEnabled false.
                    try
                    {
                        var filter = new ExtensibleStorageFilter(new Guid(DBStorageGuid.SetElevationDataGuid));
                        if (SelectedElements.All(element => filter.PassesFilter(element)))
                        {
                            cDocument = ApplicationSettings.DocPrevious;
                            ElementIdList = SelectedElements.Select(element => element.Id.ToString()).ToList();
                            ViewModelManager = OpenModifyCheckElevationParameterBar(doc, SelectedElements.Cast<TextNote>().ToList());
                            IsEnabled = true;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
