/*
 * Builds an undo/redo history for topography editing on top of Revit's own undo stack. Each
 * checkpoint is a pair of committed transactions that create and then delete a throwaway
 * DirectShape. The second of the pair is named with a per-session GUID, so it can be found later
 * in the toolbar's undo and redo name lists. Init must run first: it binds the document and
 * commits the initial marker. AddToUndo commits a regular marker and records a snapshot of the
 * current topo element in three parallel lists, indexed by the count of regular markers on the
 * undo list. UndoLast and RedoLast step Revit's stack from one regular marker to the next, then
 * rebuild points, creases, highlights, CAD elements, the reset-sketch flag and the topo element
 * from the matching snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.TriangulationTopoElementNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadFakeElementStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.UndoRedoPanelNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using RentaVex.FailureProcesors;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS
{
    /// <summary>
    /// Beyond the snapshot lists it holds no history of its own; how far undo or redo can go is
    /// read back from Revit's undo and redo name lists, so the counts also follow undos the user
    /// does through Revit.
    /// </summary>
    internal class QuickUndoRedoManager : IUndoRedoManager
    {
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly IViewNavigator _viewNavigator;
        private readonly IMainViewModelManager _mainViewModelManager;
        private readonly IHighlightedTopoElementsManager _highlightedTopoElementsManager;
        private readonly ICreaseManager _creaseManager;
        private readonly ISketchPreviewCreator _sketchPreviewCreator;
        private readonly ICadFakeElementStorage _cadFakeElementStorage;
        private readonly IInterfaceManager _interfaceManager;
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;

        private UndoRedoViewModel _viewModel;
        private Document _doc;
        private UIDocument _uiDoc;
        /// <summary>
        /// _currentIds, _savedTypes and _savedTopoElements are parallel: entry i belongs to the
        /// (i+1)-th regular marker counted on the undo list, so the snapshot for the current state
        /// sits at the regular-marker count minus one.
        /// </summary>
        private List<long> _currentIds;
        private List<TopoElemType> _savedTypes;
        private List<ITopoElement> _savedTopoElements;
        /// <summary>
        /// Both names are fresh GUIDs on each Init, so markers left by an earlier Init, or by other
        /// transactions, do not match the name searches below.
        /// </summary>
        private string _initialTransactionName;
        private string _regularTransactionName;

        private const string DefaultTypeName = "NewType";

        public QuickUndoRedoManager(ITopoPointsCollector topoPointsCollector, IViewNavigator viewNavigator, IMainViewModelManager mainViewModelManager, 
            IHighlightedTopoElementsManager highlightedTopoElementsManager, ICreaseManager creaseManager, ISketchPreviewCreator sketchPreviewCreator,
            ICadFakeElementStorage cadFakeElementStorage, IInterfaceManager interfaceManager, ITemporaryPointsStorage temporaryPointsStorage)
        {
            _temporaryPointsStorage = temporaryPointsStorage;
            _topoPointsCollector = topoPointsCollector;
            _viewNavigator = viewNavigator;
            _creaseManager = creaseManager;
            _highlightedTopoElementsManager = highlightedTopoElementsManager;
            _sketchPreviewCreator = sketchPreviewCreator;
            _mainViewModelManager = mainViewModelManager;
            _interfaceManager = interfaceManager;
            _cadFakeElementStorage = cadFakeElementStorage;
        }

        /// <summary>
        /// Highlights are read before any transaction, then cleared and set again after the regular
        /// marker is committed. The snapshot is taken last, so GetRegularTransactionCount already
        /// includes the new marker. The buttons end with undo depending on the two-marker rule and
        /// redo off.
        /// </summary>
        public void AddToUndo()
        {
            var highlightedPoints = GetHighlightedElements();
            void action()
            {
                SavePointsToStorage();
                RunTransaction(_regularTransactionName);
                ResetHighlightedPoints();
                SetHighlightedPoints(highlightedPoints);
                _viewModel?.SetUndoEnabled(IsUndoEnable());
                _viewModel?.SetRedoEnabled(false);
                AddCurrentIdTypeAndElem();
            }

            action();
            UpdatePoints();
        }

        private void UpdatePoints()
        {
            _topoPointsCollector.UpdatePoints();
        }

        /// <summary>
        /// Wraps the collector's save in its own committed transaction, which is committed before
        /// the marker pair.
        /// </summary>
        private void SavePointsToStorage()
        {
            using (Transaction tr = new Transaction(_doc, "SavePointsToStorageAndTriangulation"))
            {
                tr.Start("SavePointsToStorageAndTriangulation");
                _topoPointsCollector.SavePointsToStorage();

                tr.Commit();
            }
        }

        private void SetHighlightedPoints(IList<IHighlightElement> highlightedPoints)
        {
            using (Transaction tr = new Transaction(_doc, "SetHighlightedPoints"))
            {
                tr.Start("SetHighlightedPoints");
                _highlightedTopoElementsManager.SetHighlightedTopoElements(highlightedPoints);

                tr.Commit();
            }
        }

        /// <summary>
        /// Clears highlights by passing an empty list; AddToUndo calls this before setting the
        /// captured highlights again.
        /// </summary>
        private void ResetHighlightedPoints()
        {
            using (Transaction tr = new Transaction(_doc, "ResetHighlightedPoints"))
            {
                tr.Start("ResetHighlightedPoints");
                _highlightedTopoElementsManager.SetHighlightedTopoElements(new List<IHighlightElement>());

                tr.Commit();
            }
        }

        private IList<IHighlightElement> GetHighlightedElements()
        {
            var highlightedPoints = _highlightedTopoElementsManager.GetHighlightedElements();
            return highlightedPoints;
        }

        /// <summary>
        /// Needs at least one regular marker on the undo list (AddToUndo has just committed one);
        /// otherwise GetRange gets a negative count. Example: three checkpoints, two undone, then a
        /// new AddToUndo gives a count of 2. The lists are cut to their first entry and the new
        /// snapshot becomes entry 2, dropping the two undone ones.
        /// </summary>
        private void AddCurrentIdTypeAndElem()
        {
            var count = GetRegularTransactionCount();

            var topoManager = IoCContainer.ResolveMain<ITopoManager>();

            _currentIds = _currentIds.GetRange(0, count - 1);
            _savedTypes = _savedTypes.GetRange(0, count - 1);
            _savedTopoElements = _savedTopoElements.GetRange(0, count - 1);

            var element = topoManager.GetTopoElement();

            _currentIds.Add(topoManager.GetTopoId().Value);
            _savedTypes.Add(element.Type);
            // Only triangulation elements are copied; any other element type stores null, which
            // SetElementToTopoManager later passes on to the topo manager.
            _savedTopoElements.Add((element as TriangulationTopoElement)?.Copy());
        }

        /// <summary>
        /// Counts entries on the undo list whose name equals the regular marker name.
        /// </summary>
        private int GetRegularTransactionCount()
        {
            return UIFrameworkServices.QuickAccessToolBarService
                .collectUndoRedoItems(true).Count(x => x.Equals(_regularTransactionName));
        }

        /// <summary>
        /// Sketch mode is read before and after the undo. If the undo entered sketch mode, the main
        /// mode switches to Selection; if it left it, the mode switches to DrawLine. Unlike
        /// AddToUndo, this path needs SetViewModel to have been called.
        /// </summary>
        public void UndoLast()
        {
            var sketchManager = IoCContainer.ResolveMain<ICurveDrawerEditSketch>();
            var isInEditSketchMode = sketchManager.IsInEditSketchMode();

            var isUndo = UndoLastAction();
            // With fewer than two regular markers no undo is done, and only the undo button is
            // updated.
            if (!isUndo)
            {
                _viewModel.SetUndoEnabled(false);
                return;
            }

            var isInEditSketchModeNew = sketchManager.IsInEditSketchMode();

            // After a successful undo, points and creases are reloaded from the document,
            // highlights are cleared, and the topo element is replaced by the snapshot for the
            // marker now counted last.
            _topoPointsCollector.ResetFromDocument();
            _viewModel.SetUndoEnabled(IsUndoEnable());
            _viewModel.SetRedoEnabled(true);
            if (isInEditSketchModeNew)
                HideTemporaryGraphicPoints();
            _creaseManager.ResetFromDocument();
            _highlightedTopoElementsManager.SetHighlightedTopoElements(new List<IHighlightElement>());
            HideCadFakeElements();
            SetIsResetSketchEnabled();
            SetElementToTopoManager();

            if (!isInEditSketchMode && isInEditSketchModeNew)
                _mainViewModelManager.ChangeMainMode(MainMode.Selection);
            else if (isInEditSketchMode && !isInEditSketchModeNew)
                _mainViewModelManager.ChangeMainMode(MainMode.DrawLine);
        }

        private void HideTemporaryGraphicPoints()
        {
            _temporaryPointsStorage.SetVisibility(false);
        }

        /// <summary>
        /// Despite the transaction name, each element passing the storage filter is passed to
        /// HideElement; with no matches no transaction is opened at all.
        /// </summary>
        private void HideCadFakeElements()
        {
            var filter = _cadFakeElementStorage.GetFilter();
            var elements = new FilteredElementCollector(_doc).WhereElementIsNotElementType()
                .WherePasses(filter).ToList();
            if (!elements.Any())
                return;

            using (Transaction tr = new Transaction(_doc, "DeleteElements"))
            {
                tr.Start("DeleteElements");

                foreach (var elem in elements)
                    _interfaceManager.HideElement(elem.Id);

                tr.Commit();
            }
        }

        private void SetIsMainProperiesEnabled()
        {
            var count = GetRegularTransactionCount();
            var currentType = _savedTypes[count - 1];
            _mainViewModelManager.SetAreMainPropertiesEnabled(currentType.Equals(TopoElemType.Triangulation));
        }

        /// <summary>
        /// The reset-sketch command is enabled only when the sketch preview has at least one curve.
        /// </summary>
        private void SetIsResetSketchEnabled()
        {
            var curves = _sketchPreviewCreator.GetCurves();
            _mainViewModelManager.SetIsResetSketchEnabled(curves.Any());
        }

        /// <summary>
        /// Reads the snapshot at the regular-marker count minus one, matching the state reached by
        /// the undo or redo. It hands the topo manager a new Copy() of it rather than the stored
        /// instance, with UpdatePointsInGeneral set. Visualisation is prepared and updated only
        /// after the element is set.
        /// </summary>
        private void SetElementToTopoManager()
        {
            var count = GetRegularTransactionCount();
            var currentId = _currentIds[count - 1];
            var currentType = _savedTypes[count - 1];
            var topoManager = IoCContainer.ResolveMain<ITopoManager>();
            var element = (_savedTopoElements[count - 1] as TriangulationTopoElement)?.Copy();
            if (element is TriangulationTopoElement txTopoElem)
                txTopoElem.UpdatePointsInGeneral = true;
            topoManager.SetNewTopoElement(element);

            if (element is TriangulationTopoElement tritopoElem)
                tritopoElem.PrepareForVisualisation(_uiDoc);

            if (element is TriangulationTopoElement tritopoElem1)
                tritopoElem1.UpdateTriangulationAndVisualisation();
        }

        /// <summary>
        /// Takes the first two regular markers in list order and performs as many undo steps as the
        /// second one's index. Example: names [a, R, b, c, R] give indices 1 and 4, so four
        /// operations are undone. The view is saved before the undo and restored after it.
        /// </summary>
        private bool UndoLastAction()
        {
            var quickAccess = UIFrameworkServices.QuickAccessToolBarService;
            var items = quickAccess.collectUndoRedoItems(true);
            var filteredItems = items.Select((s, index) => (s, index)).Where(x => x.s.Equals(_regularTransactionName)).Take(2)
                .ToList();
            if (filteredItems.Count != 2)
                return false;


            var last = filteredItems.LastOrDefault().index;

            _viewNavigator.Save(_uiDoc);
            quickAccess.performMultipleUndoRedoOperations(true, last);
            _viewNavigator.Restore();
            return true;
        }

        /// <summary>
        /// Undo is offered only when two regular markers exist, the same condition UndoLastAction
        /// needs to act.
        /// </summary>
        private bool IsUndoEnable()
        {
            var quickAccess = UIFrameworkServices.QuickAccessToolBarService;
            var items = quickAccess.collectUndoRedoItems(true);

            var filteredItems = items.Where(x => x.Equals(_regularTransactionName)).Take(2).Count() == 2;
            return filteredItems;
        }

        /// <summary>
        /// Mirrors UndoLast: the same sketch-mode comparison and the same rebuild from the document
        /// and snapshot, but the undo button is enabled outright and redo follows IsRedoEnable.
        /// </summary>
        public void RedoLast()
        {
            var sketchManager = IoCContainer.ResolveMain<ICurveDrawerEditSketch>();
            var isInEditSketchMode = sketchManager.IsInEditSketchMode();
            var isRedo = RedoLastAction();
            if (!isRedo)
            {
                _viewModel.SetRedoEnabled(false);
                return;
            }

            var isInEditSketchModeNew = sketchManager.IsInEditSketchMode();

            _viewModel.SetUndoEnabled(true);

            _topoPointsCollector.ResetFromDocument();
            _viewModel.SetRedoEnabled(IsRedoEnable());
            if (isInEditSketchModeNew)
                HideTemporaryGraphicPoints();
            _creaseManager.ResetFromDocument();
            _highlightedTopoElementsManager.SetHighlightedTopoElements(new List<IHighlightElement>());
            HideCadFakeElements();
            SetIsResetSketchEnabled();
            SetElementToTopoManager();


            if (!isInEditSketchMode && isInEditSketchModeNew)
                _mainViewModelManager.ChangeMainMode(MainMode.Selection);
            else if (isInEditSketchMode && !isInEditSketchModeNew)
                _mainViewModelManager.ChangeMainMode(MainMode.DrawLine);
        }

        /// <summary>
        /// Any regular marker on the redo list enables redo.
        /// </summary>
        private bool IsRedoEnable()
        {
            var quickAccess = UIFrameworkServices.QuickAccessToolBarService;
            var items = quickAccess.collectUndoRedoItems(false);
            return items.Any(x => x.Equals(_regularTransactionName));
        }


        /// <summary>
        /// Redo runs through the first regular marker inclusive, hence index + 1. Example: redo
        /// names [x, R] give index 1 and two redo operations. With no match the default tuple has a
        /// null name, and the method returns false.
        /// </summary>
        private bool RedoLastAction()
        {
            var quickAccess = UIFrameworkServices.QuickAccessToolBarService;
            var items = quickAccess.collectUndoRedoItems(false);
            var firstOrDefault = items.Select((s, index) => (s, index)).FirstOrDefault(x => x.s.Equals(_regularTransactionName));
            if (firstOrDefault.s == null)
                return false;


            _viewNavigator.Save(_uiDoc);
            quickAccess.performMultipleUndoRedoOperations(false, firstOrDefault.index + 1);
            _viewNavigator.Restore();
            return true;
        }

        /// <summary>
        /// Must run before any other call: it binds the document, creates empty snapshot lists and
        /// fresh marker names, and commits the initial marker that UndoToInitialMark and
        /// DoesUndoContainInitialMark search for.
        /// </summary>
        public void Init(UIDocument uiDoc)
        {
            _doc = uiDoc.Document;
            _uiDoc = uiDoc;
            _savedTypes = new List<TopoElemType>();
            _currentIds = new List<long>();
            SetTransactionNames();
            _savedTopoElements = new List<ITopoElement>();
            RunTransaction(_initialTransactionName);
        }

        private void SetTransactionNames()
        {
            _regularTransactionName = Guid.NewGuid().ToString();
            _initialTransactionName = Guid.NewGuid().ToString();
        }


        /// <summary>
        /// A marker is two commits: the first creates a generic-model DirectShape under a fixed
        /// name, the second deletes it under the given name. The named entry therefore follows its
        /// own creation entry directly.
        /// </summary>
        private void RunTransaction(string name)
        {
            var directShapeId = CreateDirectShape();
            DeleteDirShapeId(directShapeId, name);
        }

        private void DeleteDirShapeId(ElementId directShapeId, string name)
        {
            using (Transaction tr = new Transaction(_doc, name))
            {
                tr.Start(name);
                _doc.Delete(directShapeId);
                tr.Commit();
            }
        }

        private ElementId CreateDirectShape()
        {
            using (Transaction tr = new Transaction(_doc, "SetCurrentTransactionId"))
            {
                tr.Start("SetCurrentTransactionId");
                var directShape = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
                tr.Commit();
                return directShape.Id;
            }
        }

        public void SetViewModel(UndoRedoViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// Each mark gets its own GUID name, distinct from the regular and initial marker names and
        /// from other marks.
        /// </summary>
        public PositionMark Mark()
        {
            var name = Guid.NewGuid();

            RunTransaction(name.ToString());

            return new PositionMark(name.ToString());
        }

        public bool DoesUndoContainMark(PositionMark mark)
        {
            return DoesUndoContain(mark.Name);
        }



        private bool DoesUndoContain(string markName)
        {
            var quickAccess = UIFrameworkServices.QuickAccessToolBarService;
            var items = quickAccess.collectUndoRedoItems(true);

            return items.Any(x => x.Equals(markName));
        }

        public bool DoesUndoContainInitialMark()
        {
            return DoesUndoContain(_initialTransactionName);
        }

        public void ReturnToMark(PositionMark mark)
        {
            ReturnToTransaction(mark.Name);
        }

        public void UndoToInitialMark()
        {
            ReturnToTransaction(_initialTransactionName);
        }

        /// <summary>
        /// Undoes index + 2 steps; the two extra steps cover the pair of commits RunTransaction
        /// makes for one mark. Example: a mark found at index 1 gives three undo operations. An
        /// unknown name does nothing.
        /// </summary>
        private void ReturnToTransaction(string markName)
        {
            var quickAccess = UIFrameworkServices.QuickAccessToolBarService;
            var items = quickAccess.collectUndoRedoItems(true);

            var firstOrDefault = items.Select((s, index) => (s, index)).FirstOrDefault(x => x.s.Equals(markName));
            if (firstOrDefault.s == null)
                return;

            var count = firstOrDefault.index + 2;
            quickAccess.performMultipleUndoRedoOperations(true, count);
        }

        /// <summary>
        /// Returns -1 when the mark is not on the undo list; otherwise returns the index of its
        /// first match.
        /// </summary>
        public int UndoCountTo(PositionMark positionMark)
        {
            var items = UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(true);
            var name = items.FirstOrDefault(x => x.Equals(positionMark.Name));
            return name == null ? -1 : items.IndexOf(name);
        }

        /// <summary>
        /// Commits a throwaway change under the caller's transaction name: the default plan view
        /// type is duplicated under an unused name and deleted again inside the same transaction.
        /// </summary>
        public void EraseRedo(Document doc, string transactionName)
        {
            using (Transaction tr = new Transaction(doc, "EraseRedo"))
            {
                var options = tr.GetFailureHandlingOptions();

                tr.Start(transactionName);
                var typeId = doc.GetDefaultElementTypeId(ElementTypeGroup.ViewTypePlan);

                var type = doc.GetElement(typeId) as ElementType;

                var names = GetAllTypesNames(doc);

                var dupName = CreateUniqueName("DupPlan", names);

                var dup = type.Duplicate(dupName);
                doc.Delete(dup.Id);

                // The preprocessor is installed after Start but before Commit, which is when Revit
                // processes failures for this transaction.
                options.SetFailuresPreprocessor(new ErrorSwallower());

                tr.SetFailureHandlingOptions(options);

                tr.Commit();
            }
        }

        /// <summary>
        /// Counts regular markers on the undo list. Because UndoLastAction needs two, n markers
        /// allow n − 1 successful UndoLast calls.
        /// </summary>
        public int GetPossibleUndoCount()
        {
            var quickAccess = UIFrameworkServices.QuickAccessToolBarService;
            var items = quickAccess.collectUndoRedoItems(true);
            return items.Select((s, index) => (s, index)).Count(x => x.Item1.Equals(_regularTransactionName));
        }

        /// <summary>
        /// Counts regular markers on the redo list; each RedoLast consumes one.
        /// </summary>
        public int GetPossibleRedoCount()
        {
            var quickAccess = UIFrameworkServices.QuickAccessToolBarService;
            var items = quickAccess.collectUndoRedoItems(false);
            return items.Select((s, index) => (s, index)).Count(x => x.Item1.Equals(_regularTransactionName));
        }

        private IList<string> GetAllTypesNames(Document doc)
        {
            return new FilteredElementCollector(doc).
                WhereElementIsElementType().
                Select(s=>s.Name).
                ToList();
        }

        /// <summary>
        /// Returns baseName when no existing name matches it ignoring case. Otherwise it returns
        /// the first free "baseName n" for n from 0 to 99, or null if all are taken; the loop body
        /// always returns on its first pass. Example: with "dupplan" and "DupPlan 0" taken, the
        /// result is "DupPlan 1".
        /// </summary>
        private string CreateUniqueName(string baseName, IList<string> currentNames)
        {
            while (true)
            {
                if (currentNames.All(x => !x.Equals(baseName, StringComparison.CurrentCultureIgnoreCase)))
                    return baseName;
                var elem = Enumerable.Range(0, 100).Select(s => $"{baseName} {s}")
                    .FirstOrDefault(x => currentNames.All(y => !y.Equals(x, StringComparison.CurrentCultureIgnoreCase)));
                return elem;
            }
        }

        /// <summary>
        /// Index of the last regular marker in list order; with none, the default tuple yields 0.
        /// </summary>
        public int GetCurrentTransactionPosition()
        {
            var quickAccess = UIFrameworkServices.QuickAccessToolBarService;
            var items = quickAccess.collectUndoRedoItems(true);
            return items.Select((s, index) => (s, index)).LastOrDefault(x => x.Item1.Equals(_regularTransactionName))
                .Item2;
        }

        /// <summary>
        /// Undoes the difference between the current position and the requested one; a target at or
        /// beyond the current position does nothing. Example: current 7 and target 4 give three
        /// undo operations.
        /// </summary>
        public void RollbackToPosition(int position)
        {
            var rollBackCount = GetCurrentTransactionPosition() - position;
            if (rollBackCount <= 0)
                return;
            var quickAccess = UIFrameworkServices.QuickAccessToolBarService;
            quickAccess.performMultipleUndoRedoOperations(true, rollBackCount);
        }
    }
}
