/*
 * Collects, for each view open in the active Revit document, which layers of each imported CAD
 * instance remain visible. DefineVisibility first reads the open views. In one committed
 * transaction it detaches their templates and hides every model and annotation category except
 * those of loaded CAD imports and Generic Model, so the CAD geometry stays visible. Each view then
 * goes through a custom export whose exporter reports import references with their visible layer
 * references. These are flattened into VisibilityResult entries and handed to the CAD element
 * factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS.CadReferenceSorterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS.ExporterFactoryNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS
{
    internal class CadVisibilityDefiner : ICadVisibilityDefiner
    {
        private readonly IExporterFactory _exporterFactory;
        private readonly ICadElementFactory _cadElementFactory;

        private UIApplication _uiApp;
        private Autodesk.Revit.DB.Document _doc;
        private UIDocument _uiDoc;
        /// <summary>
        /// Results of the current DefineVisibility call; Init replaces this with a new list, so
        /// each call starts empty.
        /// </summary>
        private List<VisibilityResult> _sets;

        public CadVisibilityDefiner(IExporterFactory exporterFactory, ICadElementFactory cadElementFactory)
        {
            _exporterFactory = exporterFactory;
            _cadElementFactory = cadElementFactory;
        }

        public IList<RevitExporterNS.CadElement> DefineVisibility(UIApplication uiApplication)
        {
            // Init must run first because every later step reads the document fields it sets.
            Init(uiApplication);
            var openedViews = GetOpenedViews();
            var categoriesToHide = GetCategoriesToHide();
            // Categories are hidden before any export so the exporter works against the reduced
            // view; the transaction is committed, so the cleared templates and hidden categories
            // stay in the document.
            PrepareAllViews(openedViews, categoriesToHide);

            foreach (var openedView in openedViews)
            {
                var sets = ExportView(openedView);

                // Views whose export failed or reported nothing are skipped.
                if (!sets.Any())
                    continue;

                // An import reference paired with N layer references yields N results; for
                // example, one import with two visible layers in a view gives two entries sharing
                // that import and view.
                var visibilitySets = sets.SelectMany(s => s.Item2.Select(x => new VisibilityResult(s.Item1, openedView, x))).ToList();
                _sets.AddRange(visibilitySets);
            }


            return _cadElementFactory.Create(_doc, _sets);
        }

        private void PrepareAllViews(IList<Autodesk.Revit.DB.View> openedViews, IList<Autodesk.Revit.DB.Category> categoriesToHide)
        {
            using (var tr = new Autodesk.Revit.DB.Transaction(_doc))
            {
                tr.Start("Визуализация");

                foreach (var openedView in openedViews)
                {
                    PrepareView(openedView, categoriesToHide);
                }

                tr.Commit();
            }
        }

        private IList<Autodesk.Revit.DB.Category> GetCategoriesToHide()
        {
            IList<Autodesk.Revit.DB.Category> cadCategories = GetCadCategories();
            // Categories are compared by id rather than by Category object, and several imports of
            // one category collapse to a single id in the set.
            var categoriesIds = cadCategories.Select(s => s.Id).ToHashSet();
            categoriesIds.Add(new Autodesk.Revit.DB.ElementId(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel));

            return GetAllCategories(cadCategories)
                .Where(x => !categoriesIds.Contains(x.Id))
                .ToList();
        }

  
        /// <summary>
        /// Any exception from the export is caught and turned into an empty list, which
        /// DefineVisibility treats as a view with nothing to record.
        /// </summary>
        private IList<(Autodesk.Revit.DB.Reference, IList<Autodesk.Revit.DB.Reference>)> ExportView(Autodesk.Revit.DB.View view)
        {
            RevitExporterNS.ExporterInstance exporter = _exporterFactory.Get(view);

            try
            {
                var customExport = new Autodesk.Revit.DB.CustomExporter(view.Document, exporter);
                customExport.Export(view);

                return exporter.ReferenceToVisibleLayers;
            }
            catch (Exception)
            {
                return new List<(Autodesk.Revit.DB.Reference, IList<Autodesk.Revit.DB.Reference>)>();
            }
        }

        private IList<Autodesk.Revit.DB.Category> GetAllCategories(IList<Autodesk.Revit.DB.Category> categories)
        {
            // Only model and annotation categories are kept, so other category types are never
            // hidden.
            return _doc.Settings.Categories.Cast<Autodesk.Revit.DB.Category>()
                .Except(categories)
                .Where(x => x.CategoryType.Equals(Autodesk.Revit.DB.CategoryType.Model) || x.CategoryType.Equals(Autodesk.Revit.DB.CategoryType.Annotation))
                .ToList();
        }
        /// <summary>
        /// A CAD link type counts at once; any other type counts only if it is an external file
        /// reference whose status is one of the four listed here.
        /// </summary>
        private bool IsLoaded(Autodesk.Revit.DB.Element element)
        {
            Autodesk.Revit.DB.Element type = element.Document.GetElement(element.GetTypeId());

            if (type is Autodesk.Revit.DB.CADLinkType) return true;

            if (!type.IsExternalFileReference()) return false;

            Autodesk.Revit.DB.LinkedFileStatus status = type.GetExternalFileReference().GetLinkedFileStatus();
            return status.Equals(Autodesk.Revit.DB.LinkedFileStatus.Loaded) || status.Equals(Autodesk.Revit.DB.LinkedFileStatus.Unloaded) || status.Equals(Autodesk.Revit.DB.LinkedFileStatus.NotLoaded) || status.Equals(Autodesk.Revit.DB.LinkedFileStatus.Overwritten);
        }

        private IList<Autodesk.Revit.DB.Category> GetCadCategories()
        {
            return new Autodesk.Revit.DB.FilteredElementCollector(_doc)
                .OfClass(typeof(Autodesk.Revit.DB.ImportInstance))
                .Where(IsLoaded)
                .Select(s => s.Category)
                .ToList();
        }

        /// <summary>
        /// Clearing the template lets the view's own category settings govern what is shown.
        /// </summary>
        private void RemoveTemplate(Autodesk.Revit.DB.View view)
        {
            view.ViewTemplateId = Autodesk.Revit.DB.ElementId.InvalidElementId;
        }

        private void PrepareView(Autodesk.Revit.DB.View view, IList<Autodesk.Revit.DB.Category> categoriesToHide)
        {
            RemoveTemplate(view);
            HideCategoriesOnView(view, categoriesToHide);
        }

        private void HideCategoriesOnView(Autodesk.Revit.DB.View view, IList<Autodesk.Revit.DB.Category> categoriesToHide)
        {
            foreach (var category in categoriesToHide)
            {
                // Categories the view cannot hide, and ones already hidden, are skipped, so only
                // needed changes are written.
                if (!view.CanCategoryBeHidden(category.Id))
                    continue;

                if (view.GetCategoryHidden(category.Id))
                    continue;

                view.SetCategoryHidden(category.Id, true);
            }
        }

        private IList<Autodesk.Revit.DB.View> GetOpenedViews()
        {
            IList<Autodesk.Revit.UI.UIView> openedUiViews = _uiDoc.GetOpenUIViews();
            // Ids that do not resolve to a View element are dropped by OfType.
            return openedUiViews.Select(s => s.ViewId).Select(_doc.GetElement).OfType<Autodesk.Revit.DB.View>().ToList();
        }

        private void Init(UIApplication uiApplication)
        {
            _uiApp = uiApplication;
            _uiDoc = uiApplication.ActiveUIDocument;
            _doc = uiApplication.ActiveUIDocument.Document;
            _sets = new List<VisibilityResult>();
        }

        
    }
}
