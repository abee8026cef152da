/*
 * Turns each selected topography surface, site subregion or floor into a filled region drawn in
 * the active plan view. Subregions and floors supply their boundary loops directly. For a plain
 * topography surface, the command temporarily strips interior and near-duplicate points and reads
 * the resulting mesh, all inside a transaction group it rolls back. It keeps only triangle edges
 * that no other triangle shares, then draws them flattened as temporary detail curves so
 * GetJoin.curveLoopsList can join them into loops before a second rollback. Each branch then
 * reuses or creates a FilledRegionType named after the element's material, creating a fallback
 * material when there is none, and commits the region in its own transaction.
 */
namespace CreateFilledRegionFromSurface_2018
{
    using System;
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.UI;
    using System.Collections.Generic;
    using System.Linq;
    using global::CreateFilledRegionFromSurface_2019.Command;
    using global::FilledRegionMy.IoC;

    /// <summary>
    /// Manual transaction mode means every change below happens inside transactions, transaction
    /// groups or edit scopes that the command opens and closes itself.
    /// </summary>
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class CreateFilledRegionFromSurface_2018 : IExternalCommand
    {
        /// <summary>
        /// Every return path yields Result.Succeeded, including the error path, where the exception
        /// is only logged.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            bool hasException = false;

            UIApplication m_revit = commandData.Application;
            Document m_doc = m_revit.ActiveUIDocument.Document;
            UIDocument uiDoc = m_revit.ActiveUIDocument;
            Application app = m_revit.Application;

            // GetJoin.curveLoops is static state shared across runs, so it is emptied before any
            // selection is processed.
            GetJoin.curveLoops.Clear();

            View view = m_doc.ActiveView;
            // Any version number above 2018 ends the command after a resource-string message,
            // before the view or selection is examined.
            if (int.Parse(app.VersionNumber) > 2018)
            {
                TaskDialog.Show("AA. Cancelar seleccion", ResourceStrings.ResolveString(81187505));
                return Result.Succeeded;
            }

            // Only floor, ceiling and engineering plans are accepted; any other view type gets the
            // message in the else branch.
            if ((((view.ViewType == ViewType.FloorPlan) || (view.ViewType == ViewType.CeilingPlan)) || (view.ViewType == ViewType.EngineeringPlan)))
            {
                try
                {
                    string messageazul = string.Empty;

                    ICollection<ElementId> idSelection = m_revit.ActiveUIDocument.Selection.GetElementIds();

                    // The first FilledRegionType found here is the template that new types are
                    // duplicated from; if the document has none, First() throws and the outer
                    // catch logs it.
                    FilteredElementCollector collector = new FilteredElementCollector(m_doc).OfClass(typeof(FilledRegionType));

                    if (idSelection.Count < 1)
                    {
                        TaskDialog.Show("AA. Cancelar seleccion", "No tienes ninguna selección activa");
                        return Result.Succeeded;
                    }

                    // Elements are handled in selection order, and each supported one commits its
                    // own region, so regions made for earlier elements stay even if a later
                    // element ends the loop.
                    foreach (ElementId eId in idSelection)
                    {
                        Element el = m_doc.GetElement(eId);
                        if (el is TopographySurface)
                        {
                            // Cleared again per surface so loops joined for one surface do not
                            // carry over to the next.
                            GetJoin.curveLoops.Clear();

                            List<Curve> curveList = new List<Curve>();
                            List<Curve> curveList2 = new List<Curve>();
                            IList<CurveLoop> curveLoop = new List<CurveLoop>();
                            List<ElementId> idL = new List<ElementId>();

                            ElementId idView = m_doc.ActiveView.Id;

                            // The edit scope is only started in the plain-surface branch; the
                            // subregion branch continues without using it.
                            TopographyEditScope TopoEditScopeGr = new TopographyEditScope(m_doc, "Transaction");

                            TopographySurface ts = el as TopographySurface;
                            Mesh msh;
                            if (ts.IsSiteSubRegion == true)
                            {
                                SiteSubRegion SubRegion = ts.AsSiteSubRegion();

                                // A subregion's boundary loops are used as they are, so none of
                                // the mesh processing below applies to it.
                                curveLoop = SubRegion.GetBoundary();

                                // The material comes from the parent surface; if its id resolves
                                // to nothing, siteMat is null until the fallback below replaces
                                // it.
                                Material siteMat = m_doc.GetElement(SubRegion.TopographySurface.MaterialId) as Material;
                                FilteredElementCollector FilledRegionMatCollectorSR = new FilteredElementCollector(m_doc).OfClass(typeof(Material));
                                // This query is deferred and its filter captures the variable
                                // siteMat, so it runs at elems.Count() and matches the name of the
                                // fallback material when siteMat was null here.
                                var elems = from Element elem in
                                            new FilteredElementCollector(m_doc).OfClass(typeof(FilledRegionType))
                                            where (elem.Name.Equals(siteMat.Name))
                                            select elem;
                                FilledRegionType finalsheet = (m_doc.GetElement(collector.First().Id)) as FilledRegionType;

                                // Fill patterns sorted by name; the alphabetically first one is
                                // the default pattern for new materials and types.
                                List<FillPatternElement> allLay = (from f in new FilteredElementCollector(m_doc).OfClass(typeof(FillPatternElement)).OfType<FillPatternElement>()
                                                                   orderby f.Name
                                                                   select f).ToList<FillPatternElement>();
                                using (Transaction transSR = new Transaction(m_doc, "Create Filled Region"))
                                {
                                    transSR.Start();

                                    ElementId idMat = new ElementId(-1);
                                    // With no material, a dedicated fill material is reused by
                                    // name or created and styled inside this transaction.
                                    if (siteMat == null)
                                    {
                                        // The fallback material is found by exact name, so
                                        // repeated runs reuse one material instead of creating a
                                        // new one each time.
                                        siteMat = FilledRegionMatCollectorSR.Cast<Material>().FirstOrDefault(m => m.Name == "Material para región relleno");
                                        if (siteMat == null)
                                        {
                                            siteMat = m_doc.GetElement(Material.Create(m_doc, "Material para región relleno")) as Material;
                                            siteMat.SurfacePatternId = allLay.First().Id;
                                            siteMat.SurfacePatternColor = new Autodesk.Revit.DB.Color(255, 255, 255);
                                        }
                                    }

                                    FilledRegionType frt;
                                    // A type whose name equals the material name is reused
                                    // unchanged; for example, a second run on a surface of
                                    // material "Grass" finds the type "Grass" made by the first
                                    // run and skips the styling below.
                                    if (elems.Count() > 0) { frt = elems.First() as FilledRegionType; } else
                                    {
                                        frt = finalsheet.Duplicate(siteMat.Name) as FilledRegionType;

                                        // A pattern id of -1 means the material has no surface
                                        // pattern, so the type gets the first alphabetical pattern
                                        // and the material's shading color instead.
                                        if ((siteMat.SurfacePatternId.IntegerValue == -1))
                                        {
                                            frt.FillPatternId = allLay.First().Id;
                                            frt.Color = siteMat.Color;
                                        }
                                        else
                                        {
                                            frt.FillPatternId = siteMat.SurfacePatternId;

                                            // A pure black pattern color (0, 0, 0) is replaced by
                                            // Color(0, 0, 1), so a type created here never ends up
                                            // exactly black.
                                            if ((siteMat.SurfacePatternColor.Red == 0) & (siteMat.SurfacePatternColor.Green == 0) & (siteMat.SurfacePatternColor.Blue == 0))
                                            {
                                                frt.Color = new Autodesk.Revit.DB.Color(0, 0, 1);
                                            }
                                            else
                                            {
                                                // frt Material element color
                                                frt.Color = siteMat.SurfacePatternColor;
                                            }
                                        }
                                    }

                                    // The region goes into the view captured before the
                                    // transaction, using the subregion's loops unchanged.
                                    FilledRegion fr = FilledRegion.Create(m_doc, frt.Id, idView, curveLoop);
                                    transSR.Commit();
                                }

                                continue;
                            }

                            msh = ts.get_Geometry(new Options()).First((GeometryObject a) => a is Mesh) as Mesh;
                            // Everything in this group is rolled back: point deletions and the
                            // isolation are discarded, and only the mesh edges read into curveList
                            // survive.
                            using (TransactionGroup TG = new TransactionGroup(m_doc))
                            {
                                using (Transaction trans = new Transaction(m_doc))
                                {
                                    try
                                    {
                                        // The order matters: group first, then the edit scope on
                                        // this surface, then the transaction inside the scope; the
                                        // transaction must commit before the scope does.
                                        TG.Start("Transaction");
                                        TopoEditScopeGr.Start(ts.Id);
                                        trans.Start("Transaction");

                                        m_doc.ActiveView.IsolateElementTemporary(ts.Id);
                                        // Deleting interior points leaves only boundary points, so
                                        // the retriangulated mesh spans the surface outline; a
                                        // failure here is ignored and the original points remain.
                                        try { ts.DeletePoints(ts.GetInteriorPoints()); } catch { }


                                        IList<XYZ> currentXYZ = ts.GetPoints();
                                        IList<XYZ> pointsRemoveList = new List<XYZ>();
                                        // Pairwise scan over all points: a point within 0.01 feet
                                        // of any other is marked, so both members of a close pair
                                        // are marked; for example, points 0.005 apart are both
                                        // deleted.
                                        for (int i = 0; i < currentXYZ.Count; i++)
                                        {
                                            for (int j = 0; j < currentXYZ.Count; j++)
                                            {
                                                if (i != j)
                                                {
                                                    if (currentXYZ[i].DistanceTo(currentXYZ[j]) <= 0.01)
                                                    {
                                                        pointsRemoveList.Add(currentXYZ[i]);
                                                    }
                                                }
                                            }
                                        }

                                        if (pointsRemoveList.Count > 0)
                                        { try { ts.DeletePoints(pointsRemoveList); } catch { } }



                                        // Passed to the edit scope's commit to process failures
                                        // raised by the point edits.
                                        FailurePreprocessor fa = new FailurePreprocessor();

                                        trans.Commit();
                                        TopoEditScopeGr.Commit(fa);

                                        // The mesh is read again after the commit, so it reflects
                                        // the reduced point set; each triangle contributes its
                                        // three edges as bound lines.
                                        msh = ts.get_Geometry(new Options()).First((GeometryObject a) => a is Mesh) as Mesh;
                                        for (int i = 0; i < msh.NumTriangles; i++)
                                        {
                                            curveList.Add(Line.CreateBound(msh.get_Triangle(i).get_Vertex(0), msh.get_Triangle(i).get_Vertex(1)));
                                            curveList.Add(Line.CreateBound(msh.get_Triangle(i).get_Vertex(1), msh.get_Triangle(i).get_Vertex(2)));
                                            curveList.Add(Line.CreateBound(msh.get_Triangle(i).get_Vertex(2), msh.get_Triangle(i).get_Vertex(0)));
                                        }

                                        // Any exception in this block is swallowed, leaving
                                        // curveList partly or fully empty, and the command
                                        // continues with whatever edges were collected.
                                        TG.RollBack();
                                    }
                                    catch
                                    {

                                    }
                                }
                            }

                            // An edge shared by two triangles appears once in each orientation, so
                            // both copies match each other and are marked; for two triangles
                            // sharing edge PQ, P→Q and Q→P are removed, leaving the four outer
                            // edges.
                            for (int i = 0; i < curveList.Count; i++)
                            {
                                for (int j = 0; j < curveList.Count; j++)
                                {
                                    if (i != j)
                                    {
                                        if ((curveList[i].GetEndPoint(0).IsAlmostEqualTo(curveList[j].GetEndPoint(0))) & (curveList[i].GetEndPoint(1).IsAlmostEqualTo(curveList[j].GetEndPoint(1))) ||
                                            (curveList[i].GetEndPoint(1).IsAlmostEqualTo(curveList[j].GetEndPoint(0))) & (curveList[i].GetEndPoint(0).IsAlmostEqualTo(curveList[j].GetEndPoint(1))) ||
                                            (curveList[i].GetEndPoint(0).IsAlmostEqualTo(curveList[j].GetEndPoint(1))) & (curveList[i].GetEndPoint(1).IsAlmostEqualTo(curveList[j].GetEndPoint(0))))
                                        {
                                            curveList2.Add(curveList[i]);
                                        }
                                    }
                                }
                            }

                            // Removing every marked edge leaves only edges that belong to a single
                            // triangle, which is the surface outline.
                            foreach (Curve element in curveList2)
                            {
                                curveList.Remove(element);
                            }

                            // This group is also rolled back, so the detail curves exist only long
                            // enough to be joined into loops.
                            using (TransactionGroup TG = new TransactionGroup(m_doc))
                            {
                                using (Transaction transh = new Transaction(m_doc, "Create Filled Region"))
                                {
                                    TG.Start("Transaction");
                                    transh.Start();

                                    foreach (Curve c in curveList)
                                    {
                                        // Endpoints are flattened to Z = 0, so all edges lie in
                                        // one horizontal plane; an edge whose flattened endpoints
                                        // coincide makes Line.CreateBound throw, and the outer
                                        // catch logs it.
                                        DetailCurve created = m_doc.Create.NewDetailCurve(m_doc.ActiveView,
                                            Line.CreateBound(new XYZ(c.GetEndPoint(0).X, c.GetEndPoint(0).Y, 0), new XYZ(c.GetEndPoint(1).X, c.GetEndPoint(1).Y, 0)));

                                        // The curve just created is recorded directly from the
                                        // creation call.
                                        Element test = created;

                                        // The collected ids drive both the temporary isolation and
                                        // the loop joining.
                                        idL.Add(test.Id);
                                    }

                                    m_doc.ActiveView.IsolateElementsTemporary(idL);

                                    // The curves must be committed before GetJoin.curveLoopsList
                                    // reads them from the document, and read before the rollback
                                    // deletes them.
                                    transh.Commit();

                                    // The returned loops are held in memory, outlive the rollback,
                                    // and become the boundary of the filled region.
                                    curveLoop = GetJoin.curveLoopsList(m_doc, idL);

                                    TG.RollBack();
                                }
                            }

                            // Same material lookup, deferred name query and type selection as the
                            // subregion branch, applied to the surface's own material.
                            Material surfaceMat = m_doc.GetElement(ts.MaterialId) as Material;
                            FilteredElementCollector FilledRegionMatCollector = new FilteredElementCollector(m_doc).OfClass(typeof(Material));

                            var elems2 = from Element elem in
                                         new FilteredElementCollector(m_doc).OfClass(typeof(FilledRegionType))
                                         where (elem.Name.Equals(surfaceMat.Name))
                                         select elem;
                            FilledRegionType finalsheet2 = (m_doc.GetElement(collector.First().Id)) as FilledRegionType;

                            List<FillPatternElement> allLay2 = (from f in new FilteredElementCollector(m_doc).OfClass(typeof(FillPatternElement)).OfType<FillPatternElement>()
                                                                orderby f.Name
                                                                select f).ToList<FillPatternElement>();
                            using (Transaction transfr = new Transaction(m_doc, "Create Filled Region"))
                            {
                                transfr.Start();

                                ElementId idMat2 = new ElementId(-1);
                                if (surfaceMat == null)
                                {
                                    surfaceMat = FilledRegionMatCollector.Cast<Material>().FirstOrDefault(m => m.Name == "Material para región relleno");
                                    if (surfaceMat == null)
                                    {
                                        surfaceMat = m_doc.GetElement(Material.Create(m_doc, "Material para región relleno")) as Material;
                                        surfaceMat.SurfacePatternId = allLay2.First().Id;
                                        surfaceMat.SurfacePatternColor = new Autodesk.Revit.DB.Color(255, 255, 255);
                                    }
                                }

                                FilledRegionType frt2;
                                if (elems2.Count() > 0) { frt2 = elems2.First() as FilledRegionType; } else
                                {
                                    frt2 = finalsheet2.Duplicate(surfaceMat.Name) as FilledRegionType;

                                    if ((surfaceMat.SurfacePatternId.IntegerValue == -1))
                                    {
                                        frt2.FillPatternId = allLay2.First().Id;
                                        frt2.Color = surfaceMat.Color;
                                    }
                                    else
                                    {
                                        frt2.FillPatternId = surfaceMat.SurfacePatternId;

                                        if ((surfaceMat.SurfacePatternColor.Red == 0) & (surfaceMat.SurfacePatternColor.Green == 0) & (surfaceMat.SurfacePatternColor.Blue == 0))
                                        {
                                            frt2.Color = new Autodesk.Revit.DB.Color(0, 0, 1);
                                        }
                                        else
                                        {
                                            // frt Material element color
                                            frt2.Color = surfaceMat.SurfacePatternColor;
                                        }
                                    }
                                }

                                // Creates the region from the joined loops inside its own
                                // transaction, which is the only change from this branch that
                                // stays in the document.
                                FilledRegion fr = FilledRegion.Create(m_doc, frt2.Id, idView, curveLoop);
                                transfr.Commit();
                            }
                        }

                        else if (el is Floor)
                        {
                            IList<CurveLoop> listCurve = new List<CurveLoop>();

                            Floor flr = el as Floor;

                            // An invalid id is the fallback when the floor has no layer material
                            // or the lookup throws; GetElement then returns null and the dedicated
                            // fill material is used.
                            ElementId boundsId = new ElementId(-1);

                            try
                            {
                                // Only the first material returned for the floor type is used for
                                // naming and styling.
                                boundsId = GetLayer.MaterialList(m_doc, flr.FloorType).First().Id;
                            }
                            catch (Exception)
                            {

                            }

                            var applicationFacade = IoCContainer.ApplicationFacade;
                            // Floor boundary loops come from the facade held by the IoC container,
                            // not from the floor's geometry here.
                            listCurve = applicationFacade.GetFloorBoundaries(flr);

                            // A floor that yields no loops creates nothing, and the loop moves on
                            // to the next selected element.
                            if (listCurve.Count > 0)
                            {
                                // If boundsId is still the invalid id, GetElement returns null and
                                // the fallback material below is used, with the deferred query
                                // matching its name.
                                Material surfaceMat = m_doc.GetElement(boundsId) as Material;
                                FilteredElementCollector FilledRegionMatCollectorF = new FilteredElementCollector(m_doc).OfClass(typeof(Material));
                                var elems = from Element elem in
                                            new FilteredElementCollector(m_doc).OfClass(typeof(FilledRegionType))
                                            where (elem.Name.Equals(surfaceMat.Name))
                                            select elem;
                                ElementId idView = m_doc.ActiveView.Id;
                                FilledRegionType finalsheet = (m_doc.GetElement(collector.First().Id)) as FilledRegionType;

                                List<FillPatternElement> allLay = (from f in new FilteredElementCollector(m_doc).OfClass(typeof(FillPatternElement)).OfType<FillPatternElement>()
                                                                   orderby f.Name
                                                                   select f).ToList<FillPatternElement>();
                                using (Transaction trans1 = new Transaction(m_doc, "Create Filled Region"))
                                {
                                    trans1.Start();

                                    ElementId idMat = new ElementId(-1);
                                    if (surfaceMat == null)
                                    {
                                        surfaceMat = FilledRegionMatCollectorF.Cast<Material>().FirstOrDefault(m => m.Name == "Material para región relleno");
                                        if (surfaceMat == null)
                                        {
                                            surfaceMat = m_doc.GetElement(Material.Create(m_doc, "Material para región relleno")) as Material;
                                            surfaceMat.SurfacePatternId = allLay.First().Id;
                                            surfaceMat.SurfacePatternColor = new Autodesk.Revit.DB.Color(255, 255, 255);
                                        }
                                    }

                                    FilledRegionType frt;
                                    if (elems.Count() > 0) { frt = elems.First() as FilledRegionType; } else
                                    {
                                        frt = finalsheet.Duplicate(surfaceMat.Name) as FilledRegionType;

                                        if ((surfaceMat.SurfacePatternId.IntegerValue == -1))
                                        {
                                            frt.FillPatternId = allLay.First().Id;
                                            frt.Color = surfaceMat.Color;
                                        }
                                        else
                                        {
                                            frt.FillPatternId = surfaceMat.SurfacePatternId;

                                            if ((surfaceMat.SurfacePatternColor.Red == 0) & (surfaceMat.SurfacePatternColor.Green == 0) & (surfaceMat.SurfacePatternColor.Blue == 0))
                                            {
                                                frt.Color = new Autodesk.Revit.DB.Color(0, 0, 1);
                                            }
                                            else
                                            {
                                                // frt Material element color
                                                frt.Color = surfaceMat.SurfacePatternColor;
                                            }
                                        }
                                    }

                                    FilledRegion fr = FilledRegion.Create(m_doc, frt.Id, idView, listCurve);
                                    trans1.Commit();
                                }

                                continue;
                            }
                        }
                        else
                        {
                            // Any element that is neither a topography surface nor a floor ends
                            // the whole command, though regions already committed for earlier
                            // elements remain.
                            TaskDialog.Show("AA. Cancelar seleccion", "Ninguna superficie Topográfica seleccionada");
                            return Result.Succeeded;
                        }
                    }

                    if (hasException)
                    {
                        messageazul += "\nHas encontrado un error, contacta con el admin.";
                    }
                }
                catch (Exception ex)
                {
                    // The log text combines the application's version number and build with the
                    // full exception text; execution then falls through to return Succeeded.
                    string text = "Archivo Revit " + app.VersionNumber.ToString() + " - Versión: " + app.VersionBuild.ToString() + ": Se ha producido un error.";
                    ErrorLogger.LogError("El Error", text + "\nAPP Message:\n\n", ex.ToString(), true);
                }
            }
            else
            {
                TaskDialog.Show("AA. Cancelar seleccion", "Esta aplicación solo puede ser ejecutada desde 'Planos de planta' o 'Planos de techo'.");
                return Result.Succeeded;
            }

            return Result.Succeeded;
        }
    }
}
