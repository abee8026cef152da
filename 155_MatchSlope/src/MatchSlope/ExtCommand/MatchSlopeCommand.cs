/*
 * Runs a two-step selection in Revit and then copies the slope shape of the first set of slabs
 * onto the second. Execute resets shared state and starts the first selection. Its callback,
 * StartSecondSelectionEvent, stores the source references and starts a second selection that
 * excludes them. The second callback, ExecuteMainCommand, checks the sources for top or bottom
 * faces and shows a settings dialog. It then passes the triangulated source faces and the target
 * ids to PublicAlignerProvider.Align inside one transaction group and saves the settings. Because
 * the later steps are callbacks, Execute returns Succeeded before either selection ends.
 */
using System.Collections.Generic;
using System.Linq;
using NordeZa.InterfaceTools;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MatchSlope.Common;
using MatchSlope.Events.SourceSelectionEvent;
using MatchSlope.ExtensibleStorage;
using MatchSlope.MVVM.VM;
using MatchSlope.SettingsWindow.VM;
using MatchSlope.SettingsWindow.View;
using Elem = MatchSlope.Common.MultilangManagerNS.MultiLangKey;
using LicenseManager;
using UltimateTopographyEditTool.StaticClasses.PublicAlignerNS;

namespace MatchSlope.ExtCommand
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for the command, so the code opens its own, as
    /// the TransactionGroup below and SettingsStorage.Save do.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class MatchSlopeCommand : IExternalCommand
    {
        private UIApplication _uiApp;
        private UIDocument _uiDoc;
        private Autodesk.Revit.DB.Document _doc;

        /// <summary>
        /// References to slabs with their own slope (sources)
        /// </summary>
        private IList<Reference> _sourcesRefs;

        /// <summary>
        /// References to slabs for what need to add or turn off slope (what need to be changed)
        /// </summary>
        private IList<Reference> _slabsRefs;

        public Result Execute(ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            // Menu is called before the try, so an exception thrown here is not caught by the
            // handler below.
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Menu(commandData.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);
            try
            {
                RevitVersionInfo.InitializeVersion(commandData.Application);
                LocalizationHelper.Initialize();
                // Starts each run with an empty highlight list; the first callback later fills it
                // with the chosen sources.
                CurrentState.RefToHighlite = new List<Reference>();
                _uiApp = commandData.Application;
                _uiDoc = _uiApp.ActiveUIDocument;
                _doc = _uiDoc.Document;
                
                // StartEvent only queues an external event and shows a modeless window, so Execute
                // reaches Succeeded while the user is still selecting.
                StartEvent();
            }
            catch (System.Exception ex)
            {
                // Catches only exceptions from this setup; failures in the later callbacks are
                // handled inside those callbacks.
                TaskDialog.Show("MatchSlope - критическая ошибка", ex.Message + "\n\n" + ex.StackTrace);
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(commandData.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);
                return Result.Failed;
            }

            return Result.Succeeded;
        }

        private void StartEvent()
        {
            // The chosen references are delivered to StartSecondSelectionEvent, passed here as the
            // post command.
            SelectionEvent.
                CreateInstance(_uiApp, StartSecondSelectionEvent,
                        new SelectionArgs(LocalizationHelper.GetText(Elem.FilterSelectTargetSlabsText),
                                                   new FloorRoofToposolidSelectionFilter(), true));
            SelectionEvent.StartSelection();
        }

        #region Second selection event

        /// <summary>
        /// Receives the source references from the first selection; a null or empty list ends the
        /// run with a license Cancel.
        /// </summary>
        public void StartSecondSelectionEvent(IEnumerable<Reference> referListEnum)
        {

            // get reference list. Filter already check the type
            var reflist = referListEnum?.ToList();
            if (reflist == null)
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(_uiApp, System.Reflection.Assembly.GetExecutingAssembly().Location);
                return;
            }
            var validateResult = CollectionHelpers.HasItems(reflist);
            // check validate. If validate false - return
            if (validateResult == false)
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(_uiApp, System.Reflection.Assembly.GetExecutingAssembly().Location);
                return;
            }
            // ToList gives the highlight list its own copy, separate from the list kept in
            // _sourcesRefs.
            CurrentState.RefToHighlite = reflist.ToList();
            _sourcesRefs = reflist;
            // These ids go to ElementExclusionFilter for the second selection step.
            var ids = reflist.Select(reference => reference.ElementId).ToList();

            // update event handler, set new selection filter and selection message
            SelectionEvent.CreateInstance(_uiApp, ExecuteMainCommand,
                    new SelectionArgs(LocalizationHelper.GetText(Elem.FilterSelectSlabsForEditingText),
                        new ElementExclusionFilter(ids), false));
                       
            SelectionEvent.StartSelection();
        }

        #endregion

        #region Main command

        /// <summary>
        /// Runs after the second selection with the target references and reads _sourcesRefs from
        /// the previous step.
        /// </summary>
        public void ExecuteMainCommand(IList<Reference> referencesToModify)
        {
            
            // An empty target set cancels the license run before any dialog opens.
            if (!referencesToModify.Any())
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(_uiApp, System.Reflection.Assembly.GetExecutingAssembly().Location);
                return;
            }
            try
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Run(_uiApp, System.Reflection.Assembly.GetExecutingAssembly().Location);
                // TopToTop makes GetMeshFromReference take top faces, and TopToBase makes it take
                // bottom faces. These two calls therefore test whether any source has a
                // triangulable top face or bottom face.
                bool isTswTsectionDetected = ElementsContainsShape(_sourcesRefs, ShapeCopyType.TopToTop);
                bool isBswTsectionDetected = ElementsContainsShape(_sourcesRefs, ShapeCopyType.TopToBase);

                // With neither face kind on any source, only a warning is shown and nothing is
                // changed.
                if (!isTswTsectionDetected && !isBswTsectionDetected)
                {
                    ShowNoSectionsPresentMessage();
                    return;
                }

                bool isFlatPresent = ElementsContainsFlatFace(referencesToModify);
                // SettingsStorage.Get falls back to SlopeCloneOptions.Default when the project has
                // no stored settings.
                var options = SettingsStorage.Get(_doc);
                var vm = new SettingsWindowViewModel(_doc, options, isFlatPresent, isTswTsectionDetected, isBswTsectionDetected);
                var view = new SettingsWindow.View.SettingsWindow
                {
                    DataContext = vm
                };

                view.ShowDialog();
                // A dialog closed without success returns before any transaction starts.
                if (!vm.IsSucceed) return;

                options = vm.Options;

                // The group gathers the aligner's work and Save's transaction, and Assimilate
                // merges them into one undo step. If an exception leaves the group unassimilated,
                // disposing it rolls everything back.
                using (var tg = new TransactionGroup(_doc))
                {
                    tg.Start(LocalizationHelper.GetText(Elem.TransactGrMatchSlopeText));

                    // The chosen type selects the source faces: TopToTop and BaseToTop use top
                    // faces, while the other types use bottom faces.
                    var vertices = GetRefSlabsVertices(_sourcesRefs, options.Type);
                    _slabsRefs = referencesToModify;
                    // BaseToBase and BaseToTop set useBaseLevel, which is passed to AlignSettings
                    // along with the offset and the reset-shape flag.
                    bool useBaseLevel = options.Type.Equals(ShapeCopyType.BaseToBase) ||
                                        options.Type.Equals(ShapeCopyType.BaseToTop);

                    PublicAlignerProvider.Align(_uiApp, _slabsRefs.Select(r => r.ElementId).ToList(), vertices, new AlignSettings(options.Offset,
                        useBaseLevel, options.IsResetShape)
                    {
                        ProgressBarTitle = LocalizationHelper.GetText(Elem.ProgressBarTitle)
                    });

                    // Saved only after Align returns, so only settings from runs that reach this
                    // point are stored.
                    SettingsStorage.Save(_doc, options);
                    tg.Assimilate();
                }
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Finish(_uiApp, System.Reflection.Assembly.GetExecutingAssembly().Location);
            }
            catch (System.Exception)
            {
                // The exception is neither rethrown nor shown; only the license run is cancelled.
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(_uiApp, System.Reflection.Assembly.GetExecutingAssembly().Location);
            }
        }

        private void ShowNoSectionsPresentMessage()
        {
            new NoShapeWarning().Show();
        }

        /// <summary>
        /// True as soon as any reference yields at least one mesh; references whose triangulation
        /// failed add no meshes.
        /// </summary>
        private bool ElementsContainsShape(IList<Reference> elements, ShapeCopyType shapeCopyType)
        {
            return elements
                .SelectMany(r => GetMeshFromReference(_doc, r, shapeCopyType))
                .Any();
        }
        
        private IList<Mesh> GetRefSlabsVertices(IEnumerable<Reference> refs, ShapeCopyType shapeCopyType)
        {
            return refs
                .SelectMany(r => GetMeshFromReference(_doc, r, shapeCopyType))
                .Where(m => m != null)
                .ToList();
        }

        /// <summary>
        /// Goes from each reference to its element, following a link when needed, then to its type.
        /// Only HostObjAttributes types are tested for a flat, planar shape.
        /// </summary>
        private bool ElementsContainsFlatFace(IList<Reference> refs)
        {
            return refs
                .Select(GetElementFromRef)
                .Select(GetTypeElement)
                .Where(element => element is HostObjAttributes)
                .Cast<HostObjAttributes>()
                .Where(FlatNotPlanarUtils.IsFlatElement)
                .Any(FlatNotPlanarUtils.IsPlanar); // there is at least one flat surface element
        }

        private Element GetElementFromRef(Reference reference)
        {
            // For a linked reference, the host document returns the RevitLinkInstance, so the real
            // element is read from the link document by LinkedElementId.
            var element = _doc.GetElement(reference);
            
            // handling linked element
            if (element is RevitLinkInstance linkInstance)
            {
                var linkedDoc = linkInstance.GetLinkDocument();
                var linkedElementId = reference.LinkedElementId;
                return linkedDoc.GetElement(linkedElementId);
            }
            return element;
        }
        
        /// <summary>
        /// Gets the meshes of the top or bottom faces of the referenced element
        /// </summary>
        private IList<Mesh> GetMeshFromReference(Document doc, Reference reference, ShapeCopyType shapeCopyType)
        {
            var element = doc.GetElement(reference);
            if (element is RevitLinkInstance)
                return GetMeshFromLinkedDocument(doc, reference, shapeCopyType);
            // For example, TopToTop or BaseToTop read top faces, while TopToBase or BaseToBase
            // read bottom faces.
            var stf = (shapeCopyType.Equals(ShapeCopyType.TopToTop) || shapeCopyType.Equals(ShapeCopyType.BaseToTop))
                ? HostObjectUtils.GetTopFaces((element as HostObject)!)
                : HostObjectUtils.GetBottomFaces((element as HostObject)!);
            // Each face reference is resolved back to a Face on the element and triangulated, and
            // null triangulations are dropped.
            return stf
                // get faces that contains in element
                .Select(element.GetGeometryObjectFromReference)
                .Cast<Autodesk.Revit.DB.Face>()
                .Select(face => face.Triangulate())
                .Where(t => t != null)
                .ToList();
        }

        private IList<Mesh> GetMeshFromLinkedDocument(Document doc,
                                                      Reference reference, ShapeCopyType shapeCopyType)
        {
            var linkInstance = doc.GetElement(reference) as RevitLinkInstance;
            if (linkInstance == null)
                return new List<Mesh>();
            var linkedDocument = linkInstance.GetLinkDocument();

            // Get the transformation of the RevitLinkInstance
            var transform = linkInstance.GetTotalTransform();
            // CreateReferenceInLink makes a reference valid inside the link document, so the
            // recursive call resolves it there. The meshes come back in link coordinates and are
            // moved into host coordinates by the link's total transform.
            var r = reference.CreateReferenceInLink();

            return GetMeshFromReference(linkedDocument, r, shapeCopyType)
                .Select(mesh => mesh.get_Transformed(transform))
                .ToList();
        }

        private Element GetTypeElement(Element element)
        {
            // The type is looked up in the host document.
            return _doc.GetElement(element.GetTypeId());
        }
        #endregion
    }
}
