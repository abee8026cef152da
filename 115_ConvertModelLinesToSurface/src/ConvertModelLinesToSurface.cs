/*
 * Turns selected model curves into points added to a selected topography surface. Execute sorts
 * the selection into straight lines, arcs, NURBS splines and Hermite splines, and remembers the id
 * of the last topography surface it sees. It samples every curve into one point list and passes
 * that list through modLines.delDots. The result is added to the surface inside a topography edit
 * scope that wraps a transaction. If no topography surface was selected, only a message is shown.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using ConvertModelLinesToSurface.Properties.Lang;
using CheckMulti;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ConvertModelLinesToSurface
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class ConvertModelLinesToSurface : IExternalCommand
	{
		/// <summary>
		/// Sample count handed to modLines.grDots for each straight line.
		/// </summary>
		private int count1 = 30;

		/// <summary>
		/// Step for thinning tessellated curve points: a point is kept only when the running
		/// counter is a multiple of this value, in addition to each curve's first and last points.
		/// </summary>
		private int count2 = 4;

		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);
			UIApplication uIApplication = commandData.Application;
			Autodesk.Revit.ApplicationServices.Application application = uIApplication.Application;
			Document document = uIApplication.ActiveUIDocument.Document;
			UIDocument activeUIDocument = uIApplication.ActiveUIDocument;
			Autodesk.Revit.DB.View activeView = document.ActiveView;
			Autodesk.Revit.UI.Selection.Selection selection = activeUIDocument.Selection;
			ICollection<ElementId> elementIds = selection.GetElementIds();
			List<ModelLine> list = new List<ModelLine>();
			List<ModelArc> list2 = new List<ModelArc>();
			List<ModelNurbSpline> list3 = new List<ModelNurbSpline>();
			List<ModelHermiteSpline> list4 = new List<ModelHermiteSpline>();
			bool flag = false;
			int integerValue = 0;
			List<XYZ> list5 = new List<XYZ>();
			Transaction transaction = new Transaction(document);
			TopographyEditScope topographyEditScope = new TopographyEditScope(document, langu.transactEditTopographyText);
			int num = 0;
			// At least two elements are needed, a surface plus one curve; fewer shows a message
			// but still reports success.
			if (elementIds.Count <= 1)
			{
				TaskDialog.Show(langu.tdCaptionError, langu.tdYouMustSelect);
				return Result.Succeeded;
			}
			foreach (ElementId item in elementIds)
			{
				Element element = document.GetElement(item);
				// If several surfaces are selected, the last one in selection order is the one
				// edited.
				if (element is Autodesk.Revit.DB.Architecture.TopographySurface)
				{
					flag = true;
					integerValue = item.IntegerValue;
				}
				if (element is ModelLine)
				{
					list.Add(element as ModelLine);
				}
				if (element is ModelArc)
				{
					list2.Add(element as ModelArc);
				}
				if (element is ModelNurbSpline)
				{
					list3.Add(element as ModelNurbSpline);
				}
				if (element is ModelHermiteSpline)
				{
					list4.Add(element as ModelHermiteSpline);
				}
			}
			foreach (ModelLine item2 in list)
			{
				list5.Add(item2.GeometryCurve.GetEndPoint(0));
				list5.Add(item2.GeometryCurve.GetEndPoint(1));
			}
			foreach (ModelLine item3 in list)
			{
				foreach (XYZ item4 in modLines.grDots(item3, count1))
				{
					list5.Add(item4);
				}
			}
			// The counter resets per curve type, not per curve. With a step of 4, a first arc of
			// 10 tessellated points keeps its indices 0, 4 and 8. A second arc starts the counter
			// at 10, so it keeps its own indices 2, 6 and so on.
			num = 0;
			foreach (ModelArc item5 in list2)
			{
				IList<XYZ> list6 = item5.GeometryCurve.Tessellate();
				list5.Add(list6.First());
				list5.Add(list6.Last());
				foreach (XYZ item6 in list6)
				{
					if (num % count2 == 0)
					{
						list5.Add(item6);
					}
					num++;
				}
			}
			num = 0;
			foreach (ModelNurbSpline item7 in list3)
			{
				IList<XYZ> list7 = item7.GeometryCurve.Tessellate();
				list5.Add(list7.First());
				list5.Add(list7.Last());
				foreach (XYZ item8 in list7)
				{
					if (num % count2 == 0)
					{
						list5.Add(item8);
					}
					num++;
				}
			}
			num = 0;
			foreach (ModelHermiteSpline item9 in list4)
			{
				IList<XYZ> list8 = item9.GeometryCurve.Tessellate();
				list5.Add(list8.First());
				list5.Add(list8.Last());
				foreach (XYZ item10 in list8)
				{
					if (num % count2 == 0)
					{
						list5.Add(item10);
					}
					num++;
				}
			}
			List<XYZ> list9 = modLines.delDots(list5);
			if (flag)
			{
				Autodesk.Revit.DB.Architecture.TopographySurface topographySurface = document.GetElement(new ElementId(integerValue)) as Autodesk.Revit.DB.Architecture.TopographySurface;
				// The edit scope is started before the transaction and committed after it, so the
				// point change happens inside the scope.
				topographyEditScope.Start(topographySurface.Id);
				transaction.Start(langu.transactStep);
				// Any error from adding points is swallowed, and both the transaction and the
				// scope are still committed.
				try
				{
					IList<XYZ> boundaryPoints = topographySurface.GetBoundaryPoints();
					topographySurface.AddPoints(list9);
				}
				catch
				{
				}
				// The preprocessor is passed to the scope's commit to handle failures raised when
				// the edited surface is committed.
				TopographyFailuresPreprocessor preprocessor = new TopographyFailuresPreprocessor();
				transaction.Commit();
				topographyEditScope.Commit(preprocessor);
			}
			else
			{
				TaskDialog.Show(langu.tdCaptionError, langu.tdSelectToposurface);
			}
			return Result.Succeeded;
		}
	}
}
