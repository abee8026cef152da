/*
 * Finds which layers of loaded CAD imports are visible in each open view of the active document.
 * DefineVisibility first caches the document and a fresh result list in Init. In one transaction
 * it detaches view templates from every open view and hides each model and annotation category
 * except those of loaded CAD imports and Lines. Each view is then run through a CustomExporter
 * whose context comes from the exporter factory. Every (import, layers) pair it reports becomes
 * one VisibilityResult per layer, and the whole list goes to the CAD element factory.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS.ExporterFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS.CadReferenceSorterNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS
{
    internal class CadVisibilityDefiner : ICadVisibilityDefiner
    {
        private readonly IExporterFactory _exporterFactory;
        private readonly ICadElementFactory _cadElementFactory;
        private Autodesk.Revit.UI.UIApplication _uiApp;
        private Document _doc;
        private UIDocument _uiDoc;
        /// <summary>
        /// Replaced by Init on every DefineVisibility call, so results never carry over between
        /// calls.
        /// </summary>
        private List<VisibilityResult> _sets;

        public CadVisibilityDefiner(IExporterFactory exporterFactory, ICadElementFactory cadElementFactory)
        {
            _exporterFactory = exporterFactory;
            _cadElementFactory = cadElementFactory;
        }
        public IList<CadElement> DefineVisibility(UIApplication uiApplication)
        {
            // Must run first: every later step reads _doc, _uiDoc or _sets.
            Init(uiApplication);
            IList<View> openedViews = GetOpenedViews();
            IList<Category> categoriesToHide = GetCategoriesToHide();

            // All views are prepared before any export, so each export runs on a view where the
            // other categories are already hidden.
            PrepareAllViews(openedViews, categoriesToHide);

            foreach (View openedView in openedViews)
            {
                IList<(Reference, IList<Reference>)> visibilityResults = ExportView(openedView);
                if (visibilityResults.Any())
                {
                    // Flattens each pair into one result per layer; for example, (importRef,
                    // [layerA, layerB]) in view V gives two results that share importRef and V.
                    List<VisibilityResult> list = visibilityResults.SelectMany(s => s.Item2.Select(x => new VisibilityResult(s.Item1, openedView, x))).ToList();
                    _sets.AddRange(list);
                }
            }

            return _cadElementFactory.Create(_doc, _sets);
        }
        private void PrepareAllViews(IList<View> openedViews, IList<Category> categoriesToHide)
        {
            using Transaction transaction = new Transaction(_doc);
            transaction.Start("Prepare Views");

            foreach (var openedView in openedViews)
            {
                PrepareView(openedView, categoriesToHide);
            }

            transaction.Commit();
        }
        private IList<Category> GetCategoriesToHide()
        {
            var cadCategories = GetCadCategories();

            // Ids that stay visible: categories of loaded imports plus Lines.
            var idsToEliminate = cadCategories.Select(s => s.Id).ToHashSet();
            idsToEliminate.Add(new ElementId(BuiltInCategory.OST_Lines));

            // Except in GetAllCategories compares Category objects, while this filter compares
            // ids; Lines is removed only here.
            return GetAllCategories(cadCategories)
                .Where(x => idsToEliminate.Contains(x.Id) == false)
                .ToList();
        }
        private IList<(Reference, IList<Reference>)> ExportView(View view)
        {
            var exporter = _exporterFactory.Get(view);
            // Any failure during export yields an empty list, so that view adds nothing and the
            // other views are still exported.
            try
            {
                var cExp = new CustomExporter(view.Document, exporter);
                cExp.Export(view);
                // These pairs were collected by the factory's exporter while Export walked the
                // view.
                return exporter.ReferenceToVisibleLayers;
            }
            catch
            {
                return new List<(Reference, IList<Reference>)>();
            }
        }
        private IList<Category> GetAllCategories(IList<Category> categories)
        {
            // Only Model and Annotation categories are candidates for hiding.
            return _doc.Settings.Categories.Cast<Category>()
                .Except(categories)
                .Where(x => x.CategoryType.Equals(CategoryType.Model) || x.CategoryType.Equals(CategoryType.Annotation))
                .ToList();
        }
        private bool IsLoaded(Element element)
        {
            // An instance whose type is not a CADLinkType counts as not loaded. A CADLinkType that
            // is not an external file reference counts as loaded. Otherwise any of the four Loaded
            // statuses counts.
            Element type = element.Document.GetElement(element.GetTypeId());
            if (!(type is CADLinkType))
            {
                return false;
            }
            if (!type.IsExternalFileReference())
            {
                return true;
            }
            var status = type.GetExternalFileReference().GetLinkedFileStatus();
            return status.Equals(LinkedFileStatus.Loaded) || status.Equals(LinkedFileStatus.LoadedInNested) || status.Equals(LinkedFileStatus.LoadedIncompletely) || status.Equals(LinkedFileStatus.LoadedHierarchyIncompletely);
        }
        private IList<Category> GetCadCategories()
        {
            return new FilteredElementCollector(_doc)
                .OfClass(typeof(ImportInstance))
                .Where(IsLoaded)
                .Select(s => s.Category)
                .ToList();
        }
        private void RemoveTemplate(View view)
        {
            // Detaches the template so the category hiding below is set on the view itself.
            view.ViewTemplateId = ElementId.InvalidElementId;
        }
        private void PrepareView(View view, IList<Category> categoriesToHide)
        {
            RemoveTemplate(view);
            HideCategoriesOnView(view, categoriesToHide);
        }
        private void HideCategoriesOnView(View view, IList<Category> categoriesToHide)
        {
            foreach (var item in categoriesToHide)
            {
                // Skips categories this view cannot hide and ones already hidden, so only real
                // changes are made.
                if (view.CanCategoryBeHidden(item.Id) && !view.GetCategoryHidden(item.Id))
                {
                    view.SetCategoryHidden(item.Id, true);
                }
            }
        }
        private IList<View> GetOpenedViews()
        {
            // Open UI views are mapped back to their View elements; ids that do not resolve to a
            // View are dropped.
            return _uiDoc.GetOpenUIViews()
                .Select(s => s.ViewId)
                .Select(_doc.GetElement)
                .OfType<View>()
                .ToList();
        }
        private void Init(UIApplication uiApplication)
        {
            _uiApp = uiApplication;
            _doc = uiApplication.ActiveUIDocument.Document;
            _uiDoc = uiApplication.ActiveUIDocument;
            _sets = new List<VisibilityResult>();
        }
    }

    /// <summary>
    /// One visible layer, given as a graphic style reference, of one import instance in one view.
    /// </summary>
    internal class VisibilityResult
    {
        public VisibilityResult(Reference importInstanceReference, View view, Reference graphicStylereference)
        {
            ImportInstanceReference = importInstanceReference;
            View = view;
            GraphicStylereference = graphicStylereference;
        }

        public Reference ImportInstanceReference { get; }
        public View View { get; }
        public Reference GraphicStylereference { get; }
    }
}
