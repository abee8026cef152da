/*
 * Drives an interactive loop whose next action is read from the tool context state. RunHandler
 * first stores the application, selection and document, sets the state to Pick and stores the
 * surface index. It then calls ProcessStep until that returns true. Pick, Undo, Redo and Apply
 * each perform their action and keep the loop going; any other state ends it. Undo, Redo and Apply
 * set the state back to Pick, so each is followed by another pick.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SelectionStateMachine : IHandlerRunner
{
	private readonly IToolContext toolContext;

	private readonly ISettingsStore settingsStore;

	private readonly IProfileEditor profileEditor;

	private readonly IViewController viewController;

	private readonly ISegmentManager segmentManager;

	private readonly ICurveIndex curveIndex;

	private readonly ISelectionFilterFactory selectionFilterFactory;

	private UIApplication application;

	private Selection selection;

	private Document document;

	public SelectionStateMachine(IToolContext toolContext, ISettingsStore settingsStore, IProfileEditor profileEditor, IViewController viewController, ISegmentManager segmentManager, ICurveIndex curveIndex, ISelectionFilterFactory selectionFilterFactory)
	{
		this.toolContext = toolContext;
		this.settingsStore = settingsStore;
		this.profileEditor = profileEditor;
		this.viewController = viewController;
		this.segmentManager = segmentManager;
		this.curveIndex = curveIndex;
		this.selectionFilterFactory = selectionFilterFactory;
	}

	public void RunHandler(UIApplication uiApplication)
	{
		Initialize(uiApplication);
		// The body is empty on purpose; all work happens in ProcessStep, and a return of false
		// repeats the loop.
		do
		{
		}
		while (!ProcessStep());
	}

	private bool ProcessStep()
	{
		switch (toolContext.GetState())
		{
		// Any state not listed ends the loop, for example Cancel after an aborted pick.
		default:
			return true;
		case CommandId.Pick:
			PickElement();
			return false;
		case CommandId.Redo:
			Redo();
			return false;
		case CommandId.Undo:
			Undo();
			return false;
		case CommandId.Apply:
			ApplyChanges();
			return false;
		}
	}

	private void ApplyChanges()
	{
		// The surface is offset by the stored value first, so the index written next is read from
		// the offset surface.
		profileEditor.OffsetSurface(settingsStore.GetDoubleValue());
		UpdateIndex();
		Transaction transaction = new Transaction(document);
		try
		{
			transaction.Start(StringResolver.Lookup2(-1193620944));
			// Clearing the curve index and converting the editor's boundary lines happen in one
			// transaction.
			curveIndex.Clear();
			segmentManager.ConvertLines(profileEditor.GetBoundaryLines());
			transaction.Commit();
		}
		finally
		{
			((System.IDisposable)transaction)?.Dispose();
		}
		viewController.ShowView();
		toolContext.ApplyState(CommandId.Pick);
	}

	private void UpdateIndex()
	{
		settingsStore.SetIndex(profileEditor.GetSurfaceIndex());
	}

	private void Undo()
	{
		toolContext.ApplyState(CommandId.Pick);
		viewController.Undo();
		UpdateIndex();
	}

	private void Redo()
	{
		toolContext.ApplyState(CommandId.Pick);
		viewController.Redo();
		UpdateIndex();
	}

	private void PickElement()
	{
		try
		{
			// The picked reference is not kept here; only a throw changes what happens next.
			selection.PickObject(ObjectType.Element, selectionFilterFactory.CreateMulticategoryPickFilter());
		}
		catch
		{
			// A failed or cancelled pick ends the loop only while the state is still Pick; if the
			// state changed meanwhile, the loop continues with that new state.
			if (toolContext.GetState().Equals(CommandId.Pick))
			{
				toolContext.MainMode = MainMode.Start;
				toolContext.ApplyState(CommandId.Cancel);
			}
		}
	}

	private void Initialize(UIApplication uiApplication)
	{
		application = uiApplication;
		document = uiApplication.ActiveUIDocument.Document;
		toolContext.ApplyState(CommandId.Pick);
		selection = uiApplication.ActiveUIDocument.Selection;
		// The index is stored before the first step, so Apply, Undo and Redo always follow an
		// initial value.
		settingsStore.SetIndex(profileEditor.GetSurfaceIndex());
	}
}
