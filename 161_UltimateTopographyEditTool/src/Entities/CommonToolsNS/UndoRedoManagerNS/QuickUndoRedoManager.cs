using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using RentaVex.FailureProcesors;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.TriangulationTopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadFakeElementStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.UndoRedoPanelNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS
{
    /// <summary>
    /// Быстрый менеджер отмены/повторения операций, работающий через механизм транзакций Revit.
    /// Использует транзакции для фиксации возможных точек возврата и позволяет быстро
    /// откатываться к предыдущим состояниям.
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
        private List<long> _currentIds;
        private List<TopoElemType> _savedTypes;
        private List<ITopoElement> _savedTopoElements;
        private string _initialTransactionName;
        private string _regularTransactionName;
        private const string DefaultTypeName = "NewType";

        /// <summary>
        /// Инициализирует новый экземпляр <see cref="QuickUndoRedoManager"/>.
        /// </summary>
        public QuickUndoRedoManager(
            ITopoPointsCollector topoPointsCollector,
            IViewNavigator viewNavigator,
            IMainViewModelManager mainViewModelManager,
            IHighlightedTopoElementsManager highlightedTopoElementsManager,
            ICreaseManager creaseManager,
            ISketchPreviewCreator sketchPreviewCreator,
            ICadFakeElementStorage cadFakeElementStorage,
            IInterfaceManager interfaceManager,
            ITemporaryPointsStorage temporaryPointsStorage)
        {
            _topoPointsCollector = topoPointsCollector;
            _viewNavigator = viewNavigator;
            _mainViewModelManager = mainViewModelManager;
            _highlightedTopoElementsManager = highlightedTopoElementsManager;
            _creaseManager = creaseManager;
            _sketchPreviewCreator = sketchPreviewCreator;
            _cadFakeElementStorage = cadFakeElementStorage;
            _interfaceManager = interfaceManager;
            _temporaryPointsStorage = temporaryPointsStorage;
        }

        /// <summary>
        /// Добавлет новую операцию в стек отмены, сохраняя текущие точки и подсветку.
        /// Также запускает регулярную транзакцию для фиксации состояния.
        /// </summary>
        public void AddToUndo()
        {
            // Highlights are cleared before the points are saved and the marker is run, then
            // reapplied in a transaction above the marker. Undoing back to this marker therefore
            // also removes the highlights, which matches UndoLast and RedoLast clearing them.
            IList<IHighlightElement> highlightedPoints = GetHighlightedElements();
            ResetHighlightedPoints();
            SavePointsToStorage();
            RunTransaction(_regularTransactionName);
            SetHighlightedPoints(highlightedPoints);
            // The null checks allow AddToUndo before SetViewModel. UndoLast and RedoLast
            // dereference _viewModel directly, so SetViewModel must have been called before them.
            _viewModel?.SetUndoEnabled(IsUndoEnable());
            _viewModel?.SetRedoEnabled(false);
            // This must run after RunTransaction, because the list trimming reads the marker
            // count, which already includes this step's marker.
            AddCurrentIdTypeAndElem();
            UpdatePoints();
        }

        /// <summary>
        /// Обновляет геометрию топографических точек из хранилища.
        /// </summary>
        private void UpdatePoints()
        {
            _topoPointsCollector.UpdatePoints();
        }

        /// <summary>
        /// Сохраняет текущие топографические точки в хранилище в рамках транзакции.
        /// </summary>
        private void SavePointsToStorage()
        {
            using Transaction t = new Transaction(_doc, "Save hidden point");
            t.Start();
            _topoPointsCollector.SavePointsToStorage();
            t.Commit();
        }

        /// <summary>
        /// Устанавливает подсвеченные элементы в менеджере с транзакцией.
        /// </summary>
        /// <param name="highlightedPoints">Список элементов, которые необходимо подсветить.</param>
        private void SetHighlightedPoints(IList<IHighlightElement> highlightedPoints)
        {
            using Transaction t = new Transaction(_doc, "Set highlited points");
            t.Start();
            _highlightedTopoElementsManager.SetHighlightedTopoElements(highlightedPoints);
            t.Commit();
        }

        /// <summary>
        /// Сбрасывает подсвеченные элементы (устанавливает пустой список).
        /// </summary>
        private void ResetHighlightedPoints()
        {
            using Transaction t = new Transaction(_doc, "Reset highlited points");
            t.Start();
            _highlightedTopoElementsManager.SetHighlightedTopoElements(new List<IHighlightElement>());
            t.Commit();
        }

        /// <summary>
        /// Получает список текущих подсвеченных элементов.
        /// </summary>
        private IList<IHighlightElement> GetHighlightedElements()
        {
            return _highlightedTopoElementsManager.GetHighlightedElements();
        }

        /// <summary>
        /// Добавляет текущий ID, тип и копию элемента в соответствующие списки stack.
        /// Предварительно обрезает списки по количеству regular‑транзакций.
        /// </summary>
        private void AddCurrentIdTypeAndElem()
        {
            int transactionCount = GetRegularTransactionCount();
            // The three lists are indexed by regular marker, oldest first, so entry i belongs to
            // the (i+1)-th marker still in the undo history. The marker for this step has just
            // been added. Trimming to count-1 therefore drops entries for steps that were undone
            // and then replaced by this new step, and the Add fills the last slot. For example,
            // three entries, two undos, then a new step gives a count of 2: one entry is kept and
            // one is added.
            _currentIds = _currentIds.GetRange(0, transactionCount - 1);
            ITopoManager topoManager = IoCContainer.ResolveMain<ITopoManager>();
            _currentIds.Add(topoManager.GetTopoId().Value);
            _savedTypes = _savedTypes.GetRange(0, transactionCount - 1);
            _savedTypes.Add(topoManager.GetTopoElement().Type);
            _savedTopoElements = _savedTopoElements.GetRange(0, transactionCount - 1);
            // Only triangulation elements are copied. Other element kinds are stored as null, and
            // restoring such a slot sets a null element in the topo manager.
            _savedTopoElements.Add(topoManager.GetTopoElement() is TriangulationTopoElement {} triangulationTopoElement
                ? triangulationTopoElement.Copy()
                : null);
        }

        /// <summary>
        /// Возвращает количество regular‑транзакций в текущем документе.
        /// </summary>
        private int GetRegularTransactionCount()
        {
            return UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(true)
                .Count(x => x.Equals(_regularTransactionName));
        }

        /// <summary>
        /// Выполняет undo последней операции, восстанавливает состояние и обновляет UI.
        /// </summary>
        public void UndoLast()
        {
            ICurveDrawerEditSketch curveDrawerEditSketch = IoCContainer.ResolveMain<ICurveDrawerEditSketch>();
            // The sketch mode is read before and after the undo. When the host undo crosses the
            // start or end of sketch editing, the main mode is switched to match the restored
            // document.
            bool isInEditSketch = curveDrawerEditSketch.IsInEditSketchMode();

            if (!UndoLastAction())
            {
                _viewModel.SetUndoEnabled(false);
                return;
            }

            bool isInEditSketchAfterUndo = curveDrawerEditSketch.IsInEditSketchMode();

            _viewModel.SetUndoEnabled(IsUndoEnable());
            _viewModel.SetRedoEnabled(true);

            // Cached points and creases are reread from the document because the host undo has
            // replaced the model state they were built from.
            _topoPointsCollector.ResetFromDocument();

            if (isInEditSketchAfterUndo)
                HideTemporaryGraphicPoints();

            _creaseManager.ResetFromDocument();
            _highlightedTopoElementsManager.SetHighlightedTopoElements(new List<IHighlightElement>());
            SetElementToTopoManager();
            SetIsResetSketchEnabled();
            HideCadFakeElements();

            if (isInEditSketch && !isInEditSketchAfterUndo)
            {
                _mainViewModelManager.ChangeMainMode(MainMode.EditTopo);
            }

            if (!isInEditSketch && isInEditSketchAfterUndo)
            {
                _mainViewModelManager.ChangeMainMode(MainMode.InternalSketch);
            }
        }

        /// <summary>
        /// Делает временную графику точек невидимой.
        /// </summary>
        private void HideTemporaryGraphicPoints()
        {
            _temporaryPointsStorage.SetVisibility(false);
        }

        /// <summary>
        /// Делает тестовые CAD‑элементы невидимыми.
        /// </summary>
        private void HideCadFakeElements()
        {
            ElementFilter fakeTestElementsFilter = _cadFakeElementStorage.GetFilter();
            List<Element> editElements = new FilteredElementCollector(_doc)
                .WhereElementIsNotElementType()
                .WherePasses(fakeTestElementsFilter)
                .ToList();

            // This returns early when nothing matches, so no empty transaction is added to the
            // undo history.
            if(!editElements.Any())
                return;

            using Transaction t = new Transaction(_doc, "Hide test elements");
            t.Start();
            foreach (Element element in editElements)
            {
                _interfaceManager.HideElement(element.Id);
            }
            t.Commit();
        }

        /// <summary>
        /// Устанавливает разрешение на редактирование свойств в зависимости от типа элемента.
        /// </summary>
        private void SetIsMainProperiesEnabled()
        {
            int transactionCount = GetRegularTransactionCount();
            // This uses the same slot selection as SetElementToTopoManager and throws if no slot
            // exists for the current marker count.
            TopoElemType elementType = _savedTypes[transactionCount - 1];
            _mainViewModelManager.SetAreMainPropertiesEnabled(elementType.Equals(TopoElemType.TriangulationTopo));
        }

        /// <summary>
        /// Устанавливает возможность сброса скетча в зависимости от наличия кривых.
        /// </summary>
        private void SetIsResetSketchEnabled()
        {
            IList<Curve> allCurves = _sketchPreviewCreator.GetCurves();
            _mainViewModelManager.SetIsResetSketchEnabled(allCurves.Any());
        }

        /// <summary>
        /// Устанавливает сохранённый топографический элемент в менеджер.
        /// </summary>
        private void SetElementToTopoManager()
        {
            // After the host undo or redo, the number of markers still in the undo history selects
            // the slot that matches the current state.
            int transactionCount = GetRegularTransactionCount();
            var id = _currentIds[transactionCount - 1];
            var type = _savedTypes[transactionCount - 1];
            var saveElement = _savedTopoElements[transactionCount - 1];

            ITopoManager topoManager = IoCContainer.ResolveMain<ITopoManager>();
            // The stored copy is copied again, so later edits to the restored element never change
            // the saved slot, and the same step can be restored repeatedly.
            ITopoElement newElement = saveElement is TriangulationTopoElement {} triangulationTopoElement ? triangulationTopoElement.Copy() : null;
            
            if((newElement as TriangulationTopoElement) != null)
                (newElement as TriangulationTopoElement).UpdatePointsInGeneral = true;

            topoManager.SetNewTopoElement(newElement);

            if (newElement is not TriangulationTopoElement) return;
            (newElement as TriangulationTopoElement).PrepareForVisualisation(_uiDoc);
            (newElement as TriangulationTopoElement).UpdateTriangulationAndVisualisation();
        }

        /// <summary>
        /// Пытается выполнить undo до предыдущей regular‑транзакции; возвращает false, если отменять нечего.
        /// </summary>
        private bool UndoLastAction()
        {
            var list = UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(true);
            // The index arithmetic here and below treats the undo list as newest first, with an
            // index equal to the number of entries above it. The first regular marker stands for
            // the current state and the second for the previous step. Undoing index-many
            // operations leaves the second marker on top. For example, with markers at 0 and 3,
            // three undos remove entries 0 to 2.
            var transactions = list.Select((s, index) => (s, index)).Where(x => x.s.Equals(_regularTransactionName)).Take(2).ToList();
            // With fewer than two markers there is no earlier state to return to, so nothing is
            // undone.
            if (transactions.Count != 2)
                return false;
            int indexToUndo = transactions.LastOrDefault().index;

            // The view position is saved before the host undo and restored after it, so the user
            // keeps the same view across the jump.
            _viewNavigator.Save(_uiDoc);
            UIFrameworkServices.QuickAccessToolBarService.performMultipleUndoRedoOperations(true, indexToUndo);
            _viewNavigator.Restore();
            return true;
        }

        /// <summary>
        /// Определяет, доступен ли undo (два regular транзакции в списке).
        /// </summary>
        private bool IsUndoEnable()
        {
            var list = UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(true)
                .Where(x => x.Equals(_regularTransactionName)).Take(2).ToList();
            // Undo is available only when at least two markers exist, for the same reason as in
            // UndoLastAction.
            return list.Count() == 2;
        }

        /// <summary>
        /// Выполняет redo последней отменённой операции и обновляет UI.
        /// </summary>
        public void RedoLast()
        {
            ICurveDrawerEditSketch curveDrawerEditSketch = IoCContainer.ResolveMain<ICurveDrawerEditSketch>();
            bool isInEditSketch = curveDrawerEditSketch.IsInEditSketchMode();

            if (!RedoLastAction())
            {
                _viewModel.SetRedoEnabled(false);
                return;
            }
            _viewModel.SetUndoEnabled(true);

            _viewModel.SetRedoEnabled(IsRedoEnable());

            _topoPointsCollector.ResetFromDocument();

            bool isInEditSketchAfterUndo = curveDrawerEditSketch.IsInEditSketchMode();

            if (isInEditSketchAfterUndo)
                HideTemporaryGraphicPoints();

            _creaseManager.ResetFromDocument();
            _highlightedTopoElementsManager.SetHighlightedTopoElements(new List<IHighlightElement>());
            SetElementToTopoManager();
            SetIsResetSketchEnabled();
            HideCadFakeElements();

            if (isInEditSketch && !isInEditSketchAfterUndo)
            {
                _mainViewModelManager.ChangeMainMode(MainMode.EditTopo);
            }

            if (!isInEditSketch && isInEditSketchAfterUndo)
            {
                _mainViewModelManager.ChangeMainMode(MainMode.InternalSketch);
            }
        }

        /// <summary>
        /// Определяет, доступен ли redo (есть regular транзакция в redo‑стеке).
        /// </summary>
        private bool IsRedoEnable()
        {
            var list = UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(false)
                .Where(x => x.Equals(_regularTransactionName));
            // Redo is offered as soon as any regular marker is in the redo history, regardless of
            // how many other entries lie in front of it.
            return list.Any();
        }

        /// <summary>
        /// Пытается выполнить redo, если в redo‑стеке есть regular транзакция.
        /// </summary>
        private bool RedoLastAction()
        {
            var list = UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(false);
            var transaction = list.Select((s, index) => (s, index)).FirstOrDefault(x => x.s.Equals(_regularTransactionName));
            if (transaction.s == null)
                return false;

            _viewNavigator.Save(_uiDoc);
            // The +1 includes the found marker itself. With the marker at index 2, three redos
            // bring it back to the top.
            UIFrameworkServices.QuickAccessToolBarService.performMultipleUndoRedoOperations(false, transaction.index + 1);
            _viewNavigator.Restore();
            return true;
        }

        /// <summary>
        /// Инициализирует менеджер для работы с документом.
        /// </summary>
        public void Init(UIDocument uiDoc)
        {
            // Init must be called before any other member, because it sets the document and the
            // lists that every other method uses. It also records the initial marker that
            // UndoToInitialMark returns to.
            _doc = uiDoc.Document;
            _uiDoc = uiDoc;
            SetTransactionNames();
            RunTransaction(_initialTransactionName);
            _currentIds = new List<long>();
            _savedTopoElements = new List<ITopoElement>();
            _savedTypes = new List<TopoElemType>();
        }

        /// <summary>
        /// Создаёт уникальные имена для регулярной и базовой транзакций.
        /// </summary>
        private void SetTransactionNames()
        {
            // Both names are fresh GUIDs, so counting undo entries by name finds only this
            // manager's markers and never collides with host or user transaction names.
            _regularTransactionName = Guid.NewGuid().ToString();
            _initialTransactionName = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Выполняет транзакцию с созданием временного DirectShape и его удалением.
        /// </summary>
        private void RunTransaction(string name)
        {
            // Creating and deleting the shape in two separate transactions leaves the document
            // unchanged but records an entry under the given name in the host undo history. The
            // create step always uses the fixed name "EditTopo", so only the delete step carries
            // the marker name.
            var directShapeId = CreateDirectShape();
            DeleteDirShapeId(directShapeId, name);
        }

        /// <summary>
        /// Удаляет временный DirectShape в транзакции.
        /// </summary>
        private void DeleteDirShapeId(ElementId directShapeId, string name)
        {
            using Transaction t = new Transaction(_doc, name);
            t.Start();
            _doc.Delete(directShapeId);
            t.Commit();
        }

        /// <summary>
        /// Создаёт временный DirectShape категории Topography в транзакции.
        /// </summary>
        private ElementId CreateDirectShape()
        {
            using Transaction _ = new Transaction(_doc, "EditTopo");
            _.Start();
            var categoryId = new ElementId(BuiltInCategory.OST_Topography);
            DirectShape ds = DirectShape.CreateElement(_doc, categoryId);
            _.Commit();
            return ds.Id;
        }

        /// <summary>
        /// Сохраняет ссылку на ViewModel, которая будет обновляться при операциях.
        /// </summary>
        public void SetViewModel(UndoRedoViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// Создаёт точку‑метку (mark) в документе.
        /// </summary>
        public PositionMark Mark()
        {
            var guid = Guid.NewGuid();
            RunTransaction(guid.ToString());
            return new PositionMark(guid.ToString());
        }

        /// <summary>
        /// Проверяет, содержит ли стек undo заданную метку.
        /// </summary>
        public bool DoesUndoContainMark(PositionMark mark)
        {
            return DoesUndoContain(mark.Name);
        }

        /// <summary>
        /// Проверяет, содержит ли стек undo транзакцию с указанным именем.
        /// </summary>
        private bool DoesUndoContain(string markName)
        {
            return UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(true).Any(x => x.Equals(markName));
        }

        /// <summary>
        /// Проверяет наличие в стеке первоначальной транзакции (initial).
        /// </summary>
        public bool DoesUndoContainInitialMark()
        {
            return DoesUndoContain(_initialTransactionName);
        }

        /// <summary>
        /// Возвращается к состоянию, обозначенному меткой.
        /// </summary>
        /// <param name="mark">Метка состояния для возврата.</param>
        public void ReturnToMark(PositionMark mark)
        {
            ReturnToTransaction(mark.Name);
        }

        /// <summary>
        /// Откатывает к первоначальной транзакции (initial).
        /// </summary>
        public void UndoToInitialMark()
        {
            ReturnToTransaction(_initialTransactionName);
        }

        /// <summary>
        /// Возвращается к состоянию, записанному в стеке под указанным именем транзакции.
        /// </summary>
        private void ReturnToTransaction(string markName)
        {
            var undoList = UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(true);
            var transaction = undoList.Select((s, index) => (s, index))
                .FirstOrDefault(x => x.s.Equals(markName));
            if (transaction.s == null)
                return;
            // The +2 removes the mark's delete entry and the "EditTopo" create entry directly
            // below it. The document then returns to the state before Mark was called. With the
            // mark at index 4, six undos are performed. A missing name is silently ignored.
            int count = transaction.index + 2;
            UIFrameworkServices.QuickAccessToolBarService.performMultipleUndoRedoOperations(true, count);
        }

        /// <summary>
        /// Возвращает количество undo‑операций, необходимых для отката к указанной метке.
        /// </summary>
        public int UndoCountTo(PositionMark positionMark)
        {
            var undoList = UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(true);
            // The result is the number of undo entries above the mark, or -1 when the mark is no
            // longer in the undo history.
            var undoCount = undoList.FirstOrDefault(x => x.Equals(positionMark.Name));
            if (undoCount == null)
                return -1;
            return undoList.IndexOf(undoCount);
        }

        /// <summary>
        /// Очищает стек redo‑операций, выполняя транзакцию с указанным именем:
        /// тип по умолчанию дублируется и сразу удаляется.
        /// </summary>
        public void EraseRedo(Document doc, string transactionName)
        {
            using Transaction tx = new Transaction(doc);
            var failOptions = tx.GetFailureHandlingOptions();
            // Failures raised during the duplicate and delete are passed to ErrorSwallower, so
            // they are not shown to the user.
            failOptions.SetFailuresPreprocessor(new ErrorSwallower());
            tx.SetFailureHandlingOptions(failOptions);
            tx.Start(transactionName);

            ElementId defaultId = doc.GetDefaultElementTypeId(ElementTypeGroup.TopographyType);
            ElementType type = doc.GetElement(defaultId) as ElementType;

            IList<string> existTypeNames = GetAllTypesNames(doc);
            // A numbered name is needed because Duplicate requires a name that no existing type
            // uses.
            string newTypeName = CreateUniqueName(DefaultTypeName, existTypeNames);

            ElementType duplicatedType = type.Duplicate(newTypeName);
            doc.Delete(duplicatedType.Id);
            tx.Commit();
        }

        /// <summary>
        /// Возвращает количество regular транзакций в стеке undo.
        /// </summary>
        public int GetPossibleUndoCount()
        {
            var undoList = UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(true);
            return undoList
                .Select((s, index) => (s, index))
                .Count(x => x.s.Equals(_regularTransactionName));
        }

        /// <summary>
        /// Возвращает количество regular транзакций в redo‑стеке.
        /// </summary>
        public int GetPossibleRedoCount()
        {
            var redoList = UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(false);
            return redoList
                .Select((s, index) => (s, index))
                .Count(x => x.s.Equals(_regularTransactionName));
        }

        /// <summary>
        /// Возвращает список названий всех типов элементов в документе.
        /// </summary>
        private IList<string> GetAllTypesNames(Document doc)
        {
            return new FilteredElementCollector(doc)
                .WhereElementIsElementType()
                .Select(s => s.Name)
                .ToList();
        }

        /// <summary>
        /// Генерирует уникальное имя, добавляя к base name числовой суффикс, если имя уже занято.
        /// </summary>
        private string CreateUniqueName(string baseName, IList<string> currentNames)
        {
            // Names are compared with the current culture and case-sensitively.
            if (currentNames.All(x => !x.Equals(baseName, StringComparison.CurrentCulture)))
                return baseName;

            // Only suffixes _0 to _99 are tried. When all of them are taken, FirstOrDefault
            // returns null.
            return Enumerable.Range(0, 100)
                .Select(s => $"{baseName}_{s}")
                .FirstOrDefault(x => currentNames.All(y => !y.Equals(x, StringComparison.CurrentCulture)));
        }

        /// <summary>
        /// Возвращает текущую позицию транзакции в undo‑стеке.
        /// </summary>
        public int GetCurrentTransactionPosition()
        {
            var undoList = UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(true);
            // In a newest-first list, LastOrDefault finds the oldest regular marker. When no
            // marker exists, the default tuple gives index 0.
            return undoList
                .Select((s, index) => (s, index))
                .LastOrDefault(x => x.s.Equals(_regularTransactionName))
                .index;
        }

        /// <summary>
        /// Откатывает состояние назад до заданной позиции, если требуется хотя бы одна отмена.
        /// </summary>
        public void RollbackToPosition(int position)
        {
            var currentPos = GetCurrentTransactionPosition();
            // Only a positive difference triggers undos. A position at or beyond the current one
            // leaves the history untouched.
            int undoCount = currentPos - position;
            if (undoCount <= 0)
                return;
            UIFrameworkServices.QuickAccessToolBarService.performMultipleUndoRedoOperations(true, undoCount);
        }
    }
}
