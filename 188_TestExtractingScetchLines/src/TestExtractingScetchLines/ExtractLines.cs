/*
 * Draws each top boundary loop of the selected topography elements that are visible in the active
 * section view as a detail curve, using the line style the user picks. It also records those
 * curves on the topography so that later runs reuse them. Execute(UIApplication) gathers the
 * topographies, drops hidden ones, asks for a style, and then, inside one transaction, calls
 * CreateDetailLineandSaveDataToTheSchema. That method chains each loop with SortCurvesContiguous,
 * samples it into points with GetVertexXYZFromCurves and GetVertex, and fits a Hermite spline. The
 * license provider calls bracket every run: Menu first, Cancel on each early exit or exception,
 * Run before the transaction and Finish on success. SurfaceProfileStartup registers updaters that
 * fire on section views and topography surfaces carrying stored data.
 */
#region usings

using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;
using TestExtractingScetchLines.Common;
using TestExtractingScetchLines.Common.MultilangManagerNS;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Form = System.Windows.Forms.Form;
using View = Autodesk.Revit.DB.View;
using TestExtractingScetchLines.ExtensibleStorage;
using TestExtractingScetchLines.Common.TopoElementNS;
using System;
using LicenseManager;

#endregion

namespace TestExtractingScetchLines
{
	/// <summary>
	/// Manual mode means Revit opens no transaction itself, so Execute(UIApplication) must start
	/// and commit its own before editing the model.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	public class ExtractLines : IExternalCommand, IExternalCommandAvailability
	{
		public bool IsCommandAvailable(UIApplication applicationData)
		{
			// The null-conditional yields null when no document is open, and null is never a
			// ViewSection, so the command is disabled then.
			return applicationData.ActiveUIDocument?.ActiveGraphicalView is ViewSection;
		}

		/// <summary>
		/// Any exception thrown by the inner Execute is caught here and turned into Cancelled after
		/// the provider's Cancel call, so it does not reach Revit.
		/// </summary>
		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			EnvLicenseManagerProvider.GetInstance().Menu(commandData.Application, Assembly.GetExecutingAssembly().Location);
			try
			{
				return Execute(commandData.Application);
			}
			catch (Exception)
			{
				EnvLicenseManagerProvider.GetInstance().Cancel(commandData.Application, Assembly.GetExecutingAssembly().Location);
				return Result.Cancelled;
			}
		}

		Result Execute(UIApplication application)
		{
			// These fields must be set first because GetSelectedTopoElements,
			// CreatePartialSectionView and ShowLineStyleSelectionForm read them.
			uiDoc = application.ActiveUIDocument;
			document = uiDoc.Document;
			var sectionView = application.ActiveUIDocument.ActiveGraphicalView;
			var selectedTopos = GetSelectedTopoElements();
			if (!CollectionHelper.HasItems(selectedTopos))
			{
				EnvLicenseManagerProvider.GetInstance().Cancel(application, Assembly.GetExecutingAssembly().Location);
				return Result.Cancelled;
			}

			var topos = CreatePartialSectionView(sectionView, selectedTopos);

			// A shortfall means some chosen topographies are hidden in the view: with 3 selected
			// and 2 visible, the warning appears and the run continues with the 2.
			if (topos.Count != selectedTopos.Count)
			{
				ShowInvisibleIndicationErrorMessage();
			}

			if (!CollectionHelper.HasItems(topos))
			{
				EnvLicenseManagerProvider.GetInstance().Cancel(application, Assembly.GetExecutingAssembly().Location);
				return Result.Cancelled;
			}

			string lineId = ShowLineStyleSelectionForm();

			if (string.IsNullOrWhiteSpace(lineId))
			{
				EnvLicenseManagerProvider.GetInstance().Cancel(application, Assembly.GetExecutingAssembly().Location);
				return Result.Cancelled;
			}

			EnvLicenseManagerProvider.GetInstance().Run(application, Assembly.GetExecutingAssembly().Location);

			Transaction transaction = new(document);
			try
			{
				FailureHandlingOptions options = transaction.GetFailureHandlingOptions();
				// Turning off forced modal handling lets failures raised in this transaction be
				// handled without a forced modal dialog.
				options.SetForcedModalHandling(false);
				transaction.SetFailureHandlingOptions(options);
				// 開始交易
				transaction.Start(LocalizedText.GetText(MultiLangKey.TransactSurfaceProfile));

				// The temporary view that comes back with the options is needed while loop
				// geometry is read, and is deleted just before commit.
				var opt = Utils.CreateOptionsForView(sectionView, out var tmpView);

				var existedCurveElementListByTopo = new List<List<CurveElement>>();

				// One list per topography, in the same order as topos, because
				// CreateDetailLineandSaveDataToTheSchema looks these lists up by each topography's
				// index.
				topos.ForEach((f) => existedCurveElementListByTopo.Add(TopoStorage.GetCurveIds(f.GetElement()).ToList()));

				// A single style id is passed, so every loop falls back to it through
				// lineNameList.Last().
				existedCurveElementListByTopo = CreateDetailLineandSaveDataToTheSchema(sectionView, topos, new() { lineId }, opt, existedCurveElementListByTopo);

				Utils.CheckLineVisibility(existedCurveElementListByTopo, sectionView);

				document.Delete(tmpView.Id);

				// 提交交易
				transaction.Commit();
			}
			finally
			{
				// If Commit was not reached, disposing a started transaction rolls its changes
				// back.
				transaction.Dispose();
			}

			EnvLicenseManagerProvider.GetInstance().Finish(application, Assembly.GetExecutingAssembly().Location);
			return Result.Succeeded;
		}

