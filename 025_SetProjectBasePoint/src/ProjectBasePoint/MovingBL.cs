/*
 * Shifts a Revit model vertically by a given elevation and reports the elements whose bounding
 * boxes did not move by that amount. MoveElements runs the steps in separate transactions: unpin
 * the collected elements, move them, record each MovingElement's new bounding box, move elevation
 * markers and viewer, floor plan, rendering and text note elements, then re-pin what it unpinned.
 * Building pads are moved opposite to everything else. The position check relies on old minimum Z
 * values already stored in each MovingElement and must run after the main move.
 * ShowWrongElementsMessage turns that result into a failure message, and the host-chain helpers
 * gather hosted element ids by walking up Host links.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using SetProjectBasePoint.Common;
using SetProjectBasePoint.Handlers;
using SetProjectBasePoint.SelectionFilters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SetProjectBasePoint.ProjectBasePoint
{
    public static partial class MovingBL
    {
        /// <summary>
        /// Returns the MovingElements whose minimum Z did not change by exactly elev. elev becomes
        /// the Z of a translation vector, so a negative value moves the model down.
        /// </summary>
        public static MovingElement[] MoveElements(Document doc, double elev)
        {
            // Only ids recorded here are pinned again at the end, so elements that were already
            // unpinned stay unpinned.
            List<ElementId> pinnedElements = new List<ElementId>();
            List<MovingElement> movingElements = GetElementsByFilters(doc, out ElementId[] eltsForMoving, out ElementId[] buildingPads);
            MovingElement[] wrongElements = null;
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Unpinning all elements.");
                int i = 0;
                Element[] elements = eltsForMoving.Select(x => doc.GetElement(x)).ToArray();
                doc.Regenerate();
                for(; i < elements.Length; ++i)
                {
                    Element elt = elements[i];
                    // An element whose Pinned flag throws is skipped rather than aborting the
                    // transaction; it is not recorded, so it is not re-pinned later.
                    try
                    {
                        if (elt.Pinned)
                        {
                            elt.Pinned = false;
                            pinnedElements.Add(elt.Id);
                        }
                    }
                    catch (Exception e) { }
                }
                transaction.Commit();
            }
            // Example: elev = 10 gives (0, 0, 10); every later move uses this same vector.
            XYZ transV = new XYZ(0, 0, elev);
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Moving elements.");
                // Building pads get -transV and the other collected elements get +transV inside
                // this one transaction.
                MoveElementsOperation(doc, transV, buildingPads, eltsForMoving);
                transaction.Commit();
            }
            // Runs after the move has been committed, so the bounding boxes it reads are the moved
            // ones.
            UpdateElementsBoundingBoxes(doc, movingElements);
            // CheckWhichElementsIsWrongPositioned has to be checked after updating of bounding boxes
            wrongElements = CheckWhichElementsIsWrongPositioned(movingElements, transV);
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Moving annotation elements.");
                MoveViewers(doc, transV);
                transaction.Commit();
            }
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Moving model elements.");
                MoveFloorPlanElements(doc, transV);
                transaction.Commit();
            }
            using(Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Pinning again elements.");
                // Each recorded id is re-pinned on its own; an id that no longer resolves or
                // cannot be pinned is skipped by the catch.
                doc.Regenerate();
                foreach(var item in pinnedElements)
                {
                    try
                    {
                        doc.GetElement(item).Pinned = true;
                    }
                    catch (Exception e) { continue; }
                }
                transaction.Commit();
            }
            return wrongElements;
        }

        /// <summary>
        /// Example: transV.Z = 10, old min Z = -2, new min Z = 8 gives a delta of 10, so the
        /// element is not returned; a new min Z of 7.5 would return it. Elements with either min Z
        /// equal to -10 are never reported.
        /// </summary>
        private static MovingElement[] CheckWhichElementsIsWrongPositioned(List<MovingElement> movingElements, XYZ transV)
        {
            MovingElement[] result = null;
            result = movingElements
                .Where(x => x.BoundingBoxMinZNew != -10 && x.BoundingBoxMinZOld != -10)
                .Where(x => x.BoundingBoxDelta != (double)transV.Z.RoundDown(6))
                .ToArray();
            return result;
        }

        /// <summary>
        /// Passing null as the view gives the element's model bounding box. Skipped entries keep
        /// their previous BoundingBoxMinZNew and BoundingBoxDelta.
        /// </summary>
        private static void UpdateElementsBoundingBoxes(Document doc, List<MovingElement> movingElements)
        {
            foreach (var movEl in movingElements)
            {
                bool valid = !(movEl is null);
                if (valid)
                {
                    Element elt = null;
                    elt = doc.GetElement(movEl.Id);
                    valid = !(elt is null);
                    if (!valid)
                    {
                        continue;
                    }
                    BoundingBoxXYZ bb = null;
                    bb = elt.get_BoundingBox(null);
                    valid = !(bb is null);
                    if (!valid)
                    {
                        continue;
                    }
                    // The bounding box is read again here instead of reusing bb.
                    movEl.BoundingBoxMinZNew = elt.get_BoundingBox(null).Min.Z;
                    movEl.BoundingBoxDelta = (double)(movEl.BoundingBoxMinZNew - movEl.BoundingBoxMinZOld).RoundDown(6);
                }
            }
        }

        /// <summary>
        /// Pads are moved through Location.Move by -transV, while the other ids are moved together
        /// by +transV.
        /// </summary>
        private static void MoveElementsOperation(Document doc, XYZ transV, ElementId[] buildingPads, ElementId[] eltsForMoving)
        {
            ElementId[] buildingPadsL = buildingPads;
            doc.Regenerate();
            for (int i = 0; i < buildingPadsL.Length; ++i)
            {
                ElementId bPad = buildingPads[i];
                BuildingPad buildingPad = doc.GetElement(bPad) as BuildingPad;
                buildingPad.Location.Move(-transV);
            }
            // With no other ids, only the pads are moved.
            if (!eltsForMoving.Any()) return;
            // Only ids that still resolve to an element are passed on, sorted by their string
            // form, so "10" sorts before "9".
            ElementId[] dependentElements = eltsForMoving
                .Where(x => !(doc.GetElement(x) is null))
                .OrderBy(x => x.ToString())
                .ToArray();
            ElementTransformUtils.MoveElements(doc, dependentElements, transV);
        }

        /// <summary>
        /// Curve ids arrive as plain ints. A failure on one curve is caught so the remaining curves
        /// are still processed.
        /// </summary>
        private static void MoveSlabContours(Document doc, int[] modelLines, double elev)
        {
            foreach (var line in modelLines)
            {
                try
                {
                    ModelCurve curve = doc.GetElement(new ElementId(line)) as ModelCurve;
                    SetElevation(curve, elev);
                }
                #region Catch
                catch (Exception e) { }
                #endregion
            }
        }

        /// <summary>
        /// This method sets curve sketch plane elevation
        /// </summary>
        /// <param name="curve">Model curve for setting</param>
        /// <param name="neededElevation">Needed elevation</param>
        private static void SetElevation(ModelCurve curve, double neededElevation)
        {
            Document doc = curve.Document;
            //При операциях с линиями перекрытий необходимо создавать новую плоскость эскиза на необходимом уровне.
            Plane curvePlane = curve.SketchPlane.GetPlane();
            XYZ transM = new XYZ(0, 0, neededElevation);
            // The new origin is the old origin lowered by neededElevation, e.g. origin Z = 5 and
            // neededElevation = 2 gives Z = 3. The normal is always BasisZ, so the new sketch
            // plane is horizontal whatever the old plane was.
            Plane newPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, curvePlane.Origin- transM);
            curve.SketchPlane = SketchPlane.Create(doc, newPlane);
        }

        private static void MoveViewers(Document doc, XYZ transV)
        {
            // Collects every non-type element once; elevation markers and elements in the Viewers
            // category are then picked from it.
            Autodesk.Revit.DB.Element[] elements = new FilteredElementCollector(doc).WhereElementIsNotElementType().ToArray();
            ElementId[] viewportIds = elements
                .OfType<ElevationMarker>()
                .Select(x=>x.Id)
                .ToArray();
            ElementId[] titleBLockElements = elements
                .OfType<Element>()
                .Where(x=>x.Category != null)
                .Where(x=>x.Category.Id == new ElementId(BuiltInCategory.OST_Viewers))
                .Select(x=>x.Id).ToArray();
            ElementId[] elementsMovingIds = viewportIds.Concat(titleBLockElements).ToArray();
            // An empty set returns early, so MoveElements is not called with no ids.
            if (!elementsMovingIds.Any())
            {
                return;
            }
            // Ids that no longer resolve are dropped just before the move.
            ElementTransformUtils.MoveElements(doc, elementsMovingIds.Where(x => !(doc.GetElement(x) is null)).ToArray(), transV);
        }

        private static void MoveFloorPlanElements(Document doc, XYZ transV)
        {
            Element[] elements = new FilteredElementCollector(doc).WhereElementIsNotElementType().ToArray();
            // Picks elements with no category whose type is a ViewFamilyType of the FloorPlan
            // family; the enum values are compared as ints.
            ElementId[] viewportIds = elements
                .OfType<Element>()
                .Where(x=>x.Category == null)
                .Where(x=>x.GetTypeId() != null)
                .Where(x=>doc.GetElement(x.GetTypeId()) is ViewFamilyType)
                .Where(x=>(int)((ViewFamilyType)doc.GetElement(x.GetTypeId())).ViewFamily==(int)ViewFamily.FloorPlan)
                .Select(x=>x.Id)
                .ToArray();
            // Same test for the Rendering view family, but without the null-category condition.
            ElementId[] titleBLockElements = elements
                .OfType<Element>()
                .Where(x=>x.GetTypeId() != null)
                .Where(x=>doc.GetElement(x.GetTypeId()) is ViewFamilyType)
                .Where(x=>(int)((ViewFamilyType)doc.GetElement(x.GetTypeId())).ViewFamily==(int)ViewFamily.Rendering)
                .Select(x=>x.Id).ToArray();
            // Text notes are matched by category id.
            ElementId[] groupedTextNotes = elements
                .OfType<Element>()
                .Where(x=>x.Category != null)
                .Where(x=>x.Category.Id == new ElementId(BuiltInCategory.OST_TextNotes))
                .Select(x=>x.Id).ToArray();
            ElementId[] elementIdsForMoving = viewportIds.Concat(titleBLockElements).Concat(groupedTextNotes).ToArray();
            if (!elementIdsForMoving.Any())
            {
                return;
            }
            // All three groups are moved together by the same vector as the model.
            ElementTransformUtils.MoveElements(doc, elementIdsForMoving.Where(x => !(doc.GetElement(x) is null)).ToArray(), transV);
        }

        /// <summary>
        /// For each surface, walks up its Host chain: every surface that has a host is added, and
        /// the walk moves to the host only while that host is itself a DividedSurface.
        /// </summary>
        private static ElementId[] DividedSurfacesToDeleteBecauseOfHostExisting(Document doc, DividedSurface[] dividedSurfacesWithHosts)
        {
            List<ElementId> ids = new List<ElementId>();
            DividedSurface[] dividedSurfacesWithHostsL = dividedSurfacesWithHosts;
            for (int i = 0; i < dividedSurfacesWithHostsL.Length; ++i)
            {
                DividedSurface surface = dividedSurfacesWithHosts[i];
                bool finded = true;
                DividedSurface surfaceForRemoving = surface;
                while (finded)
                {
                    if(surfaceForRemoving.Host is null)
                    {
                        finded = false;
                        continue;
                    }
                    // Example: A is hosted by DividedSurface B, and B is hosted by a
                    // non-DividedSurface element: A and B are added, then the cast yields null and
                    // the walk stops. Overlapping chains add the same id more than once.
                    ids.Add(surfaceForRemoving.Id);
                    try
                    {
                        surfaceForRemoving = surfaceForRemoving.Host as DividedSurface;
                    }
                    catch (Exception e)
                    {
                        finded = false;
                        continue;
                    }
                    if(!(surfaceForRemoving is null))
                    {
                        continue;
                    }
                    finded = false;
                }
            }
            return ids.ToArray();
        }

        /// <summary>
        /// Same host-chain walk as for divided surfaces, following hosts only while they are
        /// Openings.
        /// </summary>
        private static ElementId[] OpeningsToDeleteBecauseOfHostExisting(Document doc, Opening[] openingsWithHosts)
        {
            List<ElementId> ids = new List<ElementId>();
            Opening[] openingsWithHostsL = openingsWithHosts;
            for (int i = 0; i < openingsWithHostsL.Length; ++i)
            {
                Opening surface = openingsWithHosts[i];
                bool finded = true;
                Opening surfaceForRemoving = surface;
                while (finded)
                {
                    if (surfaceForRemoving.Host is null)
                    {
                        finded = false;
                        continue;
                    }
                    // Every opening that has a host is added, including intermediate ones along
                    // the chain.
                    ids.Add(surfaceForRemoving.Id);
                    try
                    {
                        surfaceForRemoving = surfaceForRemoving.Host as Opening;
                    }
                    catch (Exception e)
                    {
                        finded = false;
                        continue;
                    }
                    if (!(surfaceForRemoving is null))
                    {
                        continue;
                    }
                    finded = false;
                }
            }
            return ids.ToArray();
        }

        /// <summary>
        /// Same host-chain walk, following hosts only while they are FamilyInstances.
        /// </summary>
        private static ElementId[] FamsToDeleteBecauseOfHostExisting(Document doc, FamilyInstance[] famsWithHosts)
        {
            List<ElementId> ids = new List<ElementId>();
            FamilyInstance[] famsWithHostsL = famsWithHosts;
            for (int i = 0; i < famsWithHostsL.Length; ++i)
            {
                FamilyInstance surface = famsWithHosts[i];
                bool finded = true;
                FamilyInstance surfaceForRemoving = surface;
                while (finded)
                {
                    if (surfaceForRemoving.Host is null)
                    {
                        finded = false;
                        continue;
                    }
                    // A hosted instance is added before its host is checked, so the last element
                    // added is the one whose host is not a FamilyInstance.
                    ids.Add(surfaceForRemoving.Id);
                    try
                    {
                        surfaceForRemoving = surfaceForRemoving.Host as FamilyInstance;
                    }
                    catch (Exception e)
                    {
                        finded = false;
                        continue;
                    }
                    if (!(surfaceForRemoving is null))
                    {
                        continue;
                    }
                    finded = false;
                }
            }
            return ids.ToArray();
        }

        public static void ShowWrongElementsMessage(Document doc, MovingElement[] wrongElements)
        {
            // 1 - Checking elements for null
            bool valid = !(wrongElements is null);
            if (!valid)
            {
                return;
            }

            // An empty array also ends here without starting a transaction.
            if (!wrongElements.Any())
            {
                return;
            }
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Showing wrong elements");
                // Keeps only ids that are not InvalidElementId and still resolve to a valid
                // element in the document.
                System.Collections.Generic.List<ElementId> wrongIds = wrongElements
                    .Where(x => x.Id != Autodesk.Revit.DB.ElementId.InvalidElementId)
                    .Select(x=>x.Id)
                    .Where(x => !(doc.GetElement(x) is null))
                    .Select(x => doc.GetElement(x))
                    .Where(x => x.IsValidObject)
                    .Where(x => !(x.Id is null))
                    .Select(x => x.Id)
                    .ToList();
                // 3 - Opening dialog
                #region Headers
                FailureMessages.CreateShowWrongElementsMessage(doc, wrongIds);
                #endregion
                // The message is created inside this transaction, which is committed after it.
                transaction.Commit();
            }
        }
    }
}
