/*
 * Watches the host's journal file for zoom-to-fit entries and reacts to them, and also holds
 * several small Revit helpers. StartSelection(uiApp) records the journal's current length, follows
 * the active view through ViewActivated, and starts a one-shot 300 ms timer that re-arms itself
 * while isListening stays true. Each tick reads only the text appended since the last read,
 * matches it against one info per ZoomToFitCase, derives a view and target direction, notifies
 * subscribers and drives the command handler. The parameterless StartSelection unsubscribes and
 * clears isListening, which ends the timer chain. The other classes replace a topography surface
 * in one transaction, persist data through extensible storage, and save and restore element
 * overrides for highlighting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS;
using Point = System.Drawing.Point;
using RevitFloorHoleCaps.Entities.FloorCreatorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ZoomToFitListener : ISelectionHandler
{
	private readonly IToolCommandHandler commandHandler;

	private readonly IToolContext toolContext;

	/// <summary>
	/// Built once from every value of ZoomToFitCase, so ParseJournalLine tries the cases in enum
	/// order and the first match wins.
	/// </summary>
	private readonly IList<ZoomToFitInfo> zoomCases = (from ZoomToFitCase zoomCase in Enum.GetValues(typeof(ZoomToFitCase)).Cast<ZoomToFitCase>()
		select DelegateCache.Instance.CreateInfo(zoomCase)).ToList();

	private string journalPath;

	/// <summary>
	/// Byte offset up to which the journal has already been scanned; only text past this offset is
	/// parsed.
	/// </summary>
	private long journalLength;

	private Autodesk.Revit.UI.UIDocument uiDocument;

	private DateTime lastCheckTime;

	private Autodesk.Revit.UI.UIView activeUiView;

	private bool isListening;

	private View activeView;

	private Autodesk.Revit.UI.UIApplication uiApplication;

	/// <summary>
	/// The six signed unit axes, which are the candidates GetFallbackDirection filters and sorts
	/// when a journal entry carries no target point.
	/// </summary>
	private readonly IList<XYZ> axisDirections = new List<XYZ>
	{
		XYZ.BasisX,
		XYZ.BasisY,
		XYZ.BasisZ,
		XYZ.BasisX.Negate(),
		XYZ.BasisY.Negate(),
		XYZ.BasisZ.Negate()
	};

	/// <summary>
	/// Multicast delegate that OnSelected adds to and OnSelectionCancelled removes from; it is
	/// invoked with the view point first and the target point second.
	/// </summary>
	private Action<XYZ, XYZ> selectedHandler;

	public ZoomToFitListener(IToolCommandHandler commandHandler, IToolContext toolContext)
	{
		this.commandHandler = commandHandler;
		this.toolContext = toolContext;
	}

	public void StartSelection(Autodesk.Revit.UI.UIApplication uiApp)
	{
		uiApplication = uiApp;
		uiApp.ViewActivated += OnViewActivated;
		uiDocument = uiApp.ActiveUIDocument;
		lastCheckTime = DateTime.Now;
		// The length is read here so that journal text written before listening starts is never
		// parsed. FileShare.ReadWrite lets the file be opened while another writer still holds it.
		journalPath = uiApp.Application.RecordingJournalFilename;
		using (FileStream fileStream = new FileStream(journalPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		{
			journalLength = fileStream.Length;
		}
		activeUiView = FindActiveUIView();
		activeView = uiDocument.ActiveGraphicalView;
		isListening = true;
		StartTimer();
	}

	private Autodesk.Revit.UI.UIView FindActiveUIView()
	{
		// Returns null when no open UIView has the active graphical view's id.
		return uiDocument.GetOpenUIViews().FirstOrDefault(IsActiveView);
	}

	/// <summary>
	/// Keeps the cached UIView and View in step with the active view, because CheckJournal reads
	/// the window rectangle and the fallback directions from them.
	/// </summary>
	private void OnViewActivated(object sender, ViewActivatedEventArgs e)
	{
		activeUiView = FindActiveUIView();
		activeView = e.CurrentActiveView;
	}

	private void StartTimer()
	{
		// AutoReset is false, so each timer fires once. The next timer is created only after
		// CheckJournal returns, which means two ticks of one chain never overlap.
		System.Timers.Timer timer = new System.Timers.Timer
		{
			AutoReset = false,
			Interval = 300.0,
			Enabled = true
		};
		timer.Elapsed += OnTimerElapsed;
		timer.Start();
	}

	private void OnTimerElapsed(object sender, ElapsedEventArgs e)
	{
		CheckJournal();
		// Once isListening is cleared, the timer is not re-armed and the polling stops after the
		// current tick.
		if (isListening)
		{
			StartTimer();
		}
	}

	private void CheckJournal()
	{
		DateTime now = DateTime.Now;
		// Skips any check that comes less than 300 ms after the previous one, matching the timer
		// interval.
		if ((now - lastCheckTime).TotalMilliseconds < 300.0)
		{
			return;
		}
		lastCheckTime = now;
		// If the cursor is outside the active view's window, the method returns before
		// journalLength changes. New journal text therefore accumulates and is scanned in full
		// once the cursor is back inside.
		if (!IsInside(System.Windows.Forms.Cursor.Position, activeUiView.GetWindowRectangle()))
		{
			return;
		}
		using (FileStream fileStream = new FileStream(journalPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		{
			long length = fileStream.Length;
			if (length == journalLength)
			{
				return;
			}
			fileStream.Seek(journalLength, SeekOrigin.Begin);
			// The offset is advanced before parsing, so text that matches no case is not read
			// again on later ticks.
			journalLength = length;
			using StreamReader streamReader = new StreamReader(fileStream, System.Text.Encoding.Default);
			// Only the first appended line that matches any zoom case is used; any later matches
			// in the same chunk are dropped.
			ZoomToFitInfo info = streamReader.ReadToEnd().Split(new string[1] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Select(ParseJournalLine)
				.FirstOrDefault((ZoomToFitInfo candidate) => candidate != null);
			if (info == null)
			{
				return;
			}
			// A missing view point falls back to the direction facing out of the screen, which is
			// the negated ViewDirection.
			XYZ viewPoint = info.GetViewPoint() ?? activeView.ViewDirection.Negate();
			XYZ targetPoint = info.GetTargetPoint() ?? GetFallbackDirection(info);
			if (!info.Type.Equals(ZoomToFitCase.MButtonDblClk))
			{
				// Every case except a middle-button double-click waits one second before
				// subscribers are notified.
				Thread.Sleep(1000);
			}
			selectedHandler?.Invoke(viewPoint, targetPoint);
			if (toolContext.CurrentCommand.Equals(CommandId.None) && (toolContext.MainMode.Equals(MainMode.PickPoints) || toolContext.MainMode.Equals(MainMode.Start)) && toolContext.CurrentPickState.Equals(PickState.Picking))
			{
				toolContext.ApplyState(CommandId.ZoomToFit);
				commandHandler.RunWithoutContext();
				return;
			}
			else
			{
				commandHandler.Complete();
			}
			Thread.Sleep(10);
			commandHandler.Undo();
		}
	}

	private ZoomToFitInfo ParseJournalLine(string line)
	{
		LineMatchContext context = new LineMatchContext { Line = line };
		return zoomCases.FirstOrDefault(context.Matches);
	}

	/// <summary>
	/// The comparisons are strict, so a cursor lying exactly on a window edge counts as outside.
	/// For example, X equal to Left fails.
	/// </summary>
	private bool IsInside(Point point, Rectangle rectangle)
	{
		if (point.X > rectangle.Left && point.X < rectangle.Right && point.Y > rectangle.Top)
		{
			return point.Y < rectangle.Bottom;
		}
		return false;
	}

	/// <summary>
	/// A middle-button double-click uses the view's right direction. Every other case takes the
	/// first candidate axis by sort key, which is null when no axis qualifies.
	/// </summary>
	private XYZ GetFallbackDirection(ZoomToFitInfo info)
	{
		ViewDirectionContext context = new ViewDirectionContext
		{
			Info = info,
			Owner = this
		};
		if (context.Info.Type.Equals(ZoomToFitCase.MButtonDblClk))
		{
			return activeView.RightDirection;
		}
		return axisDirections.Where(context.IsCandidate).OrderBy(context.GetSortKey).FirstOrDefault();
	}

	/// <summary>
	/// Despite its name, this overload stops listening. It does nothing if the uiApp overload never
	/// ran, because uiApplication is still null.
	/// </summary>
	public void StartSelection()
	{
		if (uiApplication != null)
		{
			uiApplication.ViewActivated -= OnViewActivated;
			isListening = false;
		}
	}

	public void OnSelected(Action<XYZ, XYZ> handler)
	{
		selectedHandler += handler;
	}

	public void OnSelectionCancelled(Action<XYZ, XYZ> handler)
	{
		selectedHandler -= handler;
	}

	private bool IsActiveView(Autodesk.Revit.UI.UIView uiView)
	{
		return uiView.ViewId.Equals(uiDocument.ActiveGraphicalView.Id);
	}

	private sealed partial class ViewDirectionContext
	{
		public ZoomToFitInfo Info;

		public ZoomToFitListener Owner;
	}

	private sealed partial class DelegateCache
	{
		public static readonly DelegateCache Instance = new DelegateCache();
	}

	private sealed partial class LineMatchContext
	{
		public string Line;
	}
}
internal sealed class DocumentDataStore : ITransactionStore
{
	public ElevationOrigin GetTransactions(Document doc)
	{
		return new SchemaGuidHolder().Load(doc);
	}

	/// <summary>
	/// A null origin is ignored, so any previously stored data stays in place.
	/// </summary>
	public void SetTransactions(Document doc, ElevationOrigin origin)
	{
		if (origin != null)
		{
			new SchemaGuidHolder().Save(doc, origin);
		}
	}
}
internal sealed class TopographySurfaceReplacer2 : IElementCreator
{
	private readonly IToposurfaceEditor surfaceEditor;

	private readonly ICurveSetStore curveSetStore;

	private readonly ISegmentManager segmentManager;

	private readonly ISurfaceDataFactory surfaceDataFactory;

	private readonly IPointListTrimmer pointListTrimmer;

	private readonly ITopographyPointSource pointSource;

	private readonly ISurfaceDataStore surfaceDataStore;

	private readonly IPointPathBuilder pathBuilder;

	private Document document;

	public TopographySurfaceReplacer2(IToposurfaceEditor surfaceEditor, ICurveSetStore curveSetStore, ISegmentManager segmentManager, ISurfaceDataFactory surfaceDataFactory, IPointListTrimmer pointListTrimmer, ITopographyPointSource pointSource, ISurfaceDataStore surfaceDataStore, IPointPathBuilder pathBuilder)
	{
		this.surfaceEditor = surfaceEditor;
		this.curveSetStore = curveSetStore;
		this.segmentManager = segmentManager;
		this.surfaceDataFactory = surfaceDataFactory;
		this.pointListTrimmer = pointListTrimmer;
		this.pointSource = pointSource;
		this.surfaceDataStore = surfaceDataStore;
		this.pathBuilder = pathBuilder;
	}

	public ElementId CreateSurfaceElement(Autodesk.Revit.UI.UIApplication uiApp, TopographySurface surface, IList<Curve> curves, TopographyBuilder builder)
	{
		SetDocument(surface);
		return ReplaceSurface(uiApp, surface, curves, builder);
	}

	/// <summary>
	/// Every step runs inside one transaction. If an exception occurs before Commit, the
	/// transaction is disposed uncommitted, and the original surface is not deleted.
	/// </summary>
	private ElementId ReplaceSurface(Autodesk.Revit.UI.UIApplication uiApp, TopographySurface surface, IList<Curve> curves, TopographyBuilder builder)
	{
		using Transaction transaction = new Transaction(document);
		transaction.Start(StringResolver.Lookup2(-1193620290));
		TopographySurface topographySurface = surfaceEditor.EditSurfaceFromCurves(uiApp, surface, curves);
		// Regenerate runs before surface data is derived, so the frame is built from the
		// regenerated new surface.
		document.Regenerate();
		ThreePointFrame partAssociation = surfaceDataFactory.CreateSurfaceData(topographySurface);
		StoreCurves(topographySurface, curves, partAssociation);
		StorePoints(topographySurface, partAssociation, builder);
		// The old surface is deleted only after the curves and points have been stored on its
		// replacement.
		document.Delete(surface.Id);
		transaction.Commit();
		return topographySurface.Id;
	}

	private void StoreCurves(TopographySurface surface, IList<Curve> curves, ThreePointFrame frame)
	{
		curveSetStore.SetCurves(surface, curves, frame);
	}

	private void StorePoints(TopographySurface surface, ThreePointFrame frame, TopographyBuilder builder)
	{
		IList<XYZ> points = surface.GetPoints();
		// The path is built twice with the two point sets swapped. The forward path is stored both
		// raw and mapped through the frame, and the swapped path is stored only in mapped form.
		IList<XYZ> list = pathBuilder.BuildPath(points, builder.GetExtraPoints(), true, 1E-05).ToList();
		List<XYZ> reversePoints = pathBuilder.BuildPath(builder.GetExtraPoints(), surface.GetPoints(), true, 1E-05).Select(frame.TransformPoint).ToList();
		pointSource.SetPoints(surface, list, list.Select(frame.TransformPoint).ToList(), reversePoints);
		surfaceDataStore.SetSurfaceData(surface, frame);
	}

	private void SetDocument(TopographySurface surface)
	{
		document = surface.Document;
	}
}
internal sealed class SchemaGuidHolder2
{
	private Guid schemaGuid = new Guid(StringResolver.Lookup2(-1193623248));

	public SchemaGuidHolder2()
	{
	}
}
internal sealed class ExtensibleStorageQuery : IElementExclusion
{
	private readonly ExtensibleStorageFilter filter;

	/// <summary>
	/// Field initializers run before the constructor body, so schemaGuid is already set when the
	/// filter is created.
	/// </summary>
	private Guid schemaGuid = new Guid(StringResolver.Lookup2(-1193607944));

	public ExtensibleStorageQuery()
	{
		filter = new ExtensibleStorageFilter(schemaGuid);
	}
}
internal sealed class ExtensibleStorageFilterProvider : ITopographyPointSource
{
	private readonly Guid schemaGuid = new Guid(StringResolver.Lookup2(-1193610089));

	private readonly ExtensibleStorageFilter filter;

	public ExtensibleStorageFilterProvider()
	{
		filter = new ExtensibleStorageFilter(schemaGuid);
	}
}
internal sealed partial class ElementHighlighter : IEditCommand
{
	private Dictionary<ElementId, OverrideGraphicSettings> viewOverrides;

	private IList<IProfilePoint> profilePoints;

	private bool isApplied;

	private readonly IList<Curve> curves;

	private readonly ICurveWriter curveWriter;

	private readonly Reference reference;

	private IList<Curve> GetCurves(Element element)
	{
		// Only geometry accepted by IsSupportedGeometry is flattened; curves are kept as they are
		// and polylines are split into lines.
		return element.get_Geometry(new Options()).Where(FilterCache.Instance.IsSupportedGeometry).SelectMany(GetCurves).ToList();
	}

	private IList<Curve> GetCurves(GeometryObject geometryObject)
	{
		if (geometryObject is Curve item)
		{
			return new List<Curve> { item };
		}
		if (geometryObject is PolyLine polyLine)
		{
			return GetCurves(polyLine);
		}
		return new List<Curve>();
	}

	private IList<Curve> GetCurves(PolyLine polyLine)
	{
		double num = 0.0032808398950131233;
		List<Curve> result = new List<Curve>();
		IList<XYZ> coordinates = polyLine.GetCoordinates();
		// Consecutive coordinates closer than the threshold are skipped. For points A, B, C where
		// A and B lie within it, only the line B–C is returned.
		for (int i = 0; i < coordinates.Count - 1; i++)
		{
			XYZ xYZ = coordinates[i];
			XYZ xYZ2 = coordinates[i + 1];
			if (!(xYZ.DistanceTo(xYZ2) < num))
			{
				result.Add(Line.CreateBound(xYZ, xYZ2));
			}
		}
		return result;
	}

	private void WriteProfilePoints(List<IProfilePoint> points)
	{
		curveWriter.WriteProfilePoints(ServiceContainer.GetActiveUIDocument().Document, points);
	}

	private Dictionary<ElementId, OverrideGraphicSettings> CollectOverrides()
	{
		// Records each supported view's current override for the selected element, keyed by view
		// id, so RestoreOverrides can put it back later.
		return ServiceContainer.GetActiveUIDocument().GetViews().Where(FilterCache.Instance.IsSupportedView).ToDictionary(FilterCache.Instance.GetViewId, GetOverrides);
	}

	/// <summary>
	/// Marks the command as applied only after every profile point has been highlighted.
	/// </summary>
	public void Highlight()
	{
		ServiceContainer.GetHighlighter().SetHighlightingSettings(SelectedReference.ElementId);
		profilePoints = CollectProfilePoints();
		HighlightProfilePoints();
		SetApplied(true);
	}

	private void HighlightProfilePoints()
	{
		foreach (IProfilePoint item in profilePoints)
		{
			item.Highlight();
		}
	}

	public global::Controls.SelectedElementKind Type => global::Controls.SelectedElementKind.OverridableElement;

	/// <summary>
	/// Puts the recorded overrides back, writes the profile points, and clears the applied flag,
	/// which makes this the reverse of Highlight.
	/// </summary>
	public void Execute()
	{
		RestoreOverrides();
		WriteProfilePoints();
		SetApplied(false);
	}

	public double? GetOffset()
	{
		// Always returns zero for this element kind.
		return 0.0;
	}

	public ElementId GetElementId()
	{
		return SelectedReference.ElementId;
	}

	private void WriteProfilePoints()
	{
		curveWriter.WriteProfilePoints(ServiceContainer.GetActiveUIDocument().Document, profilePoints);
	}

	private void RestoreOverrides()
	{
		foreach (View item in ServiceContainer.GetActiveUIDocument().GetViews())
		{
			// Views with no recorded entry are left untouched, for example views added after the
			// overrides were collected.
			if (viewOverrides.ContainsKey(item.Id))
			{
				OverrideGraphicSettings value = viewOverrides[item.Id];
				item.SetElementOverrides(SelectedReference.ElementId, value);
			}
		}
	}

	/// <summary>
	/// Repeats whichever step the current flag records: Highlight when applied, Execute otherwise.
	/// </summary>
	public void Redo()
	{
		if (IsApplied)
		{
			Highlight();
		}
		else
		{
			Execute();
		}
	}

	public bool IsApplied => isApplied;

	private void SetApplied(bool applied)
	{
		isApplied = applied;
	}

	public Reference SelectedReference => reference;

	public void Undo()
	{
		ServiceContainer.GetHighlighter().SetPreHighlightOverrides(SelectedReference.ElementId);
	}

	public void Commit()
	{
		// Writes the current points first and then re-collects them, so later calls work on the
		// freshly collected list.
		WriteProfilePoints();
		profilePoints = CollectProfilePoints();
	}

	public IList<IProfilePoint> GetProfilePoints()
	{
		return profilePoints;
	}

	private OverrideGraphicSettings GetOverrides(View view)
	{
		return view.GetElementOverrides(SelectedReference.ElementId);
	}

	private sealed partial class FilterCache
	{
		public static readonly FilterCache Instance = new FilterCache();
	}

	private sealed partial class HighlightContext
	{
		public ICurveSplitter3 Splitter;

		public CurveOptionSettings Settings;

		public Dictionary<XYZ, IProfilePoint> PointMap;
	}
}
internal sealed class NoOpHandler : IInitializable
{
	/// <summary>
	/// Intentionally does nothing; it satisfies IInitializable.
	/// </summary>
	public void Initialize()
	{
	}
}
