/*
 * Runs one session of an interactive topography edit loop inside Revit. OnStartup calls Setup,
 * which captures the active document and selection and sets the shared command to DataCopierOp. It
 * then calls ProcessToolEvent repeatedly, and each pass dispatches on the shared command held by
 * ServiceContainer's active UI document. Handlers for DataCopierOp pick edges or points, write
 * their profile points and delete the picked elements, each inside a Revit transaction that is
 * followed by SegmentManager.Commit. The loop ends once the command becomes Start,
 * CreateNewToposolid, ToposolidTabHover or an unlisted value, after which the point database is
 * reloaded and toposolid points are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyEditCommand3 : IStartupHandler
{
	/// <summary>
	/// Active document and selection, assigned in Setup; they are null until OnStartup runs.
	/// </summary>
	private Document LocDoc;

	private Selection LocSel;

	private ISelectionFilterFactory FilterFactory;

	private IPointPicker2 PointPicker;

	private readonly ISettingsStore Settings;

	private readonly IProfileEditor ProfileEditor;

	private readonly ISegmentManager SegmentManager;

	private readonly IViewController ViewController;

	private readonly IEditFilter EditFilter;

	private readonly IViewChangeManager ViewChangeManager;

	private readonly IToolViewController ToolViewController;

	private readonly ICurveIndex CurveIndex;

	private readonly ICurveWriter CurveWriter;

	/// <summary>
	/// Zoom scale recorded by OneSecTimer the last time it cancelled picking; null means that has
	/// not happened yet in this session.
	/// </summary>
	private double? LastZoomScale;

	/// <summary>
	/// Passed to every selection filter the factory creates for PickObject.
	/// </summary>
	private UIDocument UiDocument;

	public TopographyEditCommand3(ISelectionFilterFactory filterFactory, IPointPicker2 pointPicker, ISettingsStore settings, IProfileEditor profileEditor, ISegmentManager segmentManager, IViewController viewController, IEditFilter editFilter, IViewChangeManager viewChangeManager, IToolViewController toolViewController, ICurveIndex curveIndex, ICurveWriter curveWriter)
	{
		FilterFactory = filterFactory;
		PointPicker = pointPicker;
		Settings = settings;
		ProfileEditor = profileEditor;
		SegmentManager = segmentManager;
		ViewController = viewController;
		EditFilter = editFilter;
		ViewChangeManager = viewChangeManager;
		ToolViewController = toolViewController;
		CurveIndex = curveIndex;
		CurveWriter = curveWriter;
	}

	public void OnStartup(UIApplication app)
	{
		Setup(app);
		// Keeps looping while handlers return false. DataCopierOp does not change the command, so
		// picking repeats until HandleMainEvent switches the command to Start.
		while (!ProcessToolEvent())
		{
		}
		// Both post-loop steps return early when the loop ended on CreateNewToposolid.
		HandleToposolidUpdate();
		HandleDatabaseUpdate();
	}

	private void HandleToposolidUpdate()
	{
		if (ServiceContainer.GetActiveUIDocument().GetCommand().Equals(CommandId.CreateNewToposolid))
		{
			return;
		}
		if (!PointPicker.IsDatabaseInitialised())
		{
			return;
		}
		if (!EditFilter.CanEdit(global::Controls.SelectedElementKind.Point))
		{
			return;
		}
		// RefreshAllToposolidPoints forces the command to DataCopierOp, so the current command is
		// saved here and restored afterwards.
		CommandId controlState = ServiceContainer.GetActiveUIDocument().GetCommand();
		RefreshAllToposolidPoints();
		ServiceContainer.GetActiveUIDocument().SetCommand(controlState);
	}

	private void HandleDatabaseUpdate()
	{
		if (ServiceContainer.GetActiveUIDocument().GetCommand().Equals(CommandId.CreateNewToposolid))
		{
			return;
		}
		using (Transaction transaction = new Transaction(LocDoc))
		{
			transaction.Start(StringResolver.Lookup2(-1193637310));
			PointPicker.LoadDatabase();
			transaction.Commit();
			SegmentManager.Commit();
		}
	}

	/// <summary>
	/// Returns true to end the loop in OnStartup. Cases returning false run one handler, and most
	/// of those handlers reset the command to DataCopierOp so the next pass picks again.
	/// </summary>
	private bool ProcessToolEvent()
	{
		switch (ServiceContainer.GetActiveUIDocument().GetCommand())
		{
		case CommandId.DataCopierOp:
			HandleDataCopierOpState();
			return false;
		case CommandId.DataCopierCl:
			HandleDataCopierCloseState();
			return false;
		case CommandId.DataCopierStartOfferingAreaCre:
			HandleDataCopierStartOfferingAreaCre();
			return false;
		case CommandId.Start:
			return true;
		case CommandId.CreateNewToposolid:
			return true;
		case CommandId.ToposolidTabHover:
			return true;
		case CommandId.DataCopierStartOfferingAreaCreInput:
			RefreshAllToposolidPoints();
			return false;
		case CommandId.DataCopierStartOfferingAreaCreEdit:
			OneSecTimer();
			return false;
		default:
			return true;
		}
	}

	/// <summary>
	/// Always resets the command to DataCopierOp first, so the loop continues even when the
	/// cancellation below is skipped.
	/// </summary>
	private void OneSecTimer()
	{
		ServiceContainer.GetActiveUIDocument().SetCommand(CommandId.DataCopierOp);
		// Skips the cancellation when the zoom scale has not moved since the last recorded cancel.
		if (HasEditTimeOut())
		{
			return;
		}
		LastZoomScale = Settings.GetZoomScale();
		using (Transaction transaction = new Transaction(LocDoc))
		{
			transaction.Start(StringResolver.Lookup2(-1193637338));
			PointPicker.CancelPicking();
			transaction.Commit();
		}
		SegmentManager.Commit();
	}

	/// <summary>
	/// True only when a scale was recorded and the current scale is within 1E-05 of it. For
	/// example, 0.5 against 0.500001 differs by 1E-06, so this returns true; no recorded scale
	/// gives false.
	/// </summary>
	private bool HasEditTimeOut()
	{
		if (!LastZoomScale.HasValue)
		{
			return false;
		}
		return Math.Abs(Settings.GetZoomScale() - LastZoomScale.Value) < 1E-05;
	}

	/// <summary>
	/// Loads the point database in its own transaction, then loads it again through
	/// HandleDatabaseUpdate unless the command is CreateNewToposolid. It then passes the first
	/// loaded list to the profile editor, rebuilds the curve index and refreshes the view.
	/// </summary>
	private void RefreshAllToposolidPoints()
	{
		IList<IProfilePoint> dataCopiers = RetrieveDataCopiers();
		HandleDatabaseUpdate();
		ProfileEditor.HandlePointRemoval(dataCopiers);
		CreateAndDeleteAppearArea();
		ViewController.RefreshView();
		ServiceContainer.GetActiveUIDocument().SetCommand(CommandId.DataCopierOp);
	}

	private void CreateAndDeleteAppearArea()
	{
		using Transaction transaction = new Transaction(LocDoc);
		transaction.Start(StringResolver.Lookup2(-1193621079));
		CurveIndex.Rebuild();
		transaction.Commit();
		SegmentManager.Commit();
	}

	private IList<IProfilePoint> RetrieveDataCopiers()
	{
		using Transaction transaction = new Transaction(LocDoc);
		transaction.Start(StringResolver.Lookup2(-1193637326));
		IList<IProfilePoint> result = PointPicker.LoadDatabase();
		transaction.Commit();
		SegmentManager.Commit();
		return result;
	}

	private void HandleDataCopierStartOfferingAreaCre()
	{
		ViewController.StopAreaCreation();
		ServiceContainer.GetActiveUIDocument().SetCommand(CommandId.DataCopierOp);
	}

	private void HandleDataCopierCloseState()
	{
		ViewController.StopDataCopierCreation();
		ServiceContainer.GetActiveUIDocument().SetCommand(CommandId.DataCopierOp);
	}

	/// <summary>
	/// All edits made while picking run inside this one transaction, including profile-point writes
	/// and element deletions, and it is committed after the pick handler returns or catches.
	/// </summary>
	private void HandleDataCopierOpState()
	{
		using Transaction transaction = new Transaction(LocDoc);
		// Failure handling options must be set before Start so they apply when Commit processes
		// failures; forced modal handling is switched off here.
		HandleFailing(transaction);
		transaction.Start(StringResolver.Lookup2(-1193637346));
		HandleEditableState();
		transaction.Commit();
		SegmentManager.Commit();
	}

	private void HandleFailing(Transaction transaction)
	{
		FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
		failureHandlingOptions.SetForcedModalHandling(false);
		transaction.SetFailureHandlingOptions(failureHandlingOptions);
	}

	/// <summary>
	/// Edge mode with the flag set works on a whole curve chain, and edge mode without it works on
	/// a single curve preview. Point mode works on one point. Any other target kind does nothing in
	/// this pass.
	/// </summary>
	private void HandleEditableState()
	{
		switch (Settings.GetTargetKind())
		{
		case UltimateTopographyEditTool.Common.EnumsNS.SurfaceFromEdgeSelectionMode.Edge:
			if (Settings.GetFlag())
			{
				HandleEdgeMode();
			}
			else
			{
				HandleEdgeDragMode();
			}
			break;
		case UltimateTopographyEditTool.Common.EnumsNS.SurfaceFromEdgeSelectionMode.Point:
			HandlePointDragMode();
			break;
		}
	}

	private void HandleEdgeMode()
	{
		try
		{
			ServiceContainer.GetActiveUIDocument().SetStatus(ToolStatus.PointPicker);
			Reference reference = LocSel.PickObject(ObjectType.PointOnElement, FilterFactory.CreateSelectionFilter(ProfileEditor.GetSurfaceType(), UiDocument));
			CurveChain curveChain = PointPicker.GetCurveChain(reference);
			if (curveChain == null)
			{
				return;
			}
			// A chain whose curves are all valid is deleted as a whole; otherwise only its
			// unhighlighted curves on valid faces are processed.
			if (curveChain.AreAllCurvesValid())
			{
				HandleEdgeModeDrag(curveChain);
			}
			else
			{
				HandleOutOfBoundaryDrag(curveChain);
			}
		}
		catch (InvalidOperationException)
		{
			if (!ViewChangeManager.SetPreviousView())
			{
				ToolViewController.ShowView();
			}
		}
		catch
		{
			HandleMainEvent();
		}
	}

	/// <summary>
	/// Does nothing once the status is Close. Otherwise, when the command is still DataCopierOp, it
	/// sets the command to Start, which makes ProcessToolEvent return true on its next pass.
	/// </summary>
	private void HandleMainEvent()
	{
		if (ServiceContainer.GetActiveUIDocument().GetStatus().Equals(ToolStatus.Close))
		{
			return;
		}
		if (ServiceContainer.GetActiveUIDocument().GetCommand().Equals(CommandId.DataCopierOp))
		{
			ServiceContainer.GetActiveUIDocument().SetCommand(CommandId.Start);
			ServiceContainer.GetActiveUIDocument().MainMode = MainMode.Start;
		}
	}

	private void HandleOutOfBoundaryDrag(CurveChain curveChain)
	{
		// Keeps curves on faces SegmentManager accepts that are not yet highlighted; if none
		// remain, nothing is written, deleted or highlighted.
		List<CurvePreview> list = curveChain.GetCurves().Where(IsValidFace).Where((CurvePreview x) => !x.IsHighlighted()).ToList();
		if (CollectionHelper.IsNullOrEmpty(list))
		{
			return;
		}
		List<IProfilePoint> points = list.SelectMany((CurvePreview x) => x.TakeMarkers()).ToList();
		CurveWriter.WriteProfilePoints(LocDoc, points);
		// Element ids that are null, invalid or point at no live element are dropped before the
		// delete.
		List<ElementId> elementIds = list.Select((CurvePreview x) => x.GetElementId()).Where(IsValidElement).ToList();
		if (!CollectionHelper.IsNullOrEmpty(elementIds))
		{
			LocDoc.Delete(elementIds);
		}
		foreach (CurvePreview preview in list)
		{
			// Highlighting uses the current zoom scale and marks these curves as already
			// processed, so a later chain pick skips them.
			preview.Highlight(Settings.GetZoomScale());
		}
	}

	private void HandleEdgeModeDrag(CurveChain curveChain)
	{
		curveChain.DeleteFrom(LocDoc);
	}

	private void HandlePointDragMode()
	{
		try
		{
			ServiceContainer.GetActiveUIDocument().SetStatus(ToolStatus.PointPicker);
			Reference reference = LocSel.PickObject(ObjectType.PointOnElement, FilterFactory.CreateSelectionFilter(ProfileEditor.GetSurfaceType(), UiDocument));
			IProfilePoint point = PointPicker.PickPoint(reference.GlobalPoint);
			// A point that is already edited is written to the document. Otherwise it is only put
			// into edit, so a second pick on it writes it.
			if (((IEditCommand)point).IsEdited())
			{
				CurveWriter.WriteProfilePoints(LocDoc, new List<IProfilePoint> { point });
				return;
			}
			((IEditCommand)point).Edit();
		}
		catch (InvalidOperationException)
		{
			if (!ViewChangeManager.SetPreviousView())
			{
				ToolViewController.ShowView();
			}
		}
		catch (Exception)
		{
			HandleMainEvent();
		}
	}

	private void HandleEdgeDragMode()
	{
		ServiceContainer.GetActiveUIDocument().SetStatus(ToolStatus.PointPicker);
		try
		{
			Reference reference = LocSel.PickObject(ObjectType.PointOnElement, FilterFactory.CreateSelectionFilter(ProfileEditor.GetSurfaceType(), UiDocument));
			CurvePreview preview = PointPicker.GetCurvePreview(reference);
			if (preview == null)
			{
				return;
			}
			// A curve that is already highlighted gets its markers extracted and written, and its
			// element deleted, but it is not highlighted again.
			if (preview.IsHighlighted())
			{
				IList<IProfilePoint> markers = preview.ExtractMarkers();
				CurveWriter.WriteProfilePoints(LocDoc, markers);
				ElementId highlightedId = preview.GetElementId();
				if (IsValidElement(LocDoc, highlightedId))
				{
					LocDoc.Delete(highlightedId);
				}
				return;
			}
			// An unhighlighted curve has its markers taken and written, its element deleted, and
			// is then highlighted at the current zoom scale.
			List<IProfilePoint> points = preview.TakeMarkers().ToList();
			CurveWriter.WriteProfilePoints(LocDoc, points);
			ElementId elementId = preview.GetElementId();
			if (IsValidElement(LocDoc, elementId))
			{
				LocDoc.Delete(elementId);
			}
			preview.Highlight(Settings.GetZoomScale());
		}
		catch (InvalidOperationException)
		{
			if (!ViewChangeManager.SetPreviousView())
			{
				ToolViewController.ShowView();
			}
		}
		catch (Exception)
		{
			HandleMainEvent();
		}
	}

	/// <summary>
	/// Returns false for a null id, InvalidElementId, an id with no element in the document, or an
	/// element that is no longer a valid object.
	/// </summary>
	private bool IsValidElement(Document document, ElementId elementId)
	{
		if (elementId == null)
		{
			return false;
		}
		if (elementId.Equals(ElementId.InvalidElementId))
		{
			return false;
		}
		return document.GetElement(elementId)?.IsValidObject ?? false;
	}

	/// <summary>
	/// Must run before the loop: it fills the document fields, starts the loop in DataCopierOp and
	/// clears the recorded zoom scale so the first OneSecTimer call never skips.
	/// </summary>
	private void Setup(UIApplication app)
	{
		LocDoc = app.ActiveUIDocument.Document;
		LocSel = app.ActiveUIDocument.Selection;
		ServiceContainer.GetActiveUIDocument().SetCommand(CommandId.DataCopierOp);
		LastZoomScale = null;
		UiDocument = app.ActiveUIDocument;
	}

	private bool IsValidFace(CurvePreview preview)
	{
		return SegmentManager.IsValidFace(preview);
	}

	private bool IsValidElement(ElementId elementId)
	{
		return IsValidElement(LocDoc, elementId);
	}
}