		/// <summary>
		/// These are overwritten on every run and are valid only during that run.
		/// </summary>
		private Document document;
		private UIDocument uiDoc;

		private string ShowLineStyleSelectionForm()
		{
			// 選線樣
			prjSettings.frmLineStyle frmLS = new(document);
			if (frmLS.ShowDialog() != DialogResult.OK)
			{
				// Cancel or close returns an empty string, which Execute treats as cancellation
				// through IsNullOrWhiteSpace.
				return string.Empty;
			}

			return frmLS.lineId;
		}

		private List<TopoElement> GetSelectedTopoElements()
		{
			var selectedTopos = new List<TopoElement>();

			var factory = new TopoElementFactory();
			var idList = uiDoc.Selection.GetElementIds().ToList();

			try
			{
				// With nothing preselected the user picks elements through the topography filter;
				// otherwise the preselection is used. In both branches, elements the factory maps
				// to NoneTopoElement are dropped.
				if (!CollectionHelper.HasItems(idList))
				{
					var reference = uiDoc.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, new FilterSelectTopography(), LocalizedText.GetText(MultiLangKey.FilterSelectTopography));
					var toposFromReferences = reference.ToList().Select(document.GetElement).Select(factory.Get).Where(itm => itm is not NoneTopoElement).ToList();

					selectedTopos.AddRange(toposFromReferences);
				}
				else
				{
					idList.ForEach(f =>
					{
						var element = document.GetElement(f);
						var topo = factory.Get(element);
						if (topo is not NoneTopoElement)
						{
							selectedTopos.Add(topo);
						}
					});
				}
			}
			catch (Exception)
			{
				//ignore
			}

