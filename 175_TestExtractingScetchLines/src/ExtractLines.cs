/*
 * Adds profile lines for selected topography to the active section view, as an external command
 * that is enabled only while a section view is active. Execute reports to the license manager and
 * runs MainCommand. MainCommand takes surfaces from the current selection or from a pick, drops
 * those already profiled in this view, and asks for a line style name. Inside one transaction it
 * creates one placeholder detail curve per surface. CreateDetailLineandSaveDataToTheSchema then
 * orders each top loop end to end, tessellates it, and turns it into a Hermite spline with the
 * chosen style. It links lines, surface and view in extensible storage, which later runs read to
 * skip surfaces that are already profiled.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using LicenseManager;
using prjSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using TestExtractingScetchLines.Common;
using TestExtractingScetchLines.Common.MultilangManagerNS;
using TestExtractingScetchLines.Common.TopoElementNS;
using TestExtractingScetchLines.ExtensibleStorage;
using DialogResult = Autodesk.Revit.UI.Result;

namespace TestExtractingScetchLines
{
    [Transaction(TransactionMode.Manual)]
    public class ExtractLines : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// Set at the start of MainCommand and read by GetLineName and GetTopography, so those
        /// helpers only work after MainCommand has assigned the active document.
        /// </summary>
        private Document _doc;

        private UIDocument _uidoc;

        /// <summary>
        /// Returns false when no document is open, because the null-conditional yields null and
        /// null is not a ViewSection.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData)
        {
            return applicationData.ActiveUIDocument?.ActiveGraphicalView is ViewSection;
        }

        public DialogResult Execute(ExternalCommandData commandData, ref string message,
      ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            // License calls follow a fixed order: Menu on entry, then Cancel on any early exit or
            // exception, or Run before the transaction and Finish after a successful commit.
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Menu(commandData.Application,
                    System.Reflection.Assembly.GetExecutingAssembly().Location);

            // Any exception from MainCommand is swallowed here: the license session is cancelled
            // and Revit gets Cancelled, with no message set.
            try
            {
                return MainCommand(uiapp);
            }
            catch
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(commandData.Application,
                    System.Reflection.Assembly.GetExecutingAssembly().Location);
                return DialogResult.Cancelled;
            }

        }
        private DialogResult MainCommand(UIApplication uiapp)
        {
            _uidoc = uiapp.ActiveUIDocument;
            _doc = _uidoc.Document;
            View sectionView = uiapp.ActiveUIDocument.ActiveGraphicalView;

            var selectedTopo = GetTopography();
            // An empty list means the selection held nothing the factory could convert, or the
            // pick was aborted, because GetTopography swallows the exception from an aborted pick.
            if (!selectedTopo.Any())
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(uiapp,
                    System.Reflection.Assembly.GetExecutingAssembly().Location);
                return DialogResult.Cancelled;
            }

            var curves = RemoveAlredyProfiledSurfaces2(sectionView, selectedTopo);
            // A count mismatch means some selected surfaces already have lines in this view. The
            // user is warned, and the remaining surfaces are still processed.
            if (curves.Count != selectedTopo.Count)
            {
                ShowWarningTaskDialog();
            }

            if (!curves.Any())
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(uiapp,
                    System.Reflection.Assembly.GetExecutingAssembly().Location);
                return DialogResult.Cancelled;
            }

            var lineName = GetLineName();
            // GetLineName returns an empty string when the style dialog is not confirmed with OK,
            // so closing the dialog cancels the command before anything is created.
            if (string.IsNullOrWhiteSpace(lineName))
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(uiapp,
                    System.Reflection.Assembly.GetExecutingAssembly().Location);
                return DialogResult.Cancelled;
            }

            LicenseManager.EnvLicenseManagerProvider.GetInstance().Run(uiapp,
                    System.Reflection.Assembly.GetExecutingAssembly().Location);
            using (var tr = new Transaction(_doc))
            {
                var options = tr.GetFailureHandlingOptions();

                // With forced modal handling off, failures raised on commit are not forced into a
                // modal dialog.
                options.SetForcedModalHandling(false);

                tr.SetFailureHandlingOptions(options);

                tr.Start(MultiLangManager.GetValue(MultiLangKey.ProfileLinesCreation));

                // The helper also creates a temporary view through the out parameter. That view is
                // deleted before commit, so it never remains in the model.
                Options opt = Common.Utils.CreateOptionsForView(sectionView, out View tempView);

                var curveElementByTopo = new List<List<CurveElement>>();
                // Each surface gets one throwaway detail line of unit length along the view's
                // right direction. This list, in the same order as curves, is handed to
                // CreateDetailLineandSaveDataToTheSchema, which reuses these elements for the
                // first loop of each surface.
                curves.ForEach(t => curveElementByTopo.Add(new List<CurveElement>
                {
                    _doc.Create.NewDetailCurve(sectionView,
                        Line.CreateBound(sectionView.Origin, sectionView.Origin + sectionView.RightDirection))
                }));

                // Only one style name is passed, so every loop of every surface takes that name
                // through the Last() fallback.
                curveElementByTopo = CreateDetailLineandSaveDataToTheSchema(sectionView,
                    curves, new List<string> { lineName }, opt, curveElementByTopo);

                Common.Utils.CheckLineVisibility(curveElementByTopo, sectionView);

                // Brisanje pomocog pogleda
                _doc.Delete(tempView.Id);

                tr.Commit();
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Finish(uiapp,
                    System.Reflection.Assembly.GetExecutingAssembly().Location);
                return DialogResult.Succeeded;
            }

        }

        private string GetLineName()
        {
            // The dialog's lineId is used later as a graphics style name, which SetLineStyles
            // matches against the curve's available styles.
            var dialog = new frmLineStyle(_doc);
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return string.Empty;
            }

            return dialog.lineId;
        }

        private List<TopoElement> GetTopography()
        {
            var topoSurfaces = new List<TopoElement>();

            var factory = new TopoElementFactory();

            List<ElementId> elements = _uidoc.Selection.GetElementIds().ToList();
            try
            {
                // A non-empty preselection takes priority, and no pick prompt appears. Preselected
                // elements the factory cannot convert (it returns null) are silently skipped.
                if (elements.Any())
                {
                    elements.ForEach(id =>
                    {
                        var el = _doc.GetElement(id);
                        var topoEl = factory.Get(el);
                        if (topoEl != null)
                        {
                            topoSurfaces.Add(topoEl);
                        }
                    });
                }
                else
                {
                    // The pick is limited by TopoSelectionFilter. Pressing Escape makes
                    // PickObjects throw, which the empty catch turns into whatever surfaces were
                    // gathered so far.
                    var selection = _uidoc.Selection
                       .PickObjects(ObjectType.Element, new TopoSelectionFilter(), MultiLangManager.GetValue(MultiLangKey.SelectTopo))
                       .ToList();

                    var selectedTopo = selection
                        .Select(_doc.GetElement)
                        .Select(factory.Get)
                        .Where(x => { return x != null; })
                        .ToList();

                    topoSurfaces.AddRange(selectedTopo);
                }

            }
            catch (Exception)
            {
            }
            return topoSurfaces;
        }

        /// <summary>
        /// Collects the edges of each top-level Solid as one list per solid. Other geometry objects
        /// are ignored, and a null geometry gives an empty result.
        /// </summary>
        private static List<List<Curve>> GetCurvesInPlane(GeometryElement geo)
        {
            var geoCurveList = new List<List<Curve>>();
            if (null == geo)
            {
                return geoCurveList;
            }

            // Iterate through each top-level geometry object in the element's geometry
            foreach (GeometryObject obj in geo)
            {

                // If the top-level geometry object is a Solid,
                // then obtain its edge curves

                if (obj is Solid solid)
                {
                    var curveList = new List<Curve>();
                    foreach (Edge edge in solid.Edges)
                    {
                        curveList.Add(edge.AsCurve());
                    }
                    geoCurveList.Add(curveList);
                }
            }
            return geoCurveList;
        }

        /// <summary>
        /// This overload is the IExternalCommandAvailability member, and it applies the same rule
        /// as the other: the command is available only when the active graphical view is a section.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return applicationData.ActiveUIDocument?.ActiveGraphicalView is ViewSection;
        }

        /// <summary>
        /// This function will sorting the list of curves and group them into connected groups
        /// follow this url to understand the algo description
        /// https://forums.autodesk.com/t5/revit-api-forum/gt-sorting-the-list-of-curves-that-creates-a-closed-loop-boundary/td-p/4830929
        /// </summary>
        /// <param name="curves"></param>
        /// <returns></returns>
        public static List<Curve> SortCurvesContiguous(List<Curve> curves)
        {

            // A single curve is already in order. Otherwise the method first looks for a chain
            // end: a curve whose endpoints match exactly one endpoint of the other curves, checked
            // within IsAlmostEqualTo tolerance.
            if (curves.Count == 1)
            {
                return curves;
            }

            var sortedCurves = new List<Curve>();

            Curve endCurve = null;
            int endIndex = 0;
            for (int index = 0; index < curves.Count; index++)
            {
                Curve curve = curves[index];

                var currentStartPoint = curve.GetEndPoint(0);
                var currentEndPoint = curve.GetEndPoint(1);

                var matchedCurveCount = 0;
                /// for each for every curve finding the matching count
                /// if matching count is one means then that is the starting or the ending curve

                for (int y = 0; y < curves.Count; y++)
                {
                    if (index != y)
                    {
                        var connectedCurve = curves[y];
                        var connectedCurveStartPoint = connectedCurve.GetEndPoint(0);
                        var connectedCurveEndPoint = connectedCurve.GetEndPoint(1);



                        if (currentStartPoint.IsAlmostEqualTo(connectedCurveStartPoint))
                            matchedCurveCount += 1;

                        if (currentStartPoint.IsAlmostEqualTo(connectedCurveEndPoint))
                            matchedCurveCount += 1;

                        if (currentEndPoint.IsAlmostEqualTo(connectedCurveStartPoint))
                            matchedCurveCount += 1;

                        if (currentEndPoint.IsAlmostEqualTo(connectedCurveEndPoint))
                            matchedCurveCount += 1;

                    }
                }

                // The first curve with exactly one match is taken. When none qualifies, as in a
                // closed loop where every curve matches twice, the empty list is returned below.
                if (matchedCurveCount == 1)
                {
                    endCurve = curve;
                    endIndex = index;
                    break;
                }

            }

            var indexes = new List<int> { endIndex };
            if (endCurve == null)
            {
                return sortedCurves;
            }

            // the free end of the end curve becomes the start of the sorted list
            var item = curves.Where((x, index) => !indexes.Contains(index))
                .FirstOrDefault(x => x.GetEndPoint(0).IsAlmostEqualTo(endCurve.GetEndPoint(0)) || x.GetEndPoint(1).IsAlmostEqualTo(endCurve.GetEndPoint(0)));
            if (item != null)
            {
                endCurve = endCurve.CreateReversed();

            }

            sortedCurves.Add(endCurve);
            Curve currentCurve = endCurve;

            // Each pass appends the unused curve whose start meets the current end, or else the
            // one whose end meets it, reversed. Example: A(0→1), B(2→1), C(2→3). A is the end
            // curve; B is found by its end and reversed to 1→2; C follows, giving A, B', C.
            for (int i = 0; i < curves.Count - 1; i++)
            {
                var matchedCurve = curves.Where((x, index) => !indexes.Contains(index))
                    .FirstOrDefault(x => currentCurve != null && x.GetEndPoint(0).IsAlmostEqualTo(currentCurve.GetEndPoint(1)));
                if (matchedCurve != null)
                {
                    indexes.Add(curves.IndexOf(matchedCurve));
                }

                if (matchedCurve == null)
                {
                    matchedCurve = curves.Where((x, index) => !indexes.Contains(index))
                        .FirstOrDefault(x => currentCurve != null && x.GetEndPoint(1).IsAlmostEqualTo(currentCurve.GetEndPoint(1)));
                    // The index is recorded before the null check, so when nothing matches, -1 is
                    // added and the chain ends there.
                    indexes.Add(curves.IndexOf(matchedCurve));
                    if (matchedCurve != null)
                    {
                        matchedCurve = matchedCurve.CreateReversed();
                    }
                }

                if (matchedCurve == null)
                {
                    break;
                }

                sortedCurves.Add(matchedCurve);
                currentCurve = matchedCurve;
            }

            return sortedCurves;
        }

        /// <summary>
        /// Picks the first projection graphics style whose name equals styleName from the styles
        /// the element allows. If none matches, the element keeps its current style.
        /// </summary>
        internal static void SetLineStyles(CurveElement element, String styleName)
        {
            foreach (ElementId styleId in element.GetLineStyleIds().ToList())
            {
                var gStyle = element.Document.GetElement(styleId) as GraphicsStyle;
                if (gStyle is null) continue;
                if (gStyle.Name != styleName) continue;
                if (gStyle.GraphicsStyleType != GraphicsStyleType.Projection) continue;
                element.LineStyle = gStyle;
                return;
            }
        }


        private List<TopoElement> RemoveAlredyProfiledSurfaces2(View view, List<TopoElement> selectedTopo)
        {
            // A surface counts as already profiled when the view storage lists it and its topo
            // storage holds at least one line for this same view. These records are written by
            // CreateDetailLineandSaveDataToTheSchema.
            var topolist = TestExtractingScetchLines.ExtensibleStorage.ViewStorage.GetTopo(view).Where(x => TopoStorage.GetLines(x, view).Any());
            List<ElementId> alredyProfiledSurfacesIdList = topolist.Select(s => s.Id).ToList();

            return selectedTopo.Where(x => alredyProfiledSurfacesIdList.Contains(x.Id) == false).ToList();

        }

        public static List<List<CurveElement>> CreateDetailLineandSaveDataToTheSchema(View sectionView, List<TopoElement> topoSurfaces, List<string> lineNameList, Options opt, List<List<CurveElement>> existedCurveElementListByTopo)
        {
            var doc = sectionView.Document;
            var curveElementByTopo = new List<List<CurveElement>>();

            foreach (var topoSurface in topoSurfaces)
            {
                // Existing curves are found by the surface's position in topoSurfaces, so the two
                // lists must be in the same order and equal in length.
                List<CurveElement> existedCurveElementList = existedCurveElementListByTopo[topoSurfaces.IndexOf(topoSurface)];
                List<List<Curve>> geoCurveList = topoSurface.GetTopLoops(opt);

                // Extra existing curves beyond the loop count are deleted. Example: 3 existing
                // curves and 1 loop deletes the range (1, 2) and keeps the first. A surface with
                // no loops loses all its curves and gets no storage entries.
                if (geoCurveList.Count < existedCurveElementList.Count)
                {
                    int curveElementListCountBefore = geoCurveList.Count;
                    int curveElementListCountActual = existedCurveElementList.Count - curveElementListCountBefore;

                    doc.Delete(existedCurveElementList
                        .GetRange(curveElementListCountBefore, curveElementListCountActual)
                        .Select(s => s.Id)
                        .ToList());
                    existedCurveElementList = existedCurveElementList.GetRange(0, geoCurveList.Count);
                }

                if (geoCurveList.Any())
                {
                    var curveElementList = new List<CurveElement>();

                    for (int i = 0; i < geoCurveList.Count; i++)
                    {
                        var cloop = geoCurveList[i];
                        CurveElement curveElement;

                        if (i < existedCurveElementList.Count)
                        {
                            curveElement = existedCurveElementList[i];
                        }
                        else
                        {
                            // Loops beyond the reused curves get a new detail curve. Its temporary
                            // vertical line is replaced by the spline below.
                            curveElement = doc.Create.NewDetailCurve(sectionView,
                                Line.CreateBound(XYZ.Zero, XYZ.BasisZ)) as CurveElement;

                        }

                        var lineName = i < lineNameList.Count ? lineNameList[i] : lineNameList.Last();

                        // Each loop is ordered into a chain, flattened into points, and fitted
                        // with a non-periodic Hermite spline, which then becomes the element's
                        // location curve.
                        var hspline = HermiteSpline.Create(TeselateListOfCurves(SortCurvesContiguous(cloop)), false);

                        ((LocationCurve)curveElement.Location).Curve = hspline;

                        SetLineStyles(curveElement, lineName);

                        curveElementList.Add(curveElement);
                    }
                    curveElementByTopo.Add(curveElementList);

                    // The links are passed only this surface's lines.
                    var list = curveElementList.ToList();
                    // Storage is written both ways: each line points to its surface, the surface
                    // records its lines, and the view records the surface. Later runs use these
                    // records to skip the surface.
                    LineStorage.SetTopo(list, topoSurface.GetElement());
                    TopoStorage.AddLines(topoSurface.GetElement(), curveElementList);
                    ViewStorage.AddTopo(sectionView, new List<Element> { topoSurface.GetElement() });
                }
            }

            return curveElementByTopo;
        }

        /// <summary>
        /// This function converts the curve into ploy line so that every curve maintains its form
        /// instead of being a strait line
        /// </summary>
        /// <param name="newList"></param>
        /// <returns></returns>
        private static List<XYZ> TeselateListOfCurves(List<Curve> newList)
        {
            var listPts = new List<XYZ>();
            for (int i = 0; i < newList.Count; i++)
            {
                var curve = newList[i];
                var tempPtList = curve is Line ? TesselateLine(curve as Line) : curve.Tessellate().ToList();
                // The last point of every curve except the final one is dropped, because it
                // repeats the next curve's start. Example: two curves of 3 points each give 2 + 3
                // = 5 points.
                var range = i == newList.Count - 1 ? tempPtList.Count : tempPtList.Count - 1;
                listPts.AddRange(tempPtList.GetRange(0, range));
            }

            return listPts;
        }

        private static List<XYZ> TesselateLine(Line curve)
        {
            var startPt = curve.GetEndPoint(0);

            var dir = curve.Direction;

            var length = curve.Length;
            // Lines are sampled every 2 internal length units. Shorter lines fall back to
            // Tessellate, which for a line gives its two endpoints.
            var gap = 2;
            if (length < gap)
            {
                return curve.Tessellate().ToList();
            }

            // Example: length 7 gives factor 3, so the points sit at 0, 2 and 4, and the endpoint
            // at 7 is appended. Length 6 gives 0, 2, 4 and then 6.
            var factor = (int)(length / gap);

            List<XYZ> pts = new List<XYZ>();
            for (int i = 0; i < factor; i++)
            {
                pts.Add(startPt + (dir * gap * i));
            }

            pts.Add(curve.GetEndPoint(1));
            return pts;
        }

        /// <summary>
        /// Vrsi prikazivanje poruke ispis
        /// </summary>
        private static void ShowWarningTaskDialog()
        {
            // Tells the user that some selected surfaces were left out. The text comes from the
            // multilingual resources under NoValidTopo.
            var t = new TaskDialog("Warning")
            {
                MainInstruction = MultiLangManager.GetValue(MultiLangKey.NoValidTopo),
                CommonButtons = TaskDialogCommonButtons.Ok
            };

            t.Show();
        }
    }
}
