/*
 * Builds a range legend from the analysis records kept in the document's journal. Execute passes
 * the work to StartMainCommand, which stores the application, UI document and document in fields,
 * disarms the legend updater, loads localization and the journal, and then calls Views. Views
 * turns each journal record into a DirectShapeElement, warns and stops when there are none, starts
 * the licence and makes sure a legend view is active. SetDataPhase_1 then works inside one
 * transaction group: it creates a temporary isometric 3D view for each item, shows the dialog, and
 * deletes those views and unused templates. If the dialog succeeds, it generates the legend and
 * records its unique id in the journal. The licence manager is called with Menu at the start, with
 * Cancel on several exit paths, and with Run and Finish around the legend creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages;
using ColorAnalyseCommonSchemas.Entities.MaterialsManagerNS;
using ColorAnalyseCommonSchemas.Entities.ParametersManagerNS;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using LicenseManager;
using RangeLegend.Common.MultilangManagerNS;
using RangeLegend.Extensions;
using RangeLegend.Views.LegengChooseViewNS.MVVM.View;
using RangeLegend.Views.RangeLegendWin.View;
using RangeLegend.Views.RangeLegendWin.VM;
using RevitLegendGenerator.Entities.Options;
using Element = Autodesk.Revit.DB.Element;

namespace RangeLegend {
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class Command: IExternalCommand {
        /// <summary>
        /// These fields are set only by StartMainCommand and SetJournalFromDoс, and every helper
        /// below reads them, so those two must run before the rest.
        /// </summary>
        private UIApplication uiApp;
        private UIDocument uiDoc;
        private Document doc;
        private View3D view;
        /// <summary>
        /// GetDirectShapeElement reads this field, while AddLegendUniqueIdToJournal resolves its
        /// own local journal instead.
        /// </summary>
        private IAnalysisRecordsJournal journal;

        /// <summary>
        /// Revit's entry point. It returns whatever StartMainCommand returns.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
            return StartMainCommand(commandData.Application);
        }

        public Result StartMainCommand(UIApplication uiApp) {
            // This call sits outside the try block, so an exception thrown here reaches Revit
            // instead of being shown in a TaskDialog.
            EnvLicenseManagerProvider.GetInstance().Menu(uiApp, Assembly.GetExecutingAssembly().Location);
            try {
                this.uiApp = uiApp;
                uiDoc = this.uiApp.ActiveUIDocument;
                doc = uiDoc.Document;
                // The updater is disarmed here and again in finally, so it stays disarmed on both
                // normal and failing exits.
                LegendElementUpdater.GetInstance().Disarm();
                LocalizationManager.Initialize();
                // The journal has to be loaded before Views, because GetDataItems reads records
                // through the journal field.
                SetJournalFromDoс();
                Views();
            } catch(Exception ex) {
                EnvLicenseManagerProvider.GetInstance().Cancel(uiApp, Assembly.GetExecutingAssembly().Location);
                TaskDialog.Show("Exception", ex.Message+" "+ex.StackTrace);
            } finally {
                LegendElementUpdater.GetInstance().Disarm();
            }
            // Succeeded is returned even after an exception has been caught and shown.
            return Result.Succeeded;
        }

        private void SetJournalFromDoс() {
            journal = IoCContainer.ResolveMain<IAnalysisRecordsJournal>();
            journal.InitFromDocument(doc);
        }

        private void Views() {
            // One item is created per journal record id, so an empty journal gives an empty list
            // and takes the no-data branch.
            List<DirectShapeElement> data = GetDataItems();
            if (!data.Any()) {
                TdNoData();
                EnvLicenseManagerProvider.GetInstance().Cancel(uiApp, Assembly.GetExecutingAssembly().Location);
                return;
            }
            // This point is reached only when at least one item exists. If the licence start
            // fails, the method returns here without calling Cancel.
            bool act = new LicenseTools().Start(uiApp);
            if (!act) {
                return;
            }
            // The legend is drawn into the active view, so a legend view is made active first.
            if (doc.ActiveView.ViewType != ViewType.Legend && !ChooseLegendView()) {
                return;
            }
            SetDataPhase_1(data);
        }

        /// <summary>
        /// Opens the legend chooser. OK makes the picked legend the active view; Create new legend
        /// posts the host's new-legend command, and LegendCommandHandler re-enters this command once
        /// the new legend is active; Cancel cancels the licence session.
        /// </summary>
        private bool ChooseLegendView() {
            // All legend views in the document are collected here as the choices offered by the
            // chooser.
            List<Element> legends = new FilteredElementCollector(doc).OfClass(typeof(View)).Cast<View>()
                .Where(x => x.ViewType == ViewType.Legend).Cast<Element>().ToList();
            var vm = new RangeLegendViewModel(doc, legends);
            var win = new LegendChooseViewWindow() {DataContext = vm};
            // Owning the window by Revit's main window keeps the modal dialog above it.
            new WindowInteropHelper(win).Owner = uiApp.MainWindowHandle;
            win.ShowDialog();
            if (vm.IsOkConfirmed()) {
                uiDoc.ActiveView = (View)vm.SelectedElement;
                return true;
            }
            if (vm.IsCreateNewRequested()) {
                new LegendCommandHandler().BeginLaunch(uiApp);
            } else {
                EnvLicenseManagerProvider.GetInstance().Cancel(uiApp, Assembly.GetExecutingAssembly().Location);
            }
            return false;
        }

        private void TdNoData() {
            TaskDialog.Show(LocalizationManager.Translate2(MultiLangKey.WarningTitle), LocalizationManager.Translate2(MultiLangKey.TdThereAreNoProperObjects));
        }
        /// <summary>
        /// Displays a view of data for legend. 
        /// Starts transaction for set picture to legend.
        /// </summary>
        /// <param name="data">WPF window data source</param>
        private void SetDataPhase_1(List<DirectShapeElement> data) {
            using TransactionGroup transG = new TransactionGroup(doc);
            // The group wraps the creation and deletion of temporary views, and Assimilate below
            // merges them into a single undo entry.
            transG.Start(LocalizationManager.Translate2(MultiLangKey.TransactGrRangeLegend));
            // Views are created before the dialog opens, so the dialog model receives items that
            // already carry their View.
            SetTemplatePhase_3(data);
            var vm = new RangeLegendDialogMV(data, uiApp);
            var win = new RangeLegendView() {DataContext = vm};
            WindowInteropHelper helper = new WindowInteropHelper(win);
            helper.Owner = uiApp.MainWindowHandle;
            win.ShowDialog();
            // The temporary views are deleted whatever the dialog result, before IsSucced is
            // checked.
            DeleteTemplatePhase_2(data);
            transG.Assimilate();
            if (!vm.IsSucced) {
                EnvLicenseManagerProvider.GetInstance().Cancel(uiApp, Assembly.GetExecutingAssembly().Location);
                return;
            }
            // Run and Finish bracket the legend creation, which happens only after a successful
            // dialog.
            EnvLicenseManagerProvider.GetInstance().Run(uiApp, Assembly.GetExecutingAssembly().Location);
            SetPicturePhase_2(vm);
            EnvLicenseManagerProvider.GetInstance().Finish(uiApp, Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Removes the 3D views made in SetTemplatePhase_3, along with view templates that are no
        /// longer used, in one transaction.
        /// </summary>
        private void DeleteTemplatePhase_2(List<DirectShapeElement> data) {
            using Transaction trans = new Transaction(doc);
            trans.Start("Delete template");
            DeleteViews(data);
            DeleteNotUsedTemplates();
            trans.Commit();
        }

        private void DeleteNotUsedTemplates() {
            TemplateManager.DeleteNotUsedViewTemplates();
        }

        private void DeleteViews(List<DirectShapeElement> data) {
            // There is one view id per item. With no items the Delete call is skipped.
            List<ElementId> viewIds = data.Select(x => x.View.Id).ToList();
            if (!viewIds.Any()) {
                return;
            }
            doc.Delete(viewIds);
        }

        private void SetTemplatePhase_3(List<DirectShapeElement> data) {
            using Transaction trans = new Transaction(doc);
            trans.Start("SetTemplate");
            // The range template is set before any view is created, within the same transaction.
            TemplateManager.SetRangeTemplate(uiApp);
            foreach (var item in data) {
                item.View = CreateView();
            }
            trans.Commit();
        }

        private View3D CreateView() {
            var viewFamTypes = new FilteredElementCollector(doc).
                OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>();

            // The first three-dimensional view family type is used. If none exists, a null id is
            // passed to CreateIsometric.
            var viewFamilyType = viewFamTypes.FirstOrDefault(x => x.ViewFamily == ViewFamily.ThreeDimensional);
            View3D view = View3D.CreateIsometric(doc, viewFamilyType?.Id);
            ReworkView(view);
            return view;
        }

        private void ReworkView(View3D view) {
            // The template is detached first so that filters and category visibility can be
            // changed on the view itself.
            view.ViewTemplateId = ElementId.InvalidElementId;
            DeleteAuxElements(view);
            ShowAuxElements(view);
            SetView(view);
        }
        /// <summary>
        /// Show rangeLegend while viewTemplate is WithoutDetail
        /// </summary>
        private void SetView(View3D view) {
            // The without-details template is applied and regenerated, then detached and
            // regenerated again, leaving the view with no template.
            view.DisplayStyle = DisplayStyle.Shading;
            view.ViewTemplateId = TemplateManager.GetWithoutDetailsTemplate();
            doc.Regenerate();
            view.ViewTemplateId = ElementId.InvalidElementId;
            doc.Regenerate();
        }

        private void ShowAuxElements(View3D view) {
            if (view.GetCategoryHidden(new ElementId(BuiltInCategory.OST_Site))) {
                return;
            }
            view.SetCategoryHidden(new ElementId(BuiltInCategory.OST_Site), false);
        }

        private void DeleteAuxElements(View3D view) {
            // Every filter applied to the view is removed.
            var filterElementsIds = view.GetFilters();
            foreach (var id in filterElementsIds) {
                view.RemoveFilter(id);
            }
        }

        private void SetPicturePhase_2(RangeLegendDialogMV vm) {
            using var transG = new TransactionGroup(doc);
            transG.Start(MultiLangKey.TransactGrCreateRangeLegend.GetTextByKey());
            // The thumbnail and tag options come from the range settings stored in the document.
            LegendSettings settings = RangeLegendSettingsStorage.GetRangeSettings(doc);
            ThumbnailOptions thumbnailOptions = settings.GetThumbnailOptions();
            TagCreationOptions tagCreationOptions = settings.GetTagCreationOptions(doc);
            DirectShapeElement selected = vm.SelectedItem;
            // The legend is placed in the active view, which Views has already made a legend view.
            var creationOptions = new LegendCreationOptions(doc.ActiveView, thumbnailOptions, tagCreationOptions, selected.CurrentId);
            var parorder = IoCContainer.ResolveMain<IParametersManager>();
            /*Get AuxElementsForLengend*/
            List<ElementId> auxElFroLeg = IoCContainer.ResolveMain<IMaterialsManager>().GetConnectedMaterials(doc.GetElement(selected.CurrentId)).OrderBy(x => parorder.GetOrder(x)).Select(x => x.Id).ToList();
            // Materials connected to the selected element, sorted by the parameters manager's
            // order, each add one thumbnail in that order.
            foreach (ElementId elId in auxElFroLeg) {
                creationOptions.AddThumbnail(elId);
            }
            ElementId legendId = RevitLegendGenerator.IoC.IoCContainer.ApplicationFacade.CreateLegend(uiDoc, creationOptions);
            AddLegendUniqueIdToJournal(legendId, settings, selected);
            transG.Assimilate();
        }

        private void AddLegendUniqueIdToJournal(ElementId legendId, LegendSettings settings, DirectShapeElement selected) {
            // The unique id is stored rather than the ElementId, and is resolved back through
            // doc.GetElement later.
            string legendElementUniqueId = doc.GetElement(legendId).UniqueId;
            var journal = IoCContainer.ResolveMain<IAnalysisRecordsJournal>();
            var data = new RangeLegendData {LegendSettings = settings, RangeLegendUniqueId = legendElementUniqueId};
            // The record is found through the unique id of the selected colour-analysis element.
            string recordId = journal.GetRecordByColorAnalysUniqueId(doc.GetElement(selected.CurrentId).UniqueId);
            using var trans = new Transaction(doc);
            trans.Start("Add unique Id to journal");
            // The new entry is appended, and then only entries whose legend element still resolves
            // are kept. For example, with two stored entries where one legend has been deleted,
            // one old entry plus the new one are saved.
            var rangeData = journal.GetRangeLegendData(recordId)
                .Append(data).Where(CheckElementsValidation).ToList();
            journal.SetRangeLegendData(recordId, rangeData);
            journal.SaveToDocument();
            trans.Commit();
        }

        private bool CheckForDuplicates(Element item) {
            // True only for a non-null element that is still a valid object.
            return item != null && item.IsValidObject;
        }
        /// <summary>
        /// Get all saved items in journal
        /// </summary>
        private List<DirectShapeElement> GetDataItems() {
            // Record ids come from a freshly resolved journal. Each id is then read through the
            // journal field.
            var ids = IoCContainer.ResolveMain<IAnalysisRecordsJournal>().GetAllRecordsIds();
            return ids.Select(GetDirectShapeElement).ToList();
        }

        private bool CheckElementsValidation(RangeLegendData x) {
            Element element = doc.GetElement(x.RangeLegendUniqueId);
            return CheckForDuplicates(element);
        }

        private DirectShapeElement GetDirectShapeElement(string x) {
            return new DirectShapeElement(doc.GetElement(journal.GetColorAnalysElementUniqueId(x)), journal.GetAnalysType(x), journal.GetSourceElementUniqueId(x), journal.GetSourceElementLinkInstanceUniqueId(x));
        }
    }
}
