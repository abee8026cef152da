/*
 * Supports a Revit scatter tool with a few cooperating helpers. A pick filter accepts only family
 * instances whose type passes a scatter check, and a failure handler deletes warnings during
 * commits. A view model runs a pick session to edit the scatter host references and then reloads
 * settings stored on them. A Clipper2-based routine offsets curve loops, and a base class turns
 * referenced elements, including elements inside links, into named polygon sets. The remaining
 * helpers post failure messages inside a transaction and read scatter JSON kept in extensible
 * storage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using DisperseElementsNew.Common;
using Autodesk.Revit.DB.Events;
using PointNode = DisperseElementsNew.Common.PointNode;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Clipper2Lib;
using DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses;
using DisperseElementsNew.Messages.GroupCreationMessageNS;
using DisperseElementsNew.MVVM;
using Newtonsoft.Json;
using WizardPickObjects.MultiPickObject;

namespace DisperseElementsNew { // 182_FloorToToposolidConverter holds another global ElementSelectionFilter
/// <summary>
/// Accepts only family instances whose type passes Data.IsElementProperForScatter; any other
/// element, and a null one, is rejected.
/// </summary>
internal sealed class ElementSelectionFilter : ISelectionFilter
{
	public bool AllowElement(Element element)
	{
		FamilyInstance familyInstance = element as FamilyInstance;
		bool result;
		if (familyInstance == null)
		{
			result = false;
		}
		else
		{
			result = DisperseElementsNew.Common.Data.IsElementProperForScatter(familyInstance.Symbol);
		}
		return result;
	}

	/// <summary>
	/// Picks by reference are never accepted, so with this filter only whole elements can be
	/// picked.
	/// </summary>
	public bool AllowReference(Reference reference, XYZ position)
	{
		return false;
	}
}
}

/// <summary>
/// Returns Continue without inspecting, resolving or deleting any failure, so every failure goes on
/// to the normal handling.
/// </summary>
internal sealed class FailuresPreprocessor : IFailuresPreprocessor
{
	public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
	{
		FailureProcessingResult result = FailureProcessingResult.Continue;
		return result;
	}
}

internal static class FailureSuppressor
{
	/// <summary>
	/// Shared static switch for the whole session; while it is false the handler returns without
	/// touching any failure.
	/// </summary>
	public static bool IsEnabled = true;

	public static void OnFailuresProcessing(object sender, EventArgs e)
	{
		bool isDisabled = !IsEnabled;

		if (isDisabled)
		{

		}
		else
		{
			var failuresProcessingEventArgs = e as FailuresProcessingEventArgs;

			var failuresAccessor = failuresProcessingEventArgs.GetFailuresAccessor();

			// The messages are copied into a list first, so the loop walks a fixed set while
			// warnings are deleted from the accessor.
			var failureMessageAccessorList = failuresAccessor.GetFailureMessages().ToList();

			foreach (var failureMessageAccessor in failureMessageAccessorList)
			{
				// Each warning is deleted and the commit goes on without it. Errors, or no messages,
				// leave the result unchanged, so the default processing applies to them.
				if (failureMessageAccessor.GetSeverity() != FailureSeverity.Warning)
					continue;
				failuresAccessor.DeleteWarning(failureMessageAccessor);
				failuresProcessingEventArgs.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
			}
		}
	}
}

internal sealed class DisperseViewModel : INotifyPropertyChanged
{
	private Document document;

	private ScatterViewModel scatterViewModel;

	private PickProcessor pickProcessor;

	private bool isAllowApply = true;

	private bool isSelectionActive = false;

	/// <summary>
	/// Starts with the same translated text that IsSelectionActive sets when it becomes false.
	/// </summary>
	private string buttonText = LocalizationHelper.Translate(ConstantPool.GetString(469150654));

	/// <summary>
	/// Records whether the running pick should be kept: ExecuteEditArea sets it before sending
	/// Escape, and the finally block of EditArea reads it.
	/// </summary>
	private bool applySelection = false;

	public DisperseViewModel(Document document, ScatterViewModel scatterViewModel)
	{
		this.document = document;
		this.scatterViewModel = scatterViewModel;
		EditAreaCommand = new RelayCommand(ExecuteEditArea, null);
	}

	public event PropertyChangedEventHandler PropertyChanged;

	protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		PropertyChangedEventHandler propertyChangedEventHandler = PropertyChanged;

		if (propertyChangedEventHandler != null)
		{
			propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	public RelayCommand EditAreaCommand { get; set; }

	public bool IsAllowApply
	{
		get
		{
			return isAllowApply;
		}
		set
		{
			isAllowApply = value;
			OnPropertyChanged(ConstantPool.GetString(469150544));
		}
	}

	public bool IsSelectionActive
	{
		get
		{
			return isSelectionActive;
		}
		set
		{
			isSelectionActive = value;
			// Swapping ButtonText here raises its own change notification before the one for
			// IsSelectionActive.
			ButtonText = (value ? LocalizationHelper.Translate(ConstantPool.GetString(469150533)) : LocalizationHelper.Translate(ConstantPool.GetString(469150654)));
			OnPropertyChanged(ConstantPool.GetString(469150561));
		}
	}

	public string ButtonText
	{
		get
		{
			return buttonText;
		}
		set
		{
			buttonText = value;
			OnPropertyChanged(ConstantPool.GetString(469150489));
		}
	}

	/// <summary>
	/// The one button has two roles. With no pick running, it installs EditArea as the controller's
	/// refresh action and sends Escape. During a pick, it sets applySelection and sends Escape, so
	/// EditArea keeps the picked references. Any other way of leaving the pick discards them,
	/// because applySelection is reset to false first.
	/// </summary>
	public void ExecuteEditArea(object obj)
	{
		applySelection = false;
		if (!IsSelectionActive)
		{
			AreaEditModeController.RefreshAction = EditArea;
			WindowInterop.SendEscapeKey(false);
		}
		else
		{
			applySelection = true;
			WindowInterop.SendEscapeKey(false);
		}
	}

	/// <summary>
	/// Locks the main controls, preview and OK while the pick runs, seeding it with the current
	/// HostReferences. Exceptions are swallowed, and the finally block restores the controls and
	/// the default refresh action whichever way the pick ends.
	/// </summary>
	private void EditArea()
	{
		try
		{
			scatterViewModel.AreMainControlsEnabled = false;
			scatterViewModel.IsCalculatePreviewEnabled = false;
			scatterViewModel.IsOkEnabled = false;
			IsSelectionActive = true;
			DisperseElementsNew.LinkAwareSelectionFilter selectionFilter = new DisperseElementsNew.LinkAwareSelectionFilter();
			// Both point and rectangle picks stay active after each selection, elements in links
			// can be picked, and changes made during selection are rolled back.
			PickProcessorOptions options = new PickProcessorOptions
			{
				PromptPickObject = LocalizationHelper.Translate(ConstantPool.GetString(469153939)),
				PromptPickRectangle = LocalizationHelper.Translate(ConstantPool.GetString(469153939)),
				PickObjectSelectionFilter = selectionFilter,
				RectangleSelectionFilter = selectionFilter,
				UseDirectShapeCurvesIterating = false,
				UseLinks = true,
				UsePickObjectToRectangleSwitch = true,
				UseSubTransactions = false,
				CloseAfterPickObjectSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
				CloseAfterRectangleSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
				IteratingOverElementsByTab = false,
				ObjectType = Autodesk.Revit.UI.Selection.ObjectType.PointOnElement,
				RollbackChangesAfterSelection = true,
				SelectElementsInGroups = false
			};
			pickProcessor = new PickProcessor(document, options, WizardPickObjects.MultiPickObject.Entities.SelectionMode.Add);
			// Keeps IsAllowApply in step with the pick, through OnSelectionChanged.
			pickProcessor.SelectionChanged += OnSelectionChanged;
			PickProcessor processor = pickProcessor;
			if (processor != null)
			{
				processor.Start(scatterViewModel.HostReferences);
			}
		}
		catch (Exception)
		{
		}
		finally
		{
			// Only an accepted pick replaces HostReferences; otherwise the previous references
			// stay.
			scatterViewModel.HostReferences = (applySelection ? pickProcessor.GetSelectedElements() : scatterViewModel.HostReferences);
			IsSelectionActive = false;
			// Puts back the default refresh action, so the next refresh no longer starts this
			// edit.
			AreaEditModeController.RefreshAction = AreaEditModeController.PickAndDeleteElements;
			scatterViewModel.AreMainControlsEnabled = true;
			scatterViewModel.IsCalculatePreviewEnabled = true;
			IsAllowApply = true;
			bool flag = applySelection;
			if (flag)
			{
				// After a new selection is accepted, settings stored on those references are
				// loaded and applied; a null result leaves the current settings as they are.
				DisperseSettings settings = scatterViewModel?.LoadSettingsFromReferences(scatterViewModel.HostReferences);
				bool flag2 = settings != null;
				if (flag2)
				{
					scatterViewModel?.ApplySettings(settings);
				}
			}
		}
	}

	private void OnSelectionChanged(object sender, WizardPickObjects.MultiPickObject.SelectionChangedEventArgs e)
	{
		// Apply is allowed only while at least one reference is picked; an empty pick disables it.
		IsAllowApply = e.References.Any<Reference>();
	}
}

internal static class OffsetCurveLoops
{
	/// <summary>
	/// Each loop is tessellated into a 2D path with Z dropped, then offset by Clipper2 with a delta
	/// of -additionalGap, so a positive gap shrinks outer polygons. The result is rebuilt as flat
	/// line loops at Z = 0, and loops that cannot be rebuilt are left out, so the output may hold
	/// fewer loops than the input.
	/// </summary>
	public static List<CurveLoop> InflateCurveLoops(List<CurveLoop> curveLoops, double additionalGap)
	{
		List<List<PointD>> pointDLists = curveLoops
			.Select(loop => loop
				.SelectMany(curve => curve.Tessellate())
				.Select(xyz => new PointD(xyz.X, xyz.Y))
				.ToList())
			.ToList();
		List<PathD> list2 = pointDLists.Select((List<PointD> x) => new PathD(x)).ToList<PathD>();
		PathsD pathsD = new PathsD(list2);
		// Clipper rounds coordinates to two decimal places of the input units, and a miter limit
		// of 2 squares off joins that would reach past twice the offset distance.
		int roundingDecimalPrecision = 2;
		double miterLimit = 2.0;

		PathsD solution = Clipper.InflatePaths(pathsD, -additionalGap, Clipper2Lib.JoinType.Miter, Clipper2Lib.EndType.Polygon, miterLimit, roundingDecimalPrecision);

		List<List<XYZ>> list3 = new List<List<XYZ>>();
		foreach (PathD path in solution)
		{
			List<XYZ> points = new List<XYZ>();
			foreach (PointD point in path)
			{
				points.Add(new XYZ(point.x, point.y, 0.0));
			}
			list3.Add(RevitExtensions.DistinctByRoundingXYZ(points, 9));
		}

		// A path with fewer than three points cannot enclose an area, so it is dropped.
		list3 = (from x in list3
			where x.Count > 2
			select x).ToList<List<XYZ>>();

		List<CurveLoop> list4 = new List<CurveLoop>();

		foreach (List<XYZ> points in list3)
		{
			int index = 0;
			// Walks the ring, including the closing edge from the last point back to the first.
			// When a point lies within Tolerance of its successor, the successor is removed and
			// the index stays, so the same point is then compared with the new successor. For
			// example, with A, B and C where B sits within Tolerance of A, B is removed and A is
			// compared with C. If the last point is too close to the first, the first is removed
			// and the loop ends.
			while (index < points.Count)
			{
				int nextIndex = index == points.Count - 1 ? 0 : index + 1;
				if (points[index].DistanceTo(points[nextIndex]) >= UnitConstants.Tolerance)
				{
					index++;
				}
				else
				{
					points.RemoveAt(nextIndex);
				}
			}

			List<Curve> curves = new List<Curve>();
			for (int i = 0; i < points.Count; i++)
			{
				int nextIndex = i == points.Count - 1 ? 0 : i + 1;
				// Line.CreateBound throws on a segment that is too short; such an edge is skipped.
				try
				{
					curves.Add(Line.CreateBound(points[i], points[nextIndex]));
				}
				catch
				{
				}
			}

			// CurveLoop.Create throws when the curves do not form a closed, contiguous chain, for
			// example after an edge was skipped; that loop is then left out.
			try
			{
				list4.Add(CurveLoop.Create(curves));
			}
			catch
			{
			}
		}

		return list4;
	}

	/// <summary>
	/// Walks a Clipper PolyPathD tree depth-first and appends every non-empty polygon, outer and
	/// hole levels alike, with a parent placed before its children.
	/// </summary>
	public static void CollectPolygons(PolyPathD polyPathBase, ref List<List<PointD>> listOfObjects)
	{
		if (polyPathBase.Polygon.Count > 0)
		{
			listOfObjects.Add(polyPathBase.Polygon);
		}
		if (polyPathBase.Count > 0)
		{
			foreach (PolyPathD polyPathD in polyPathBase)
			{
				CollectPolygons(polyPathD, ref listOfObjects);
			}
		}
	}
}

/// <summary>
/// Subclasses produce placement points through BuildOperations from the polygonSets that the
/// constructor prepares.
/// </summary>
internal abstract class ScatterCommandBase
{

	protected Document document;

	protected UIDocument uiDocument;

	protected IList<Reference> references;

	protected Random random;

	protected DisperseSettings options;

	public List<NamedPolygonSet> polygonSets;

	public abstract List<PlacementPoint> BuildOperations();

	/// <summary>
	/// Null references are dropped first. Each remaining reference is resolved, polygonized with
	/// OffsetFromBoundary, and kept only if it yields at least one polygon and a non-blank name. An
	/// exception affects only the reference that raised it.
	/// </summary>
	public ScatterCommandBase(Document document, IList<Reference> references, DisperseSettings options)
	{

		this.references = new List<Reference>();
		polygonSets = new List<NamedPolygonSet>();
		this.document = document;
		uiDocument = new UIDocument(document);
		this.references = (from x in references
			where x != null
			select x).ToList<Reference>();
		this.options = options;

		random = new Random();
		List<NamedPolygonSet> list = new List<NamedPolygonSet>();

		// Cleared first, so the assembly name comes only from these references; if several carry
		// one, the last reference read wins.
		options.SetAssemblyName(string.Empty);

		foreach (Reference r in this.references)
		{
			try
			{
				var element = this.document.GetElement(r);

				bool? isValidObject2 = element?.IsValidObject;
				bool flag = !isValidObject2.GetValueOrDefault();

				if (flag)
				{
					continue;
				}

				Document d = this.document;
				Autodesk.Revit.DB.Transform identity = Autodesk.Revit.DB.Transform.Identity;

				RevitLinkInstance linkInstance = element as RevitLinkInstance;

				bool flag2 = linkInstance != null;

				// For a link instance, LinkedElementId is resolved in the link document, and the
				// link's total transform carries that geometry into host coordinates.
				if (flag2)
				{
					d = linkInstance.GetLinkDocument();

					isValidObject2 = d?.IsValidObject;
					bool flag3 = !isValidObject2.GetValueOrDefault();
					if (flag3)
					{
						continue;
					}

					var element2 = d.GetElement(r.LinkedElementId);
					isValidObject2 = element2?.IsValidObject;
					bool flag4 = !isValidObject2.GetValueOrDefault();
					if (flag4)
					{
						continue;
					}

					element = element2;
					identity = linkInstance.GetTotalTransform();
				}

				ElementPolygonizer polygonizer = new ElementPolygonizer(d, identity, options.OffsetFromBoundary);

				NamedPolygonSet polygonSet = polygonizer.ExtractPolygons(element);

				bool? flag5;

				bool flag6;

				if (polygonSet == null)
				{
					isValidObject2 = null;
					flag5 = isValidObject2;
				}
				else
				{
					List<g3.GeneralPolygon2d> generalPolygons2d = polygonSet.GetPolygons();

					if (generalPolygons2d == null)
					{
						isValidObject2 = null;
						flag5 = isValidObject2;
					}
					else
					{
						flag5 = new bool?(generalPolygons2d.Any<g3.GeneralPolygon2d>());
					}
				}

				isValidObject2 = flag5;

				flag6 = !isValidObject2.GetValueOrDefault();

				// Skips the reference when the set is null, its polygon list is null, or the list
				// is empty.
				if (flag6)
				{
					continue;
				}

				string text;

				ScatterSettings scatterSettings;

				bool flag7 = ElementDataHelper.TryReadElementData(element, PlacementSettingsStore.LegacyFlagKey, out text, out scatterSettings);

				if (flag7)
				{
					bool flag8 = !string.IsNullOrEmpty(text);

					if (flag8)
					{
						options.SetAssemblyName(text);
					}
				}

				// The stable representation is taken against the host document and serves as the
				// set's name.
				polygonSet.SetName(r.ConvertToStableRepresentation(this.document));

				bool flag1 = !string.IsNullOrWhiteSpace(polygonSet.GetName());

				if (flag1)
				{
					list.Add(polygonSet);
				}
			}
			catch (Exception)
			{
			}
		}
		polygonSets = (from x in list
			where x != null
			select x).ToList<NamedPolygonSet>();
	}
}

internal static class FailurePoster
{
	/// <summary>
	/// Opens a transaction only when the document is not already modifiable, so this works both
	/// inside and outside a caller's transaction, and only a transaction started here is committed.
	/// An invalid GUID string or a failed post is swallowed.
	/// </summary>
	public static void PostFailureMessage(Document document, string failureDefinitionGuid)
	{
		Transaction transaction = new Transaction(document);
		if (!document.IsModifiable)
		{
			transaction.Start(ConstantPool.GetString(469154628));
		}
		try
		{
			document.PostFailure(new FailureMessage(new FailureDefinitionId(new Guid(failureDefinitionGuid))));
		}
		catch
		{
		}
		if (transaction.HasStarted())
		{
			transaction.Commit();
		}
	}

	/// <summary>
	/// Unlike PostFailureMessage, errors from Post are not caught here.
	/// </summary>
	public static bool PostGroupCreationMessage(Document document)
	{
		Transaction transaction = new Transaction(document);
		if (!document.IsModifiable)
		{
			transaction.Start(ConstantPool.GetString(469154628));
		}
		new GroupCreationMessage().Post(document);
		if (transaction.HasStarted())
		{
			transaction.Commit();
		}
		// When the caller already had a transaction open, none is started here, so the status is
		// not Committed and false is returned even though the message was posted.
		bool committed = transaction.GetStatus() == TransactionStatus.Committed;
		return committed;
	}
}

internal static class ElementDataHelper
{
	/// <summary>
	/// Reads a JSON list of profiles from document storage and drops null entries. A profile is
	/// kept only if every type id is non-blank, parses, and resolves to a valid element in this
	/// document. A profile with no types passes the check, but a null Types list throws, and any
	/// exception makes the whole result an empty list.
	/// </summary>
	public static List<ScatterProfile> LoadValidEntries(Document document)
	{
		List<ScatterProfile> result;
		try
		{
			List<ScatterProfile> list = new List<ScatterProfile>();

			string documentJsonDataStorage = ExtensibleStorageHelper.ReadDocumentString(document, PlacementSettingsStore.LegacyFlagKey);

			bool flag = !string.IsNullOrEmpty(documentJsonDataStorage);

			if (flag)
			{
				list = (from x in JsonConvert.DeserializeObject<List<ScatterProfile>>(documentJsonDataStorage)
					where x != null
					select x).ToList<ScatterProfile>();

			}
			List<ScatterProfile> list2 = new List<ScatterProfile>();
			foreach (ScatterProfile profile in list)
			{
				bool flag2 = true;
				foreach (JsonType jsonType in profile.Types)
				{

					bool flag3 = string.IsNullOrWhiteSpace(jsonType.TypeId);

					if (flag3)
					{
						flag2 = false;
						break;
					}
					try
					{
						ElementId elementId;

						bool flag4 = RevitExtensions.TryParseElementId(jsonType.TypeId, document, out elementId);

						if (flag4)
						{
							Element element = document.GetElement(elementId);

							bool? isValidObject = element?.IsValidObject;
							bool flag5 = !isValidObject.GetValueOrDefault();

							if (flag5)
							{
								flag2 = false;
								break;
							}
						}
						else
						{
							flag2 = false;
							break;
						}
					}
					catch (Exception)
					{
						flag2 = false;
						break;
					}
				}
				bool flag6 = flag2;
				if (flag6)
				{
					list2.Add(profile);
				}
			}
			result = list2;
		}
		catch (Exception)
		{
			result = new List<ScatterProfile>();
		}
		return result;
	}

	/// <summary>
	/// Returns null for a blank key, for a document with no valid profiles, and when no profile
	/// matches.
	/// </summary>
	public static ScatterProfile FindEntry(Document document, string lookupKey)
	{
		ScatterProfile result;
		List<ScatterProfile> validEntries;
		if (string.IsNullOrWhiteSpace(lookupKey))
		{
			result = null;
		}
		else
		{
			validEntries = LoadValidEntries(document);
			bool flag = !validEntries.Any<ScatterProfile>();
			if (flag)
			{
				result = null;
			}
			else
			{
				// Callers look a planting group up by its GUID (the mixes and settings keep it); the
				// first valid profile with it wins.
				result = validEntries.FirstOrDefault(x => x.GuidValue == lookupKey);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns true only when the element is valid, the stored string is non-blank, and it
	/// deserializes to settings with at least one GeometryRoots entry. On false, json can still
	/// hold the raw text and scatterSettings can be non-null, for example when the settings have no
	/// roots.
	/// </summary>
	public static bool TryReadElementData(Element element, string dataStorageFieldName, out string json, out ScatterSettings scatterSettings)
	{
		json = string.Empty;
		scatterSettings = null;
		bool result;
		if (string.IsNullOrEmpty(dataStorageFieldName))
		{
			result = false;
		}
		else
		{
			try
			{
				bool? isValidObject = element?.IsValidObject;
				bool flag = !isValidObject.GetValueOrDefault();
				if (flag)
				{
					result = false;
				}
				else
				{
					json = ExtensibleStorageHelper.ReadEntityString(element, dataStorageFieldName);
					bool flag2 = string.IsNullOrWhiteSpace(json);
					if (flag2)
					{
						result = false;
					}
					else
					{
						scatterSettings = JsonConvert.DeserializeObject<ScatterSettings>(json);
						bool? flag3;
						if (scatterSettings == null)
						{
							isValidObject = null;
							flag3 = isValidObject;
						}
						else
						{
							List<PointNode> geometryRoots = scatterSettings.GeometryRoots;
							if (geometryRoots == null)
							{
								isValidObject = null;
								flag3 = isValidObject;
							}
							else
							{
								flag3 = new bool?(geometryRoots.Any<PointNode>());
							}
						}
						isValidObject = flag3;
						result = isValidObject.GetValueOrDefault();
					}
				}
				// The finally block still runs before this return, replacing a null json with an
				// empty string.
				return result;
			}
			catch
			{
			}
			finally
			{
				bool flag4 = string.IsNullOrEmpty(json);
				if (flag4)
				{
					json = string.Empty;
				}
			}
			// Reached only after an exception; json keeps whatever text was read before the
			// failure.
			result = false;
		}
		return result;
	}
}
