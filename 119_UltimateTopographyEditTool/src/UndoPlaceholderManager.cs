/*
 * Plants named markers in Revit's undo history and moves the document back or forward to them.
 * Each marker is a transaction named with a GUID that deletes a freshly created DirectShape, so
 * its title can later be found by matching text in the undo and redo lists that
 * QuickAccessToolBarService returns. ShowView must run first: it stores the document, creates both
 * GUIDs and commits the cache marker. Later calls count or locate these titles and turn their list
 * positions into step counts for performMultipleUndoRedoOperations, saving and restoring the view
 * navigator around some of those jumps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UIFrameworkServices;
using RentaVex.FailureProcesors;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.UndoRedoPanelNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class UndoPlaceholderManager : IViewController
{
	private readonly ISegmentManager _segmentManager;
	private readonly IViewNavigator _viewNavigator;
	private readonly IToolViewController _toolViewController;
	private readonly IFaceCollector _faceCollector;
	private readonly ICurveIndex _curveIndex;
	private readonly IInnerLineSetter _innerLineSetter;
	private readonly IFilterProvider2 _filterProvider;
	private readonly IInterfaceManager _interfaceManager;
	private readonly IOptionsHolder _optionsHolder;
	private UndoRedoViewModel _undoRedoViewModel;
	private Document _revitDocument;
	private UIDocument _revitUIDocument;
	private List<long> _mode;
	private List<UltimateTopographyEditTool.Common.EnumsNS.TopoElemType> _viewScopeElement;
	private List<ITopographyElement> _topographyElements;
	/// <summary>
	/// Names one marker, committed once in ShowView; JudgeOperationIntegrity_2 and RevertToCache
	/// look only for this title.
	/// </summary>
	private string _cacheGuid;
	/// <summary>
	/// Names the session markers that RunCleanup commits and that the counting and undo/redo
	/// helpers search for.
	/// </summary>
	private string guid;

	public UndoPlaceholderManager(ISegmentManager segmentManager, IViewNavigator viewNavigator, IToolViewController toolViewController, IFaceCollector faceCollector, ICurveIndex curveIndex, IInnerLineSetter innerLineSetter, IFilterProvider2 filterProvider, IInterfaceManager interfaceManager, IOptionsHolder optionsHolder)
	{
		_segmentManager = segmentManager;
		_viewNavigator = viewNavigator;
		_toolViewController = toolViewController;
		_faceCollector = faceCollector;
		_curveIndex = curveIndex;
		_innerLineSetter = innerLineSetter;
		_filterProvider = filterProvider;
		_interfaceManager = interfaceManager;
		_optionsHolder = optionsHolder;
	}

	#region Shcit
	/// <summary>
	/// Reads the stored edit commands before restoreInitialState empties them, so restoreUI can put
	/// the same list back after segments are validated against an empty command set.
	/// </summary>
	public void RunCleanup()
	{
		var storedCommands = getStoredCommands();

		restoreInitialState();

		validateSegments();

		// Commits a new marker under guid before the undo button state is computed, so this marker
		// counts toward hasTwoMarkers.
		clearDataStorage(guid);
		restoreUI(storedCommands);

		_undoRedoViewModel?.SetUndoEnabled(hasTwoMarkers());

		// Redo is disabled because a newly committed transaction leaves nothing to redo in Revit.
		_undoRedoViewModel?.SetRedoEnabled(false);

		ResetUndoRedoOperations();

		Final();
	}
	#endregion

	public void Final()
	{
		_segmentManager.Commit();
	}
	#region Functional

	private void validateSegments()
	{
		using Transaction t = new Transaction(_revitDocument);

		t.Start(StringResolver.Lookup2(-1193607729));

		_segmentManager.Validate();

		t.Commit();
	}

	private void restoreUI(IList<IEditCommand> editCommands)
	{
		using Transaction t = new Transaction(_revitDocument);

		t.Start(StringResolver.Lookup2(-1193607176));

		_faceCollector.SetEditCommands(editCommands);

		t.Commit();
	}

	private void restoreInitialState()
	{
		using Transaction t = new Transaction(_revitDocument);

		t.Start(StringResolver.Lookup2(-1193607176));

		_faceCollector.SetEditCommands(new List<IEditCommand>());

		t.Commit();
	}

	private IList<IEditCommand> getStoredCommands()
	{
		return _faceCollector.GetEditCommands();
	}

	private int countMarkers()
	{
		return QuickAccessToolBarService
			.collectUndoRedoItems(true)
			.Count(titleUndo => titleUndo.Equals(guid));
	}

	private void unhideAll()
	{
		_optionsHolder.SetHiddenForAll(false);
	}

	private void Hide_Topography()
	{
		ElementFilter elementFilter = _filterProvider.CreateFilter();

		var toHideElements = new FilteredElementCollector(_revitDocument).WhereElementIsNotElementType().WherePasses(elementFilter).ToList();

		if (CollectionHelper.IsNullOrEmpty<Element>(toHideElements))
		{
			return;
		}

		using Transaction t = new Transaction(_revitDocument);

		t.Start(StringResolver.Lookup2(-1193619555));

		foreach (var topoElement in toHideElements)
		{
			_interfaceManager.HideElement(topoElement.Id);
		}

		t.Commit();

	}

	private void initializeTargetBarrier()
	{
		int count = countMarkers();

		// Needs at least one guid marker in the undo list and at least that many entries in
		// _viewScopeElement; with zero markers the index would be -1.
		var targetScope = _viewScopeElement[count - 1];

		_toolViewController.SetBusy(targetScope.Equals(UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Toposolid));
	}
	private void JudgeIsOpening()
	{
		var curves = _innerLineSetter.GetCurves();

		_toolViewController.SetEnabled(curves.Any());
	}

	private bool tryUndoToSecondMarker()
	{
		// Pairs each undo title with its position and keeps the first two guid matches; Take(2)
		// stops the scan early.
		var listUTElements = QuickAccessToolBarService.collectUndoRedoItems(true)
			.Select((x, i) => (x, i))
			.Where(j => j.Item1.Equals(guid))
			.Take(2)
			.ToList();

		if (listUTElements.Count != 2)
			return false;

		// The second match's position is passed as the step count, e.g. matches at 1 and 5 give 5
		// steps.
		var stepToRedo = listUTElements.LastOrDefault().Item2;

		_viewNavigator.Save(_revitUIDocument);

		QuickAccessToolBarService.performMultipleUndoRedoOperations(true, stepToRedo);

		_viewNavigator.Restore();

		return true;
	}

	private bool hasTwoMarkers()
	{
		// Take(2) lets the count stop once a second marker is found instead of scanning the whole
		// list.
		return QuickAccessToolBarService.collectUndoRedoItems(true).Where(titleUndo => titleUndo.Equals(guid)).Take(2).Count() == 2;
	}

	private bool hasRedoMarker()
	{
		return QuickAccessToolBarService.collectUndoRedoItems(false).Any(titleRedo => titleRedo.Equals(guid));
	}
	private bool tryRedoToMarker()
	{
		var firstMatchedUITask
			= QuickAccessToolBarService.collectUndoRedoItems(false)
				.Select((x, i) => (x, i))
				.FirstOrDefault(j => j.Item1.Equals(guid));

		// When no title matches, FirstOrDefault yields the default tuple, whose null Item1 signals
		// the miss.
		if (firstMatchedUITask.Item1 == null) return false;

		_viewNavigator.Save(_revitUIDocument);

		// Redoes one step past the match's position, e.g. a marker at index 2 gives 3 steps.
		QuickAccessToolBarService.performMultipleUndoRedoOperations(false, firstMatchedUITask.Item2 + 1);

		_viewNavigator.Restore();

		return true;
	}
	#endregion
	#region Riser
	public void ShowView(UIDocument uiDocument)
	{
		_revitDocument = uiDocument.Document;
		_revitUIDocument = uiDocument;

		initializeGUID();

		// Commits the cache marker right after the GUIDs exist; _mode, _viewScopeElement and
		// _topographyElements are then reset to empty.
		clearDataStorage(_cacheGuid);

		_mode = new List<long>();

		_viewScopeElement = new List<UltimateTopographyEditTool.Common.EnumsNS.TopoElemType>();

		_topographyElements = new List<ITopographyElement>();
	}

	private void initializeGUID()
	{
		guid = System.Guid.NewGuid().ToString();

		_cacheGuid = System.Guid.NewGuid().ToString();
	}

	private void clearDataStorage(string name)
	{
		var dataStorageId = _getDataStorageId();

		clearDataStorage(dataStorageId, name);
	}

	/// <summary>
	/// The transaction name is the marker text; deleting the just-created element gives the
	/// transaction a change to commit while leaving no element behind.
	/// </summary>
	private void clearDataStorage(ElementId dataStorageId, string name)
	{
		using Transaction t = new Transaction(_revitDocument);

		t.Start(name);

		_revitDocument.Delete(dataStorageId);

		t.Commit();
	}

	private ElementId _getDataStorageId()
	{
		using Transaction t = new Transaction(_revitDocument);

		t.Start(StringResolver.Lookup2(-1193607714));

		// Committed in its own transaction, so each marker puts two entries in the undo history:
		// this creation and the named deletion.
		DirectShape ds = DirectShape.CreateElement(_revitDocument, new ElementId(BuiltInCategory.OST_GenericModel));

		t.Commit();

		return ds.Id;
	}

	public void ShowViewWith(UndoRedoViewModel undoRedoViewModel)
	{
		_undoRedoViewModel = undoRedoViewModel;
	}

	/// <summary>
	/// Each call uses a fresh GUID, so two markers never share a title and HasMarker and IndexOf
	/// can find the returned one.
	/// </summary>
	public NameHolder CreateMarker()
	{
		var init = Guid.NewGuid();

		clearDataStorage(init.ToString());

		return new NameHolder(init.ToString());
	}

	public bool HasMarker(NameHolder t)
	{
		return JudgeOperationIntegrity(t.Name);
	}

	private bool JudgeOperationIntegrity(string guid_name)
	{
		return QuickAccessToolBarService.collectUndoRedoItems(true).Any(titleUndo => titleUndo.Equals(guid_name));
	}
	public bool JudgeOperationIntegrity_2()
	{
		return JudgeOperationIntegrity(_cacheGuid);
	}

	public void Revert(NameHolder task)
	{
		CutNTrimTheTopTasks(task.Name);
	}

	public void RevertToCache()
	{
		CutNTrimTheTopTasks(_cacheGuid);
	}

	/// <summary>
	/// Searches the undo titles for the first match and returns without any undo if none exists.
	/// </summary>
	private void CutNTrimTheTopTasks(string guid_name)
	{
		var first_task = QuickAccessToolBarService.collectUndoRedoItems(true)
			.Select((x, i) => (x, i))
			.FirstOrDefault(p => p.Item1.Equals(guid_name));

		if (first_task.Item1 == null) return;

		// Adds two to the match's position, e.g. index 3 gives 5 steps; each marker committed two
		// transactions, the DirectShape creation and the named deletion.
		var stepsToRedo = first_task.Item2 + 2;

		QuickAccessToolBarService.performMultipleUndoRedoOperations(true, stepsToRedo);
	}

	public int IndexOf(NameHolder ld)
	{
		var unit_list = QuickAccessToolBarService.collectUndoRedoItems(true);

		var matchedTitle = unit_list.FirstOrDefault(x => x.Equals(ld.Name));

		// Returns -1 when the marker title is absent from the undo list.
		if (matchedTitle == null) return -1;

		return unit_list.IndexOf(matchedTitle);
	}

	/// <summary>
	/// Plants a named undo entry on the given document by duplicating the default roof type and
	/// deleting the copy, so only the transaction title remains. A failures preprocessor is
	/// attached before Start. Needs a default roof type to exist.
	/// </summary>
	public void ShowViewByName(Document documentClone, String switchTo)
	{
		using Transaction t = new Transaction(documentClone);

		var options = t.GetFailureHandlingOptions();

		options.SetFailuresPreprocessor(new ErrorSwallower());

		t.SetFailureHandlingOptions(options);

		t.Start(switchTo);

		ElementId id = documentClone.GetDefaultElementTypeId(ElementTypeGroup.RoofType);

		var iniT = (documentClone.GetElement(id)) as ElementType;

		var nameCollection = UIntersects(documentClone);

		// The copy needs a name no existing element type uses, so Duplicate gets a fresh name.
		var newName = generateUniqueName(StringResolver.Lookup2(-1193607771), nameCollection);

		var opType = iniT.Duplicate(newName);

		documentClone.Delete(opType.Id);

		t.Commit();
	}

	public int CountUndoItems()
	{
		return QuickAccessToolBarService.collectUndoRedoItems(true)
			.Select((x, i) => (x, i))
			.Count(j => j.Item1.Equals(guid));
	}

	public int CountRedoItems()
	{
		return QuickAccessToolBarService.collectUndoRedoItems(false)
			.Select((x, i) => (x, i))
			.Count(j => j.Item1.Equals(guid));
	}

	private IList<string> UIntersects(Document document)
	{
		var nameCollection = new FilteredElementCollector(document)
			.WhereElementIsElementType()
			.Select(e => e.Name)
			.ToList();

		return nameCollection;
	}

	private string generateUniqueName(string initialNameC, IList<string> nameCollection)
	{
		var newName = initialNameC;

		// The first check is a substring test: the base name is returned only if no existing name
		// contains it anywhere.
		var hasTblName = nameCollection.All(name => !name.Contains(newName));

		if (hasTblName) return newName;

		// Otherwise suffixes are tried in order using exact matches, e.g. base X with existing
		// names {X_0} skips X_0 and returns X_1.
		var generatedName = Enumerable
			.Range(0, int.MaxValue)
			.Select(sn => $"{newName}_{sn}")
			.FirstOrDefault(sName => !nameCollection.Contains(sName));

		return generatedName;
	}

	public int GetSentinelDepth()
	{
		// Takes the position of the last guid match; with no match LastOrDefault yields the
		// default tuple, so the result is 0.
		var distFromRev = QuickAccessToolBarService.collectUndoRedoItems(true)
			.Select((x, i) => (x, i))
			.LastOrDefault(j => j.Item1.Equals(guid))
			.Item2;

		return distFromRev;
	}

	public void ShowViewAt(int target)
	{
		// Undoes the gap between the last marker's position and target, e.g. depth 7 and target 4
		// gives 3 steps; a gap of zero or less does nothing.
		var rStep = GetSentinelDepth() - target;

		if (rStep <= 0) return;

		QuickAccessToolBarService.performMultipleUndoRedoOperations(true, rStep);
	}

	#endregion
}