			return selectedTopos;
		}

		public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
		{
			// Same rule as the single-argument overload; selectedCategories is not consulted.
			return applicationData.ActiveUIDocument?.ActiveGraphicalView is ViewSection;
		}

		/// <summary>
		/// 排序課Curve一定是contiguous, 只基於兩端點
		/// </summary>
		/// <param name="curves"></param>
		/// <returns></returns>
		public static List<Autodesk.Revit.DB.Curve> SortCurvesContiguous(List<Autodesk.Revit.DB.Curve> curves)
		{
			// 起點
			if (curves.Count == 1)
			{
				// A single curve is returned as is, with no orientation check.
				return curves;
			}

			// idxs holds the indices of curves already placed in the chain; slot 0 is overwritten
			// with the index of the chosen end curve.
			List<int> idxs = new() { 0 };
			Autodesk.Revit.DB.Curve? lastOne = null;
			Autodesk.Revit.DB.Curve? firstOne;

			List<Autodesk.Revit.DB.Curve> result = new();
			// This searches for a chain end, a curve whose endpoints match other endpoints exactly
			// once. For an open chain A-B-C, A and C count 1 and B counts 2, so A is picked. In a
			// closed loop every curve counts 2, so none is found and an empty list is returned.
			for (int i = 0; i < curves.Count; i++)
			{
				var crv = curves[i];
				var start = crv.GetEndPoint(0);
				var end = crv.GetEndPoint(1);
				int count = 0;
				for (int j = 0; j < curves.Count; j++)
				{
					if (i != j)
					{
						var otherCrv = curves[j];
						var otherStart = otherCrv.GetEndPoint(0);
						var otherEnd = otherCrv.GetEndPoint(1);
						if (start.IsAlmostEqualTo(otherStart))
						{
							count++;
						}

						if (start.IsAlmostEqualTo(otherEnd))
						{
							count++;
						}

						if (end.IsAlmostEqualTo(otherStart))
						{
							count++;
						}

						if (end.IsAlmostEqualTo(otherEnd))
						{
							count++;
						}
					}
				}

				if (count == 1)
				{
					lastOne = crv;
					idxs[0] = i;
					break;
				}
			}

			if (lastOne is null) { return result; }
			firstOne = lastOne;

			// If another curve starts or ends where the start curve begins, the start curve points inward,
			// so it is reversed to make the chain run away from the open end.
			if (curves.Where((crv, idx) => !idxs.Contains(idx)).Any(crv => firstOne!.GetEndPoint(0).IsAlmostEqualTo(crv.GetEndPoint(1)) || firstOne!.GetEndPoint(0).IsAlmostEqualTo(crv.GetEndPoint(0))))
			{
				firstOne = firstOne.CreateReversed();
			}

			result.Add(firstOne);
			lastOne = firstOne;
			// This runs Count-1 steps to append the remaining curves. Each step takes an unused
			// curve whose start meets the current end, or else one whose end meets it, reversed so
			// that it starts there.
			for (int i = 0; i < curves.Count - 1; i++)
			{
				var nextOne = curves.Where((crv, idx) => !idxs.Contains(idx)).FirstOrDefault(crv => lastOne!.GetEndPoint(1).IsAlmostEqualTo(crv.GetEndPoint(0)));

				if (nextOne is null)
				{
					nextOne = curves.Where((crv, idx) => !idxs.Contains(idx)).FirstOrDefault(crv => lastOne!.GetEndPoint(1).IsAlmostEqualTo(crv.GetEndPoint(1)));
					// The index is recorded before reversal, because IndexOf would not find the
					// reversed copy in curves.
					idxs.Add(curves.IndexOf(nextOne!));

					nextOne = nextOne?.CreateReversed();
				}
				else
				{
					idxs.Add(curves.IndexOf(nextOne));
				}

				result.Add(nextOne!);
				lastOne = nextOne;
			}

			return result;
		}
		/// <summary>
		/// 套用線樣式
		/// </summary>
		/// <param name="curveElement"></param>
		/// <param name="associateLineStyleName"></param>
		internal static void ApplyLineStyle(CurveElement curveElement, string associateLineStyleName)
		{
			// The first projection-type GraphicsStyle among the curve's allowed styles whose name
			// matches is applied; if none matches, the style stays unchanged.
			foreach (var gsId in curveElement.GetLineStyleIds())
			{
				var gs = curveElement.Document.GetElement(gsId) as GraphicsStyle;
				if (gs is null) { continue; }
				// 檢查線樣式名稱
				if (gs.Name != associateLineStyleName || gs.GraphicsStyleType != GraphicsStyleType.Projection) { continue; }
				curveElement.LineStyle = gs; break;
			}
		}

		private List<TopoElement> CreatePartialSectionView(View sectionView, List<TopoElement> topos)
		{
			var elementsInView = uLine.GetElementsInView(sectionView);
			// Only non-hidden element ids are kept, and filtering topos against them preserves the
			// input order.
			var visibleIds = elementsInView.Where(e => !e.IsHidden(sectionView)).Select(e => e.Id).ToList();

			return topos.Where(t => visibleIds.Contains(t.GetElement().Id)).ToList();
		}

		// 彙整並投影成一根線
		public static List<List<CurveElement>> CreateDetailLineandSaveDataToTheSchema(View sectionView, List<TopoElement> topoSurfaces, List<string> lineNameList, Options opt, List<List<CurveElement>> existedCurveElementListByTopo)
		{
			var doc = sectionView.Document;
			var result = new List<List<CurveElement>>();

			foreach (var e in topoSurfaces)
			{

				var existedCurveElementList = existedCurveElementListByTopo[topoSurfaces.IndexOf(e)];
				var loops = e.GetTopLoops(opt);
				// Surplus stored curves are deleted: with 3 stored and 2 loops, the element at
				// index 2 goes. A topography with no loops loses all its stored curves and adds no
				// entry to the result.
				if (loops.Count < existedCurveElementList.Count)
				{
					// 刪掉多的
					var overflowCount = loops.Count;
					var removeCount = existedCurveElementList.Count - overflowCount;

					doc.Delete(existedCurveElementList.GetRange(overflowCount, removeCount).Select(f => f.Id).ToList());
					existedCurveElementList = existedCurveElementList.GetRange(0, loops.Count);
				}

				if (CollectionHelper.HasItems(loops))
				{
					var cel = new List<CurveElement>();
					for (var i = 0; i < loops.Count; i++)
					{
						var loop = loops[i];
						// The placeholder line from the origin to BasisZ only lets the element be
						// created; its curve is replaced two lines below.
						var detailLine = i < existedCurveElementList.Count
							? existedCurveElementList[i]
							: doc.Create.NewDetailCurve(sectionView, Autodesk.Revit.DB.Line.CreateBound(XYZ.Zero, XYZ.BasisZ));
						var lineName = i < lineNameList.Count ? lineNameList[i] : lineNameList.Last();

						// The loop is ordered into a chain, sampled into points and fitted with a
						// non-periodic spline.
						var hs = HermiteSpline.Create(GetVertexXYZFromCurves(SortCurvesContiguous(loop)), false);
						((LocationCurve)detailLine.Location).Curve = hs;
						ApplyLineStyle(detailLine, lineName);
						cel.Add(detailLine);
					}

					result.Add(cel);
					LineVisibilityHelper.CheckLineVisibility(result.SelectMany(c => c).ToList(), e.GetElement());
					// Storing cel on the topography is what lets a later TopoStorage.GetCurveIds
					// return these curves for reuse.
					TopoStorage.AddLines(e.GetElement(), cel);
					uLine.SetViewSpecificWithSectionView(sectionView, new() { e.GetElement() });
				}
			}

			return result;
		}

		private static List<Autodesk.Revit.DB.XYZ> GetVertexXYZFromCurves(List<Autodesk.Revit.DB.Curve> list)
		{
			List<Autodesk.Revit.DB.XYZ> xyzs = new List<Autodesk.Revit.DB.XYZ>();

			for (int i = 0; i < list.Count; i++)
			{
				var crv = list[i];
				var tess = crv is Autodesk.Revit.DB.Line ? GetVertex(crv as Autodesk.Revit.DB.Line) : crv.Tessellate().ToList();
				// Adjacent segments share an endpoint once sorted, so dropping each segment's last
				// point avoids duplicates. Segments with 3 and 4 points give 2+4=6 points.
				int count = (i == list.Count - 1) ? tess.Count : tess.Count - 1;  // 只有最後一段要包含最一個點
				xyzs.AddRange(tess.GetRange(0, count));
			}

			return xyzs;
		}

		private static List<Autodesk.Revit.DB.XYZ> GetVertex(Autodesk.Revit.DB.Line line)
		{
			var sp = line.GetEndPoint(0);

			var dir = line.Direction;
			var len = line.Length;

			// Lines shorter than the 0.1 step fall back to Tessellate instead of stepped sampling.
			if (len < 0.1)
			{
				return line.Tessellate().ToList();
			}

			// A length of 0.35 gives a count of 3, so points at 0, 0.1 and 0.2 along the line are
			// added, and then the exact endpoint.
			int count = (int)(len / 0.1);

			var result = new List<Autodesk.Revit.DB.XYZ>();
			for (int i = 0; i < count; i++)
			{
				result.Add(sp + (dir * 0.1 * i));
			}

			result.Add(line.GetEndPoint(1));

			return result;
		}

		private static void ShowInvisibleIndicationErrorMessage()
		{
			// This warns that some selected topographies were skipped because they are hidden in
			// the section view.
			TaskDialog taskD = new(StringLookup.GetConstString(-217897560))
			{
				MainInstruction = LocalizedText.GetText(MultiLangKey.TdSurfaceProfileLine),
				CommonButtons = TaskDialogCommonButtons.Close
			};

			taskD.Show();
		}
	}

	[Transaction(TransactionMode.Manual)]
	public class ExtractLinesCommand
	{
		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			var application = commandData.Application;
			var uiDoc = application.ActiveUIDocument;
			var doc = uiDoc.Document;

			Autodesk.Revit.DB.Transaction transaction = new(doc);
			try
			{
				transaction.Start(StringLookup.GetConstString(-217897542));
				transaction.Commit();
			}
			finally
			{
				transaction.Dispose();
			}

			return Result.Succeeded;
		}
	}

	public class SurfaceProfileStartup
	{
		public static void SurfaceProfileStartUp(UIControlledApplication uiContrApp)
		{
			// 視圖變動會更新線段位置;
			var sectionUpdater = new Updaters.SectionUpdater(uiContrApp);
			// The true argument registers the updater as optional.
			UpdaterRegistry.RegisterUpdater(sectionUpdater, true);
			// 對象為ViewSection, 而且內存有 ExtensibleStorageFilter
			Autodesk.Revit.DB.ElementFilter viewSectionFilter = new LogicalAndFilter(
				new ElementClassFilter(typeof(ViewSection)),
				new Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter(new Guid(Data.ViewStorageGuid)));
			// The updater fires on any change to, or addition of, a section view that carries the
			// view storage schema.
			UpdaterRegistry.AddTrigger(sectionUpdater.GetUpdaterId(), viewSectionFilter,
				ChangeType.ConcatenateChangeTypes(Element.GetChangeTypeAny(),
				Element.GetChangeTypeElementAddition()
				));


			// 帶有 TopoStorage 變動會重新投影
			Autodesk.Revit.DB.ElementFilter topoFilter = new LogicalAndFilter(
				new ElementMulticlassFilter(new List<Type> { typeof(Autodesk.Revit.DB.Architecture.TopographySurface) }),
				new Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter(new Guid(Data.TopoStorageGuid)));

			var topoChangeUpdater = new Updaters.TopoChangeUpdater(uiContrApp);
			UpdaterRegistry.RegisterUpdater(topoChangeUpdater, true);
			// Topography surfaces carrying the topography storage schema retrigger projection when
			// they change or are added.
			UpdaterRegistry.AddTrigger(topoChangeUpdater.GetUpdaterId(), topoFilter,
				ChangeType.ConcatenateChangeTypes(Element.GetChangeTypeAny(),
				Element.GetChangeTypeElementAddition()
				));

			var topoDeleteUpdater = new Updaters.TopoDeleteUpdater(uiContrApp);
			UpdaterRegistry.RegisterUpdater(topoDeleteUpdater, true);
			// Deleting such a topography goes to a separate updater.
			UpdaterRegistry.AddTrigger(topoDeleteUpdater.GetUpdaterId(), topoFilter,
				Element.GetChangeTypeElementDeletion());
		}
	}
}
