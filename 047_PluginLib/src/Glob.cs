/*
 * Holds the plugin's shared Revit context in static fields: document, UI application, application,
 * language, geometry Options and a 3D view. Init must run before most members are used, since it
 * sets Doc, UiApp and App, clears the cached UI document and installs the element formatter for
 * Log. Version comes from _SetVersion or lazily from App or Doc, and VersionInt reads its year
 * from it. View3D is rechecked against Doc on each read and fetched again when stale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PluginLib.Utils;

namespace PluginLib
{
    public static class Glob
    {
        private static Autodesk.Revit.ApplicationServices.Application app;

        private static UIApplication uiApp;
        private static Document doc;

        private static Autodesk.Revit.ApplicationServices.LanguageType lang;

        public static string TempView3DName = "PLUGIN_TEMP_3D_VIEW_orwmlprnnp";

        private static View3D _view3D;
        private static Options opt;

        private static int          _versionInt;
        private static string       _versionString;
        private static UIDocument   _uidoc;

        public static UIDocument UiDoc
        {
            get
            {
                // The active UI document is cached on first read, so a later change of UiApp or of
                // the active document is not picked up here until the next Init.
                if (_uidoc == null)
                {
                    _uidoc = UiApp?.ActiveUIDocument;
                }

                return _uidoc;
            }
        }

        /// <summary>
        /// Takes the version name from the controlled application, so Version is known even while
        /// App and Doc are still null; once set, Version keeps it.
        /// </summary>
        public static void _SetVersion(UIControlledApplication application)
        {
            _versionString = application.ControlledApplication.VersionName;
        }

        /// <summary>
        /// Replaces the current selection with the ids of the given elements; does nothing when
        /// there is no active UI document.
        /// </summary>
        public static void Select(IEnumerable<Element> select)
        {
            if (UiDoc != null)
            {
                UiDoc.Selection.SetElementIds(select.Select(x => x.Id).ToList());
            }
        }

        public static void Select(IEnumerable<ElementId> select)
        {
            if (UiDoc != null)
            {
                UiDoc.Selection.SetElementIds(select.ToList());
            }
        }

        public static Autodesk.Revit.ApplicationServices.Application App
                                                                  { get => app;
                                                                    set => app = value; }

        /// <summary>
        /// Falls back from the stored value to App, then Doc; if neither is available it stays
        /// empty and the lookup is retried on the next read.
        /// </summary>
        public static string Version
        {
            get
            {
                if (string.IsNullOrEmpty(_versionString))
                {
                    if (App != null)
                    {
                        _versionString = App.VersionName;
                    }
                    else if (Doc != null)
                    {
                        _versionString
                            = Doc.Application.VersionName;
                    }
                }

                return _versionString;
            }
        }

        /// <summary>
        /// Takes the first of the years 2017 to 2023 found in Version, so a name containing 2021
        /// gives 2021. With no match it stays 0 and the search repeats on each read; Version must
        /// be non-null here. The setter overrides the cached value.
        /// </summary>
        public static int VersionInt
        {
            get
            {
                if (_versionInt == 0)
                {
                    if (Version.Contains("2017"))
                    {
                        _versionInt = 2017;
                    }
                    else if (Version.Contains("2018"))
                    {
                        _versionInt = 2018;
                    }
                    else if (Version.Contains("2019"))
                    {
                        _versionInt = 2019;
                    }
                    else if (Version.Contains("2020"))
                    {
                        _versionInt = 2020;
                    }
                    else if (Version.Contains("2021"))
                    {
                        _versionInt = 2021;
                    }
                    else if (Version.Contains("2022"))
                    {
                        _versionInt = 2022;
                    }
                    else if (Version.Contains("2023"))
                    {
                        _versionInt =2023;
                    }
                }

                return _versionInt;
            }
            set => _versionInt = value;
        }

        public static UIApplication UiApp
        {
            get { return uiApp; }
            set { uiApp = value; }
        }
        /// <summary>
        /// Built lazily as one shared instance that computes references, uses fine detail and
        /// includes non-visible objects; callers share any change made to it, and setting null
        /// makes the next read build a fresh one.
        /// </summary>
        public static Options Opt
        {
            get
            {
                if (opt == null)
                {
                    opt = new Options()
                    {
                        ComputeReferences = true,
                        DetailLevel = ViewDetailLevel.Fine,
                        IncludeNonVisibleObjects = true
                    };
                }

                return opt;
            }

            set => opt = value;
        }

        public static Document Doc => doc;

        private static void DocSet(Document value)
        {
            doc = value;
        }

        /// <summary>
        /// doc must be non-null because App is read from its Application. Clearing _uidoc makes
        /// UiDoc read the active document from the new UiApp.
        /// </summary>
        public static void Init(Document doc, UIApplication uiApp)
        {
            DocSet(doc);
            UiApp = uiApp;
            _uidoc = null;
            App = Doc.Application;
            Log.ElementToStringConvector = ElementToString;
        }

        public static LanguageType Lang
        {
            get => lang;
            set => lang = value;
        }

        #region Convectors

        /// <summary>
        /// Formats an element as its ToString, quoted name, category name and category id, and
        /// element id; null gives NULL, other objects their own ToString.
        /// </summary>
        private static string ElementToString(object a)
        {
            if (a is null)
            {
                return "NULL";
            }
            else if (a is Element e)
            {
                return $"{e}, \"{e.Name}\", [{e?.Category?.Name}]:{e?.Category?.Id}, ID: {e.Id}";
            }
            else
            {
                return a.ToString();
            }
        }

        #endregion

        /// <summary>
        /// A cached view is kept only if it still resolves through Doc and belongs to that same
        /// document; any exception counts as invalid.
        /// </summary>
        private static bool ValidateView3D(View3D check)
        {
            if (check is null)
            {
                return false;
            }

            try
            {
                var r = Doc.GetElement(check.Id);
                if (r != null && check.Document.Equals(Doc))
                {
                    return true;
                }
            }
            catch (Exception)
            { }

            return false;
        }
        /// <summary>
        /// Replaces the cached view via RevitElementCreator.GetView3D whenever the check fails, for
        /// example after Init switches Doc to another document.
        /// </summary>
        public static View3D View3D
        {
            get
            {
                if (!ValidateView3D(_view3D))
                {
                    _view3D = RevitElementCreator.GetView3D(Doc);
                }

                return _view3D;
            }
        }
    }
}
