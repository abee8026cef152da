/*
 * Builds a family from a Solid and places it in the project, and drives the placement flow that
 * turns the selected point cloud's extent into such a solid. CreateSolidFamilyInstance edits a new
 * family document: it adds the solid as a free-form element, ties each planar face to a reference
 * line with locked alignments, and gives it a colored, transparent material. It then loads that
 * family into the project and places one instance. RunPlacement aims the active 3D view down at
 * the point cloud, unhides elements of one category and resets the window's controls. When
 * DefineSideModelGeom returns an extruded solid, RunPlacement stores the new instance, its symbol
 * and the found solid in SessionState. DocumentUpdater defers a refresh to an external event after
 * model changes, and the static helpers measure boxes and faces or turn point lists into closed
 * curve loops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

internal static class SolidFamilyBuilder
{
    /// <summary>
    /// Works in two documents in sequence: the family-document transaction is committed before
    /// LoadFamily copies the result into doc, and only then does a project transaction rename and
    /// place it. Exceptions are not caught here, so RunPlacement's try block receives them.
    /// </summary>
    public static FamilyInstance CreateSolidFamilyInstance(Document doc, Solid geometry)
    {
        Document doc_substraction = null;
        doc_substraction = doc.Application.NewFamilyDocument(FamilyLoader.BuildFamilyPath(doc, ".rfa"));
        Transaction t = null;
        t = new Transaction(doc_substraction);
        try
        {
            t.Start("Создать FreeForm");
            var feFormElement = FreeFormElement.Create(doc_substraction, geometry);
            // Regenerate so the free-form element has geometry to read; ComputeReferences is what
            // gives each face the Reference that NewAlignment needs below.
            doc_substraction.Regenerate();
            GeometryElement geomElem = feFormElement.get_Geometry(new Options() { ComputeReferences = true, IncludeNonVisibleObjects = true });
            Solid solidTarget = geomElem.Where(x => x is Solid).Cast<Solid>().FirstOrDefault();

            // Planar faces are sorted by area in ascending order. planF.First() further down
            // throws if the solid has no planar face.
            List<PlanarFace> planF = solidTarget.Faces.Cast<Face>().Where(x => x is PlanarFace).Cast<PlanarFace>().Where(x => x is PlanarFace).OrderBy(x => x.Area).ToList();


            // The alignments and the dimension are hosted in the first ViewSection the family
            // document contains.
            View viewSection = new FilteredElementCollector(doc_substraction).OfClass(typeof(ViewSection)).Cast<View>().FirstOrDefault(x => x is View);

            List<Reference> reference_list = new List<Reference>();
            foreach (var pf in planF)
            {
                // For each face, a one-foot line along X starts at the face origin, on a sketch
                // plane with normal Y through that origin, and is turned into a reference line.
                ModelCurve modelCurve = doc_substraction.FamilyCreate.NewModelCurve(Line.CreateBound(pf.Origin, pf.Origin + XYZ.BasisX), SketchPlane.Create(doc_substraction, Plane.CreateByNormalAndOrigin(XYZ.BasisY, pf.Origin)));
                modelCurve.ChangeToReferenceLine();
                // Regenerate again so GeometryCurve.Reference exists for the new reference line.
                doc_substraction.Regenerate();
                Reference curveRef = modelCurve.GeometryCurve.Reference;
                // Locking the alignment binds the face to the reference line, so moving the line
                // moves that face.
                Dimension alignment = doc_substraction.FamilyCreate.NewAlignment(viewSection, modelCurve.GeometryCurve.Reference, (pf as Face).Reference);
                alignment.IsLocked = true;
                reference_list.Add(curveRef);
            }

            ReferenceArray referenceArray = new ReferenceArray();
            foreach (var item in reference_list)
            {
                referenceArray.Append(item);
            }

            // A single dimension spans all reference lines, measured along an unbounded vertical
            // line through the smallest face's origin.
            Dimension dimension = doc_substraction.FamilyCreate.NewDimension(viewSection, Line.CreateUnbound(planF.First().Origin, XYZ.BasisZ), referenceArray);

            int ver = int.Parse(doc.Application.VersionNumber);
            // A null label leaves the dimension unbound to any family parameter.
            dimension.FamilyLabel = null;

            // Material.Create returns an ElementId, so the element is fetched to set its
            // properties.
            Material material_comparsion = doc_substraction.GetElement(Material.Create(doc_substraction, "Сравнение_сеттинг__")) as Material;
            material_comparsion.Color = new Color(245, 130, 85);

            ElementId assetId = NordeZa.InterfaceTools.HighlightTools.HighlightSettings.CreateNewAppearanceAssetElement(doc_substraction, new Color(245, 130, 85), 0.05d) as ElementId;

            // If no appearance asset was made, the material keeps its default appearance, and only
            // Color and Transparency below apply.
            if (!assetId.Equals(ElementId.InvalidElementId))
            {
                material_comparsion.AppearanceAssetId = assetId;
            }

            // Transparency uses a 0–100 scale, so 80 leaves the solid mostly see-through.
            material_comparsion.Transparency = 80;

            // The material reaches the solid through the free-form element's material parameter.
            Parameter parameter = feFormElement.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
            parameter.Set(material_comparsion.Id);
            t.Commit();

        }
        finally
        {
            t.Dispose();
        }

        Family family = doc_substraction.LoadFamily(doc, new FamilyLoadOptions());
        FamilyInstance instance_family_hide_shablon = null;
        {
            Transaction t1 = new Transaction(doc);
            try
            {
                t1.Start("Задать имя 1");
                // The family and its first type both get the SecondaryCaption prefix.
                family.Name = $"{SessionState.SecondaryCaption}_{family.Name}";
                Autodesk.Revit.DB.FamilySymbol symbol = doc.GetElement(family.GetFamilySymbolIds().FirstOrDefault()) as FamilySymbol;
                symbol.Name = $"{SessionState.SecondaryCaption}_{symbol.Name}";
                // Revit requires a symbol to be active before an instance of it can be placed.
                if (!symbol.IsActive)
                    symbol.Activate();
                instance_family_hide_shablon = doc.Create.NewFamilyInstance(new XYZ(), symbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                t1.Commit();
            }
            finally
            {
                t1.Dispose();
            }

            return instance_family_hide_shablon;
        }
    }

    /// <summary>
    /// Returns null outside family documents; otherwise adds an instance length parameter in the
    /// Geometry group.
    /// </summary>
    private static FamilyParameter CreateParam(Document doc, string name)
    {
        if (!doc.IsFamilyDocument) { return null; }
        FamilyParameter fp = doc.FamilyManager.AddParameter(name, GroupTypeId.Geometry, SpecTypeId.Length, true);
        return fp;
    }

    /// <summary>
    /// Only the two transformed corners are used. For example, Min (0,0,0) and Max (2,3,5) with an
    /// identity transform give |3−0|·|2−0| = 6.
    /// </summary>
    public static double GetBoxFootprintArea(BoundingBoxXYZ bbox)
    {
        var v2 = bbox.Transform.OfPoint(bbox.Min);
        var v3 = bbox.Transform.OfPoint(bbox.Max);

        var delta1 = Math.Abs(v3.Y - v2.Y);
        var delta2 = Math.Abs(v3.X - v2.X);

        return delta1 * delta2;
    }

    /// <summary>
    /// Ascending order makes FirstOrDefault the smallest planar face. With no planar face,
    /// largestFace is null and reading Area throws.
    /// </summary>
    public static double GetBottomFaceArea(Solid bbox)
    {
        PlanarFace largestFace = bbox.Faces.Cast<Face>().Where(x => x is PlanarFace).Cast<PlanarFace>().Where(x => x is PlanarFace).OrderBy(x => x.Area).FirstOrDefault();
        double area = largestFace.Area;
        return area;
    }

    /// <summary>
    /// Takes the start points of the first loop of the first planar face. It returns true only for
    /// four corners where dist(p0,p1) equals dist(p2,p3) after rounding to 3 decimals. For corners
    /// (0,0),(4,0),(4,2),(0,2), both distances are 4, so the result is true. Sides 4 and 3.9996
    /// also pass, because 0.0004 rounds to 0.
    /// </summary>
    public static bool IsRectangularSolid(this Solid solid)
    {
        var faces = solid.Faces.Cast<Face>().Where(x => x is PlanarFace).Cast<PlanarFace>().FirstOrDefault();
        List<XYZ> ptsface = faces.GetEdgesAsCurveLoops().First().Select(x => x.GetEndPoint(0)).ToList();

        if (ptsface.Count.Equals(4))
        {
            double s1 = ptsface.Select((s, i) => new { s, i })
             .Where(x => x.i < 2).Select(s => s.s).ToList()[0].DistanceTo(
             ptsface.Select((s, i) => new { s, i }).Where(x => x.i < 2).Select(s => s.s).ToList()[1]);

            double s2 = ptsface.Select((s, i) => new { s, i })
             .Where(x => x.i > 1).Select(s => s.s).ToList()[0].DistanceTo(
             ptsface.Select((s, i) => new { s, i }).Where(x => x.i > 1).Select(s => s.s).ToList()[1]);

            var ss1 = Math.Round(Math.Abs(s1 - s2), 3);
            return ss1.Equals(0d);
        }

        return false;
    }

    /// <summary>
    /// Same corner points as IsRectangularSolid, passed to DistinctRounded with precision 9.
    /// </summary>
    public static List<XYZ> GetBottomOutlinePoints(this Solid solid)
    {
        var faces = solid.Faces.Cast<Face>().Where(x => x is PlanarFace).Cast<PlanarFace>().FirstOrDefault();
        List<XYZ> ptsface = faces.GetEdgesAsCurveLoops().First().Select(x => x.GetEndPoint(0)).ToList();

        return GeometryExtensions.DistinctRounded(ptsface, 9);
    }

    /// <summary>
    /// The first pass edits the caller's list in place. Any point closer than Tolerance to its
    /// predecessor is removed, and the last point is compared with the first. i advances only when
    /// nothing was removed, so a run of near-equal points collapses to one. A single point is
    /// compared with itself and removed, leaving an empty loop.
    /// </summary>
    public static CurveLoop BuildCurveLoop(List<XYZ> ptsToCurveLoop)
    {
        for (int i = 0; i < ptsToCurveLoop.Count;)
        {
            var realtime = i.Equals(ptsToCurveLoop.Count - 1) ? 0 : i + 1;
            double currentDistBetween = ptsToCurveLoop[i].DistanceTo(ptsToCurveLoop[realtime]);
            if (currentDistBetween < ToleranceConstants.Tolerance)
            {
                ptsToCurveLoop.RemoveAt(realtime);
            }
            else
            {
                i++;
            }
        }

        CurveLoop c = new CurveLoop();
        for (int i = 0; i < ptsToCurveLoop.Count; i++)
        {
            var realtime = i.Equals(ptsToCurveLoop.Count - 1) ? 0 : i + 1;
            // A segment whose Line.CreateBound throws is skipped silently rather than aborting the
            // loop.
            try
            {
                Autodesk.Revit.DB.Line line = Line.CreateBound(ptsToCurveLoop[i], ptsToCurveLoop[realtime]);
                c.Append(line);
            }
            catch
            {

            }
        }

        return c;
    }
}

/// <summary>
/// The constructor writes the static UpdaterIdentity, so every new instance replaces the id that
/// GetUpdaterId returns for all instances.
/// </summary>
internal sealed class DocumentUpdater : IUpdater
{
    public static UpdaterId UpdaterIdentity;

    public DocumentUpdater(Document document)
    {
        UpdaterIdentity = new UpdaterId(document.Application.ActiveAddInId, IdentifierGuids.PointCloudUpdaterGuid);
    }

    public static readonly string UpdaterName = "Point cloud updater";

    public string GetAdditionalInformation()
    {
        return "Refreshes the point cloud analysis after model changes";
    }

    public ChangePriority GetChangePriority()
    {
        return ChangePriority.MEPFixtures;
    }

    public UpdaterId GetUpdaterId()
    {
        return DocumentUpdater.UpdaterIdentity;
    }

    public string GetUpdaterName()
    {
        return DocumentUpdater.UpdaterName;
    }

    /// <summary>
    /// Does nothing while a central synchronization is running. Otherwise it leaves the document
    /// untouched and raises the refresh external event, handing the result to SetExternalRequest.
    /// </summary>
    void IUpdater.Execute(UpdaterData data)
    {
        bool flag = CentralSyncTracker.IsSynchronizing;
        if (!flag)
        {
            bool flag2 = DocumentValidator.IsDocumentValid(data.GetDocument());
            if (flag2)
            {
                RevitSession.SetExternalRequest(RefreshHandler2.RefreshEvent.Raise());
            }
        }
    }
}

/// <summary>
/// Returns Continue for every failure set without deleting or resolving any failure.
/// </summary>
internal sealed class SilentFailureHandler : IFailuresPreprocessor
{
    public SilentFailureHandler()
    {
    }

    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        return FailureProcessingResult.Continue;
    }
}

internal static class SolidPlacementTool
{
    public static void RunPlacement()
    {
        // View setup applies only to 3D views. The eye sits over the box centre, one foot above
        // its top, and looks straight down (-Z) with Y as up. For example, a box (0,0,0)–(10,20,5)
        // gives an eye at (5,10,6).
        if (RevitSession.Document.ActiveView is View3D)
        {
            var bbox = SessionState.SelectedPointCloud.get_BoundingBox(null);

            var cXYZ = (bbox.Min + bbox.Max) / 2;
            var bpXYZ = GeometryExtensions.WithZ(cXYZ, bbox.Max.Z) + XYZ.BasisZ * 1;

            ViewOrientation3D orientation = new ViewOrientation3D(bpXYZ, XYZ.BasisY, XYZ.BasisZ.Negate());
            try
            {
                (RevitSession.Document.ActiveView as View3D).SetOrientation(orientation);
            }
            catch { }
        }

        Transaction t = null;
        t = new Transaction(RevitSession.Document);
        try
        {
            t.Start("Задать имя 2");
            try
            {
                RevitSession.Document.ActiveView.ShowActiveWorkPlane();
            }
            catch { }

            // Each element of this category is unhidden separately, so one failure does not stop
            // the rest.
            var _allLinks_global = new FilteredElementCollector(RevitSession.Document).OfCategory((BuiltInCategory)(-2000055)).ToList();

            foreach (var item in _allLinks_global)
            {
                try
                {
                    RevitSession.Document.ActiveView.UnhideElements(new List<ElementId>() { item.Id });
                }
                catch { }
            }

            try
            {
                RevitSession.Document.ActiveView.HideActiveWorkPlane();
            }
            catch
            { }

            t.Commit();
        }
        finally
        {
            t.Dispose();
        }

        try
        {
            // Zooms the view to the selected point cloud; failures are ignored.
            RevitSession.ActiveUiDocument.ShowElements(new List<ElementId>() { SessionState.SelectedPointCloud.Id });
        }
        catch { }

        try
        {
            // The window's controls are hidden here and shown again only in the branch below that
            // keeps the window open.
            SessionState.MainWindow.Controls.ForEach(i => i.Visibility = System.Windows.Visibility.Hidden);
        }
        catch { }

        SessionState.MainWindow?.ChangeSelectionRegionButtonVisibility(true);

        ModelCleanup.PurgeModel(true);

        List<XYZ> pts_global = new List<XYZ>();

        if (SessionState.MainWindow != null)
        {
            SessionState.MainWindow.reduceCombobox.IsDropDownOpen = true;
            SessionState.MainWindow.reduceCombobox.IsDropDownOpen = false;
        }

        SessionState.IsEditing = false;

        // A null point cloud counts as invalid through the ?. comparison, and either case closes
        // the analysis.
        if (SessionState.MainWindow == null || SessionState.SelectedPointCloud?.IsValidObject != true)
        {
            RevitSession.SetExternalRequest(CloseAnalysisHandler.CloseEvent.Raise());
        }
        else
        {
            SessionState.MainWindow.ChangeSelectionRegionButtonVisibility(false);
            if (SessionState.MainWindow != null)
            {
                SessionState.MainWindow.reduceCombobox.Visibility = System.Windows.Visibility.Visible;
            }
            try
            {
                SessionState.MainWindow.Controls.ForEach(i => i.Visibility = System.Windows.Visibility.Visible);
            }
            catch { }

            Solid solidBoundingBox = DefineSideModelGeom(pts_global);
            // On success, the contour instance and symbol are replaced. If family creation throws,
            // the error is swallowed and both keep their earlier values.
            if (solidBoundingBox is object)
            {
                try
                {
                    SessionState.ContourInstance = SolidFamilyBuilder.CreateSolidFamilyInstance(RevitSession.Document, solidBoundingBox);
                    SessionState.ContourSymbol = SessionState.ContourInstance.Symbol;
                }
                catch (Exception) { }

                UpdaterRegistration2.RegisterUpdaters(RevitSession.Document, false);
                SessionState.SelectedSolid = TopographyBuilder.FindInstanceSolid();

                SessionState.MainWindow.ChangeVisibilitySpecifyRegionButtons(false);
            }
            else
            {
                // With no solid, a refresh is requested instead.
                RevitSession.SetExternalRequest(RefreshHandler2.RefreshEvent.Raise());
            }

            try
            {
                var tryt = new ElementSelector(SessionState.ContourInstance);
            }
            catch { }

            if (SessionState.MainWindow != null)
            {
                SessionState.MainWindow.reduceCombobox.IsDropDownOpen = true;
                SessionState.MainWindow.reduceCombobox.IsDropDownOpen = false;
            }
        }
    }

    /// <summary>
    /// Points are deduplicated on exact X,Y pairs, keeping the first, since the loop is extruded in
    /// plan; values differing by any amount stay separate.
    /// </summary>
    private static Solid DefineSideModelGeom(List<XYZ> ptsToCurveLoop)
    {
        Solid solidBoundingBox = null;
        ptsToCurveLoop = ptsToCurveLoop.GroupBy(s => new Tuple<double, double>(s.X, s.Y)).Select(s => s.FirstOrDefault()).ToList();
        if (ptsToCurveLoop.Count >= 3)
        {
            string strEr = "";
            var curveLoopTarget = CurveLoopBuilder.BuildCurveLoop(ptsToCurveLoop, out strEr);
            if (!string.IsNullOrWhiteSpace(strEr))
            {
                // The window is disabled while the modal dialog is open and enabled again
                // afterwards.
                SessionState.MainWindow.IsEnabled = false;
                Autodesk.Revit.UI.TaskDialog.Show(Localizer.Translate("Ошибка построения"), strEr);
                SessionState.MainWindow.IsEnabled = true;
            }
            else
            {

                // An active section box in a 3D view takes priority over the point cloud's own
                // bounding box as the vertical extent.
                BoundingBoxXYZ bbox = SessionState.SelectedPointCloud.get_BoundingBox(null);
                Autodesk.Revit.DB.View v = SessionState.SelectedPointCloud.Document.ActiveView;
                if (v is View3D && ((View3D)v).IsSectionBoxActive)
                {
                    bbox = ((View3D)v).GetSectionBox();
                }
                var v0 = bbox.Transform.OfPoint(bbox.Min);
                var v1 = bbox.Transform.OfPoint(bbox.Max);

                try
                {
                    // Pads 1 mm (1/304.8 ft) below and above. Z from 0 to 10 gives h0 ≈ −0.00328
                    // and a height of about 10.00656; the loop is moved down to h0 and extruded up
                    // by that height.
                    double h0 = v0.Z - 1.0 / 304.8;
                    double h1 = v1.Z + 1.0 / 304.8;
                    var curve_X = GeometryExtensions.MoveLoopToZ(curveLoopTarget, h0);
                    double height = Math.Abs(h1 - h0);
                    solidBoundingBox = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { curve_X }, XYZ.BasisZ, height);
                }
                catch
                {
                    // Any failure while moving or extruding shows the error and leaves the result
                    // null.
                    SessionState.MainWindow.IsEnabled = false;
                    Autodesk.Revit.UI.TaskDialog.Show(Localizer.Translate("Ошибка построения"), Localizer.Translate("Messages_BoundingBox_Failed"));
                    SessionState.MainWindow.IsEnabled = true;
                }
            }
        }
        else if (!CollectionHelper.HasItems<XYZ>(ptsToCurveLoop))
        {
            solidBoundingBox = null;
        }
        else
        {
            // A non-empty list with fewer than three distinct plan points cannot bound an area, so
            // a message is shown and null is returned.
            SessionState.MainWindow.IsEnabled = false;
            Autodesk.Revit.UI.TaskDialog.Show(Localizer.Translate("Ошибка построения"), Localizer.Translate("Not_enough_points"));
            SessionState.MainWindow.IsEnabled = true;
        }

        return solidBoundingBox;
    }
}
