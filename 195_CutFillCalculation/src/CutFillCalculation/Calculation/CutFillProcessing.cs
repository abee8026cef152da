/*
 * Computes earthwork cut and fill volumes between a new toposolid and the one existing toposolid
 * that compares against it. The constructor opens a sub-transaction, finds the existing toposolid,
 * builds a temporary toposolid type, then runs EarthworkCalculation, which fills CutValue,
 * FillValue and NetCuttFill or sets ResultCalculation to false with an ErrorDescription. Every
 * model change made on the way (new type, type swaps, copies, deletions) is rolled back at the
 * end, so only the computed numbers remain. Boolean operations go through
 * GetBooleanOperationVolume, which falls back to CGAL polyhedron booleans when the Revit boolean
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using CGALDotNet;
using CGALDotNet.Polyhedra;
using CGALDotNet.Processing;
using CutFillCalculation.Entities;
using HostObjAttributes = Autodesk.Revit.DB.HostObjAttributes;

namespace CutFillCalculation.Calculation
{
    /// <summary>
    /// Cut Fill Processing
    /// </summary>
    public partial class CutFillProcessing
    {
        /// <summary>
        /// Document of the new toposolid. Every collector, type lookup, copy and delete in this
        /// class runs against it.
        /// </summary>
        private Document _doc;

        /// <summary>
        /// Flag to determine success
        /// </summary>
        public bool ResultCalculation = true;

        /// <summary>
        /// Error description
        /// </summary>
        public string ErrorDescription = string.Empty;

        /// <summary>
        /// Computing variable toposolid
        /// </summary>
        private static ToposolidType _variableToposolidType;

        /// <summary>
        /// Founded existing toposolid element
        /// </summary>
        public Toposolid ExistingTopoElement;

        /// <summary>
        /// Cut value
        /// </summary>
        public double CutValue;
        
        /// <summary>
        /// Fill value
        /// </summary>
        public double FillValue;
        
        /// <summary>
        /// Net cut fill value
        /// </summary>
        public double NetCuttFill;

        /// <summary>
        /// Cut fill calculation for the toposolid
        /// </summary>
        /// <param name="newToposolid">New toposolid element</param>
        public CutFillProcessing(Toposolid newToposolid)
        {
            // The caller must already have a transaction open on this document, because Revit only
            // lets a SubTransaction start inside one.
            _doc = newToposolid.Document;

            // The warning suppressor stays attached for the whole calculation and is detached on
            // both the early-return path and the normal path. Without this, type swaps and
            // geometry edits could raise warnings during the run.
            _doc.Application.FailuresProcessing += FailureWarningSuppressor.SuppressInaccurateWarnings;

            // All changes made below are temporary. The sub-transaction is rolled back on both
            // exits, so the new type, the type swaps, the copied toposolid and the deleted cutouts
            // never stay in the model.
            using (SubTransaction newSubtransaction = new SubTransaction(_doc))
            {
                newSubtransaction.Start();
                // ErrorDescription is written directly as the out argument. It therefore holds the
                // lookup's message even when a toposolid is found, where that message is empty.
                ExistingTopoElement = FindExistingTopoElement(newToposolid, out ErrorDescription);

                // A null result covers three failures: the comparison parameter is missing, no
                // candidate matches, or more than one candidate matches. ErrorDescription already
                // says which one it was.
                if (ExistingTopoElement == null)
                {
                    ResultCalculation = false;

                    _doc.Application.FailuresProcessing -= FailureWarningSuppressor.SuppressInaccurateWarnings;
                    newSubtransaction.RollBack();
                    return;
                }

                // The type is kept in a static field, so every instance shares it and each new
                // calculation overwrites it. EarthworkCalculation must run after this line,
                // because SetVariableMaterial and the type swaps read that field.
                _variableToposolidType = CreateVariableToposolidType();
                EarthworkCalculation(newToposolid, ExistingTopoElement);

                // The results live in the public fields set by EarthworkCalculation. Rolling back
                // discards only the model edits, not those numbers.
                newSubtransaction.RollBack();
            }

            _doc.Application.FailuresProcessing -= FailureWarningSuppressor.SuppressInaccurateWarnings;
        }

        /// <summary>
        /// Creates a variable toposolid type.
        /// </summary>
        /// <returns>
        /// A toposolid type.
        /// </returns>
        private ToposolidType CreateVariableToposolidType()
        {
            // Duplicates the first ToposolidType the collector returns, so the document must
            // contain at least one such type. Appending a new GUID to the name keeps it unique
            // across repeated runs.
            ToposolidType newToposolidType =new FilteredElementCollector(_doc).OfClass(typeof(ToposolidType)).Cast<ToposolidType>().FirstOrDefault().Duplicate(VariableTypeSettings.VariableTypeMark + Guid.NewGuid().ToString()) as ToposolidType;

            // A single structural layer with no material. Its thickness is a tenth of the
            // elevation limit, which makes the solid deep enough to reach down to the align
            // elevation before CutSolid trims it.
            CompoundStructureLayer newCompoundStructureLayer =
                new CompoundStructureLayer
                {
                    Width = UnitConstants.ElevationLimitFeet / 10d,
                    MaterialId = ElementId.InvalidElementId,
                    Function = MaterialFunctionAssignment.Structure
                };
            // Builds the compound structure from that one layer. The steps below then configure it
            // before it is applied to the type.
            CompoundStructure newCompoundStructure = CompoundStructure.CreateSimpleCompoundStructure(new List<CompoundStructureLayer>() { newCompoundStructureLayer });
            // With a structural material index of -1 no layer is marked structural. A variable
            // layer index of 0 makes the only layer the variable one, so this type reports
            // HasVariableLayer as true.
            newCompoundStructure.StructuralMaterialIndex = -1;
            newCompoundStructure.VariableLayerIndex = 0;
            newCompoundStructure.EndCap = EndCapCondition.BothCapped;
            // Sets the layer width a second time after the structure is built, so the layer keeps
            // the intended thickness once the structure is created.
            newCompoundStructure.SetLayerWidth(0, UnitConstants.ElevationLimitFeet / 10d);
            // The new structure only affects toposolids after their type is switched to this one,
            // which happens in SetVariableMaterial and in EarthworkCalculation.
            newToposolidType.SetCompoundStructure(newCompoundStructure);
            return newToposolidType;
        }

        /// <summary>
        /// Finds the existing topo element described by newToposolid.
        /// </summary>
        /// <param name="newToposolid">The new toposolid.</param>
        /// <param name="errorDescription">[out] Information describing the error.</param>
        /// <returns>
        /// A Toposolid.
        /// </returns>
        public static Toposolid FindExistingTopoElement(Toposolid newToposolid, out string errorDescription)
        {
            // Cleared first so callers see an empty string on success. It is overwritten with a
            // specific message on each failure path, including the catch block.
            errorDescription = string.Empty;
            try
            {
                //Если параметра нет, значит плагин не работает
                if (newToposolid.get_Parameter(BuiltInParameter.HOST_COMPARISON_AREAS_ID) == null)
                {
                    // Without this built-in parameter there is nothing to match existing
                    // toposolids against, so the search stops here.
                    errorDescription = ErrorDescriptionHolder.NoContrastParameterCodeException;
                    return null;
                }

                //Находим все топографии в модели
                List<Toposolid> intersectedTopos = new FilteredElementCollector(newToposolid.Document).WherePasses(new ElementClassFilter(typeof(Toposolid))).Where(x =>
                {
                    // Keeps only the toposolids whose comparison parameter points at the new
                    // toposolid's id. Elements without the parameter give null and are skipped by
                    // the null-conditional comparison.
                    return x.get_Parameter(BuiltInParameter.HOST_COMPARISON_AREAS_ID)?.AsElementId() == newToposolid.Id;
                }).Cast<Toposolid>().ToList();

                // Tessellates every curve of the new toposolid's profiles and flattens each point
                // to Z = 0. Only plan position matters, because each point is later probed with a
                // vertical line.
                List<XYZ> pointsOfIntersection =  newToposolid.GetBigProfiles()
                    .SelectMany(x => x.SelectMany(c => c.Tessellate())).Select(x =>
                    {
                        return new XYZ(x.X, x.Y, 0);
                    }).ToList();


                // Removes points with exactly the same coordinates. Profile curves that share an
                // end point would otherwise be tested twice. Points that differ only by rounding
                // are all kept.
                pointsOfIntersection =pointsOfIntersection.GroupBy(x => new { x.X, x.Y, x.Z }).Select(x=>x.First()).ToList();

                // A candidate matches only if every flattened point lies over its solid. If no
                // points were produced, the count 0 equals 0 and every candidate matches.
                List<Toposolid> matchingElements = intersectedTopos
                    .Where(x =>
                    {
                        //Находим габарит топографии в поиске существующих
                        BoundingBoxXYZ bbox = x.get_BoundingBox(null);
                        // The probe line runs from one unit below to one unit above the
                        // candidate's box. It therefore crosses the whole solid whatever the
                        // point's original elevation was.
                        double elevationDown = bbox.Min.Z - 1;
                        double elevationUp = bbox.Max.Z + 1;
                        // Only the first solid of the candidate is tested. Parts held in other
                        // solids are not considered.
                        Solid existingTopoSolid = x.GetSolids(null).First();
                        int foundPointCount = 0;
                        foreach (XYZ point in pointsOfIntersection)
                        {
                            // First test: the vertical line at the exact point has at least one
                            // segment inside the solid.
                            Line intersectLine = Line.CreateBound(point.WithZ(elevationDown), point.WithZ(elevationUp));
                            // CurveSegmentsInside returns only the parts of the line inside the
                            // solid, so an empty result means the line misses or only touches it.
                            if (existingTopoSolid.IntersectWithCurve(intersectLine,
                                    new SolidCurveIntersectionOptions()
                                        {ResultType = SolidCurveIntersectionMode.CurveSegmentsInside}).Any())
                            {
                                foundPointCount++;
                                continue;
                            }

                            // Second test: the line meets at least one face, which counts points
                            // lying exactly on the boundary.
                            bool isLineInsideFace = false;
                            foreach (var face in existingTopoSolid.Faces)
                            {
                                if (!((Face)face).Intersect(intersectLine).Equals(SetComparisonResult.Disjoint))
                                {
                                    isLineInsideFace = true;
                                    break;
                                }
                            }

                            if (isLineInsideFace)
                            {
                                foundPointCount++;
                                continue;
                            }

                            //Отступ от точки пересечения
                            double offsetFoot = 0.03280839895013123;
                            //Количество проверечных точек пересечения
                            int checkIntersectCount = 4;
                            //Шаг для вычисления первой точки
                            double stepDouble = Math.PI * 2 / checkIntersectCount;

                            // Third test: four probes around the point at 0, 90, 180 and 270
                            // degrees. The step is 2π / 4 = π/2, so the Y axis is rotated to
                            // (0,1), (-1,0), (0,-1) and (1,0). A point counts as found once any
                            // one probe passes.
                            for (int i = 0; i < checkIntersectCount; i++)
                            {
                                var vector1 = Transform.CreateRotationAtPoint(XYZ.BasisZ, stepDouble * i, point)
                                    .OfVector(new XYZ(0, 1, 0)).Normalize();
                                // Each probe point sits offsetFoot away from the original point in
                                // plan. This catches points that sit exactly on an edge where both
                                // earlier tests can fail.
                                XYZ pointByNormal = point + (vector1 * offsetFoot);
                                intersectLine = Line.CreateBound(pointByNormal.WithZ(elevationDown), pointByNormal.WithZ(elevationUp));
                                if (existingTopoSolid.IntersectWithCurve(intersectLine,
                                        new SolidCurveIntersectionOptions()
                                            {ResultType = SolidCurveIntersectionMode.CurveSegmentsInside}).Any())
                                {
                                    foundPointCount++;
                                    break;
                                }
                            }
                        }
                        
                        // Requires all points to be found. For example, with 40 points and 39
                        // found, the candidate is rejected.
                        return foundPointCount.Equals(pointsOfIntersection.Count);
                    }).ToList();
                // No candidate covers the whole footprint of the new toposolid.
                if (!matchingElements.Any())
                {
                    errorDescription = ErrorDescriptionHolder.IntersectedTopoElementsNotFoundException;
                    return null;
                }

                // Exactly one match is required. With two or more overlapping existing toposolids
                // the result would be ambiguous, so the count error is reported instead.
                if (matchingElements.Count.Equals(1))
                    return matchingElements.First();

                errorDescription = ErrorDescriptionHolder.IntersectedTopoElementsCountException;
                return null;
            }
            catch (Exception e)
            {
                // The full exception text becomes the error description and the method returns
                // null instead of throwing.
                errorDescription = e.ToString();
                return null;
            }
        }

        /// <summary>
        /// Check intersection existingToposolid with offset
        /// </summary>
        /// <param name="searchPoint">Intersection point</param>
        /// <param name="bbox">Existing toposolid bounding box</param>
        /// <param name="offset">Search offset</param>
        private static bool FlatPointInBoundingBox(XYZ searchPoint, BoundingBoxXYZ bbox, double offset)
        {
            // Widens the box by offset on each side in X and Y only. Z is ignored because the test
            // is done in plan.
            bbox.Min -= new XYZ(offset, offset, 0);
            bbox.Max += new XYZ(offset, offset, 0);

            // The four corners at Z = 0 in order around the rectangle, which is the polygon handed
            // to the containment test.
            List<XYZ> pointsList = new List<XYZ>()
            {
                bbox.Min.WithZ(0),
                new XYZ(bbox.Min.X, bbox.Max.Y, 0),
                bbox.Max.WithZ(0),
                new XYZ(bbox.Max.X, bbox.Min.Y, 0)
            };

            return PolygonContainment.IsInsidePoints(searchPoint, pointsList);
        }

        /// <summary>
        /// Sets variable material
        /// </summary>
        /// <param name="existingToposolid">Previous toposolid</param>
        private void SetVariableMaterial(Toposolid existingToposolid)
        {
            // Switches the existing toposolid to the temporary variable-layer type. That type's
            // thickness decides what its solid looks like for the split below.
            existingToposolid.ChangeTypeId(_variableToposolidType.Id);
        }

        /// <summary>
        /// Makes a split solid of the toposolid by align elevation.
        /// </summary>
        /// <param name="toposolid">The toposolid.</param>
        /// <param name="alignElevation">The align elevation.</param>
        /// <returns>
        /// The split toposolid by align elevation.
        /// </returns>
        private Solid SplitToposolidByAlignElevation(Toposolid toposolid, double alignElevation)
        {
            // Uses only the first solid of the toposolid. The cut at the align elevation then
            // gives the geometry that the earthwork box is differenced against.
            Solid existingSolid = toposolid.GetSolids(null).First();

            return existingSolid.CutSolid(alignElevation);
        }

        /// <summary>
        /// Earthworks the calculation
        /// </summary>
        /// <param name="newToposolid">NewToposolid</param>
        /// <param name="existingToposolid">ExistingToposolid</param>
        private void EarthworkCalculation(Toposolid newToposolid, Toposolid existingToposolid)
        {
            // Must run before SetVariableMaterial. It reads the existing toposolid's top faces and
            // its original type's width before the type is swapped.
            double alignElevation = GetAlignElevation(newToposolid, existingToposolid);

            // The existing toposolid now uses the temporary thick type, so its solid reaches below
            // the align elevation and can be trimmed there.
            SetVariableMaterial(existingToposolid);

            // Despite the variable name, this is the existing toposolid's solid trimmed at the
            // align elevation. It is subtracted from the earthwork box further down.
            Solid newToposolidGeometry = SplitToposolidByAlignElevation(existingToposolid, alignElevation);

            // Inserts, openings and cutting solids on the new toposolid decide which of the three
            // branches below builds the new ground geometry.
            List<Element> cutoutElements = GetCutoutElements(newToposolid);

            List<Solid> croppedNewToposolidGeometry = new List<Solid>();

            // Tells whether the new toposolid's original type has a variable layer. It is read
            // before any type swap on the new toposolid.
            bool isRevitToposolidType = (_doc.GetElement(newToposolid.GetTypeId()) as ToposolidType).HasVariableLayer();

            // Case 1, no cutouts: the new toposolid takes the thick temporary type and its solid
            // is trimmed at the align elevation, giving one solid for the fill test.
            if (!cutoutElements.Any())
            {
                newToposolid.ChangeTypeId(_variableToposolidType.Id);
                // Cutting can yield null, in which case no geometry is added.
                Solid solid = newToposolid.GetSolids(null).First().CutSolid(alignElevation);

                if (solid != null)
                {
                    croppedNewToposolidGeometry.Add(solid);
                }
            }
            else if (isRevitToposolidType)
            {
                // Case 2, cutouts on a variable-layer type: the solid is cloned as is, keeping its
                // openings, and its gap down to the align elevation is filled separately.
                Solid solid = SolidUtils.Clone(newToposolid.GetSolids(null).First());
                croppedNewToposolidGeometry.Add(solid);

                // The loops of the lowest planar face of the cloned solid outline its underside,
                // including any holes left by cutouts.
                List<CurveLoop> loops = croppedNewToposolidGeometry.Last().Faces.Cast<Face>()
                    .Where(x => x is PlanarFace).Cast<PlanarFace>().OrderBy(x => x.Origin.Z)
                    .First().GetEdgesAsCurveLoops().ToList();

                // Gap between that underside and the align elevation. For example, underside at 98
                // and align at 95 gives 3, which is extruded downward.
                double offset = loops.First().GetPlane().Origin.Z - alignElevation;

                // Zero or negative means the underside already reaches the align elevation, so
                // nothing is added.
                if (offset > 0)
                {
                    try
                    {
                        // If the extrusion fails, only the cloned solid is used for this case.
                        Solid newSolid = GeometryCreationUtilities.CreateExtrusionGeometry(
                            loops,
                            XYZ.BasisZ.Negate(),
                            offset);
                        croppedNewToposolidGeometry.Add(newSolid);
                    }
                    catch (Exception)
                    {
                        // ignore
                    }
                }
            }
            else
            {
                // Case 3, cutouts on a fixed-thickness type: the solid is cloned and a lowered
                // copy of the element stands in for the ground beneath it.
                Solid solid = SolidUtils.Clone(newToposolid.GetSolids(null).First());
                croppedNewToposolidGeometry.Add(solid);
                // Total width of the new toposolid's own type, used as the downward shift for the
                // copy.
                double withdrawalOffset = (_doc.GetElement(newToposolid.GetTypeId()) as ToposolidType).GetCompoundStructure().GetWidth();
                // The copy is a real element inside the sub-transaction, so it is rolled back with
                // everything else.
                Toposolid extrudedNewToposolid = _doc.GetElement(
                        ElementTransformUtils.CopyElement(_doc, newToposolid.Id, XYZ.BasisZ.Negate() * withdrawalOffset)
                           .First()) as
                    Toposolid;
                // The copy's cutouts are deleted so that the copy is solid. Failures during the
                // delete are ignored.
                List<Element> cutoutExtrudedElements = GetCutoutElements(extrudedNewToposolid);
                if (cutoutExtrudedElements.Any())
                {
                    try
                    {
                        _doc.Delete(cutoutExtrudedElements.Select(x => x.Id).ToList());
                    }
                    catch
                    {
                        // ignored
                    }
                }
                // The copy takes the thick temporary type, so its solid reaches down past the
                // align elevation.
                extrudedNewToposolid.ChangeTypeId(_variableToposolidType.Id);

                Solid extrudedSolid = SolidUtils.Clone(extrudedNewToposolid.GetSolids(null).First());
                // Trims the copy at the align elevation. A null result means nothing is added for
                // the copy.
                extrudedSolid = extrudedSolid.CutSolid(alignElevation);

                if (extrudedSolid != null)
                {
                    try
                    {
                        // If no loops are found, or the difference fails, the trimmed copy is kept
                        // unchanged.
                        List<CurveLoop> loops = newToposolid.ExtractCurveLoops();
                        if (loops.Any())
                        {
                            // The prism spans from one unit below to one unit above the trimmed
                            // copy's transformed box, so it cuts through the copy completely.
                            BoundingBoxXYZ newBox = extrudedSolid.GetBoundingBox();
                            double minZ = newBox.Transform.OfPoint(newBox.Min).Z - 1;
                            double height = newBox.Transform.OfPoint(newBox.Max).Z + 1 - minZ;
                            // The loops are moved to the prism's base elevation before extruding
                            // upward by height.
                            loops = loops.Select(x => x.ElevateLoop(minZ)).ToList();
                            Solid result =  GeometryCreationUtilities.CreateExtrusionGeometry(loops,
                                XYZ.BasisZ,
                                height);
                            // Removes the part of the copy inside the prism built from the new
                            // toposolid's extracted loops.
                            extrudedSolid = BooleanOperationsUtils.ExecuteBooleanOperation(extrudedSolid, result,
                                BooleanOperationsType.Difference);

                        }
                    }
                    catch (Exception)
                    {
                    }

                    // The copy is added last, so in this case the cut footprint later comes from
                    // the copy's lowest face.
                    croppedNewToposolidGeometry.Add(extrudedSolid);
                }
            }

            // Base elevation for the earthwork box: one unit below the extent of the existing top
            // faces.
            double actualWidth = HostObjectUtils.GetTopFaces(existingToposolid)
                .Select(x => existingToposolid.GetGeometryObjectFromReference(x) as Face).ToList()
                .GetFaceExtent(false) - 1;

            // Box height reaches one unit above the higher of the two toposolid tops. For example,
            // tops at 110 and 112 with a base of 94 give 112 + 1 - 94 = 19.
            double boundCurveHeight = Math.Abs(new[]
            {
                existingToposolid.get_BoundingBox(null).Max.Z,
                newToposolid.get_BoundingBox(null).Max.Z,
            }.Max() + 1 - actualWidth);

            // The outline of the existing toposolid's box, widened by BoxOutline and placed at the
            // base elevation.
            CurveLoop existingCurveLoop =
                existingToposolid.get_BoundingBox(null).BoxOutline(10).ElevateLoop(
                    actualWidth);

            // This prism encloses both toposolids, so differencing the trimmed existing geometry
            // from it leaves the space above the existing ground.
            Solid existingToposolidExtrusion =
                GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { existingCurveLoop },
                    XYZ.BasisZ,
                    boundCurveHeight);

            Solid intersectedEarthworkSolid = null;
            try
            {
                // The result is the air above existing ground inside the box. Fill is whatever new
                // geometry lies inside this space.
                intersectedEarthworkSolid =
                    BooleanOperationsUtils.ExecuteBooleanOperation(existingToposolidExtrusion,
                     newToposolidGeometry,
                     BooleanOperationsType.Difference);
            }
            catch (Exception e)
            {
                ErrorDescription = ErrorDescriptionHolder.CreationNewGeometryException;
                ResultCalculation = false;
                return;
            }

            //Проверка на валидность касания
            bool hasNotValidRelationship = false;
            // Tests every new-ground solid against the space above existing ground. The
            // intersection result is not used; only whether the boolean throws matters.
            foreach (Solid croppedNewToposolid in croppedNewToposolidGeometry)
            {
                try
                {
                    Solid buffer = BooleanOperationsUtils.ExecuteBooleanOperation(croppedNewToposolid, intersectedEarthworkSolid,
                        BooleanOperationsType.Intersect);
                }
                catch (Exception)
                {
                    hasNotValidRelationship = true;
                    break;
                }
            }

            // If any intersection throws, all new-ground solids are shifted down by a small
            // amount. This moves coincident faces apart so the booleans below can succeed.
            if (hasNotValidRelationship)
            {
                // The translation is applied to every solid, not only the failing one, so that
                // they stay aligned with each other.
                croppedNewToposolidGeometry = croppedNewToposolidGeometry.Select(a => SolidUtils.CreateTransformed(a, Transform.CreateTranslation(XYZ.BasisZ * -UnitConversion.FtToMm / 10))).ToList();
            }

            // Fill is the sum of each new-ground solid's overlap with the space above existing
            // ground. Any solid whose volume cannot be computed by either boolean engine aborts
            // the calculation.
            foreach (Solid croppedNewToposolid in croppedNewToposolidGeometry)
            {
                double volumeFill;
                // GetBooleanOperationVolume tries the Revit boolean first and CGAL second. The
                // output mesh is discarded here.
                if (GetBooleanOperationVolume(
                        intersectedEarthworkSolid,
                        croppedNewToposolid,
                        BooleanOperationsType.Intersect,
                        out volumeFill,
                        out Polyhedron3<EIK> _))
                {
                    FillValue += volumeFill;
                    continue;
                }

                ResultCalculation = false;
                ErrorDescription = ErrorDescriptionHolder.CreationNewGeometryException;
                return;
            }

            // The footprint for the cut column comes from the lowest planar face of the last added
            // solid. Which solid that is depends on the branch taken above.
            List<CurveLoop> intersectedEarthworkSolidBoundsList = croppedNewToposolidGeometry.Last().Faces.Cast<Face>()
                .Where(x => x is PlanarFace).Cast<PlanarFace>().OrderBy(x => x.Origin.Z)
                .First().GetEdgesAsCurveLoops().ToList();

            // ищем точку с самым минимальным Z-Height
            double minZPoint = intersectedEarthworkSolidBoundsList.First().First().GetEndPoint(0).Z;

            // Column height runs from the lowest loop's first curve start up to one unit above the
            // existing top, rounded to 9 decimals. For example, existing max 110 and base 92 give
            // 19.
            double cutSolidHeight =
                Math.Round(
                    existingToposolid.get_BoundingBox(null).Max.Z + 1 - minZPoint,
                    9); //+ 304.79999999999995 мм так как точки из вне видны а из нутри нет!

            // A height of zero or less skips the cut computation, so CutValue stays 0.
            if (cutSolidHeight > 0)
            {
                Solid cutSolid = null;
                try
                {
                    cutSolid = GeometryCreationUtilities.CreateExtrusionGeometry(
                        intersectedEarthworkSolidBoundsList,
                        XYZ.BasisZ,
                        cutSolidHeight);
                }
                catch (Exception e)
                {
                    ResultCalculation = false;
                    ErrorDescription = ErrorDescriptionHolder.GenerallyCalculationException;
                    return;
                }

                // Difference of the column minus the space above existing ground, which is the
                // existing ground inside the footprint column.
                if (GetBooleanOperationVolume(
                    cutSolid,
                    intersectedEarthworkSolid,
                    BooleanOperationsType.Difference,
                    out double volumeCut,
                    out Polyhedron3<EIK> _))
                {
                    // Subtracts the new-ground volume that lies below existing ground, i.e. total
                    // new volume minus fill. Example: column 500, new total 300, fill 120 gives
                    // 500 - 180 = 320.
                    CutValue = volumeCut - (croppedNewToposolidGeometry.Sum(x => x.Volume) - FillValue);
                }
                else
                {
                    // Fallback: shift the column slightly down, then try FindValidGeometry with an
                    // intersection before retrying the difference on its first result.
                    cutSolid =
                        SolidUtils.CreateTransformed(cutSolid,
                            Transform.CreateTranslation(XYZ.BasisZ * -0.0032808398950131233));
                    // If no usable geometry is found, the calculation fails with a general error.
                    if (!FindValidGeometry(intersectedEarthworkSolid, new List<Solid>() { cutSolid }, BooleanOperationsType.Intersect,
                        out List<Solid> results))
                    {
                        ResultCalculation = false;
                        ErrorDescription = ErrorDescriptionHolder.GenerallyCalculationException;
                        return;
                    }

                    // Same formula as above, applied to the first geometry returned by
                    // FindValidGeometry.
                    if (GetBooleanOperationVolume(
                            results.First(),
                            intersectedEarthworkSolid,
                            BooleanOperationsType.Difference,
                            out double volumeCut2,
                            out Polyhedron3<EIK> _))
                    {
                        CutValue = volumeCut2 - (croppedNewToposolidGeometry.Sum(x => x.Volume) - FillValue);
                    }
                    else
                    {
                        ResultCalculation = false;
                        ErrorDescription = ErrorDescriptionHolder.GenerallyCalculationException;
                        return;
                    }
                }
            }

            // A negative cut, which happens when the new ground outweighs the column's existing
            // ground, is clamped to 0.
            CutValue = CutValue < 0 ? 0 : CutValue;
            // Positive means net fill, negative means net cut. Continuing the example, 120 - 320 =
            // -200.
            NetCuttFill = FillValue - CutValue;
            ResultCalculation = true;
        }

        /// <summary>
        /// Gets boolean operation volume
        /// </summary>
        /// <param name="solid1">Solid1</param>
        /// <param name="solid2">Solid2</param>
        /// <param name="operationsType">Operation type</param>
        /// <param name="volume">Calculation volume</param>
        /// <param name="resultMesh">Result mesh</param>
        /// <returns>True if successful operation</returns>
        private bool GetBooleanOperationVolume(Solid solid1, Solid solid2, BooleanOperationsType operationsType, out double volume, out Polyhedron3<EIK> resultMesh)
        {
            // Both outputs start cleared. A false return leaves volume at 0, and resultMesh is set
            // only when the CGAL path runs.
            resultMesh = null;
            volume = 0;
            try
            {
                // Fast path: the Revit boolean, whose resulting solid volume is read directly.
                volume = BooleanOperationsUtils.ExecuteBooleanOperation(solid1, solid2, operationsType).Volume;
            }
            catch (Exception e)
            {
                // Both solids are converted to CGAL polyhedra with exact kernel predicates, which
                // can succeed where the Revit boolean throws.
                Polyhedron3<EIK> p1 = solid1.ToPolyhedron();
                Polyhedron3<EIK> p2 = solid2.ToPolyhedron();
                
                try
                {
                    // The CGAL operation mirrors the requested Revit operation type.
                    MeshProcessingBoolean< EIK > boolean = new MeshProcessingBoolean<EIK>();
                    switch (operationsType)
                    {
                        case BooleanOperationsType.Intersect:
                            boolean.Intersection(p1, p2, out resultMesh);
                            break;
                        case BooleanOperationsType.Difference:
                            boolean.Difference(p1, p2, out resultMesh);
                            break;
                        case BooleanOperationsType.Union:
                            boolean.Union(p1, p2, out resultMesh);
                            break;
                    }
                    // Any operation type other than the three listed leaves resultMesh null. The
                    // FindVolume call then throws, is caught, and the method returns false.
                    volume = resultMesh.FindVolume();
                }
                catch
                {
                    // Both engines failed, so callers treat the volume as unavailable.
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Trimming conter existing geometry
        /// </summary>
        /// <param name="conterExistingGeometry">Conter exist geom</param>
        /// <param name="width">Wall width</param>
        /// <param name="wallsExtrusion">Walls extrusion</param>
        /// <returns>Trimmed geometry</returns>
        private Solid TrimmingConterExistingGeometry(Solid conterExistingGeometry, double width, out Solid wallsExtrusion)
        {
            wallsExtrusion = null;
            // Takes the loops of the lowest planar face that points down, within a 0.01 tolerance
            // on the normal.
            List<CurveLoop> loops = conterExistingGeometry.Faces.Cast<Face>().Where(x => x is PlanarFace)
                .Cast<PlanarFace>().Where(x => x.FaceNormal.Normalize().IsAlmostEqualTo(-XYZ.BasisZ, 0.01))
                .OrderBy(x => x.Origin.Z)
                .First().GetEdgesAsCurveLoops().ToList();
            // Sorts by loop plane height and drops the first one. If only one loop remains before
            // skipping, the geometry is returned untouched.
            loops = loops.OrderByDescending(x => x.GetPlane().Origin.Z).Skip(1).ToList();
            if (!loops.Any())
                return conterExistingGeometry;

            BoundingBoxXYZ bbox = conterExistingGeometry.GetBoundingBox();
            // The wall prism starts slightly below the solid's box and stops slightly below its
            // top.
            double minZ = bbox.Transform.OfPoint(bbox.Min).Z - 0.016404199475065617;
            double height = bbox.Transform.OfPoint(bbox.Max).Z - 0.0032808398950131233 - minZ;
            foreach (CurveLoop loop in loops)
            {
                // Offsets each loop outward and inward by half the width, creating a ring of that
                // width centred on the loop.
                CurveLoop bigBound = loop.OffsetCurveLoop(width / 2, false);
                CurveLoop smallBound = loop.OffsetCurveLoop(width / 2, true);
                List<CurveLoop> wallLoop = new List<CurveLoop>() { bigBound, smallBound }
                    .Select(x => x.ElevateLoop(minZ)).ToList();
                try
                {
                    // wallsExtrusion ends up holding the last ring that was created successfully,
                    // or null if none was.
                    wallsExtrusion = GeometryCreationUtilities.CreateExtrusionGeometry(wallLoop,
                        XYZ.BasisZ,
                        height);

                    // Cuts each ring out of the geometry in turn. A failure on one loop skips only
                    // that loop.
                    conterExistingGeometry =
                        BooleanOperationsUtils.ExecuteBooleanOperation(conterExistingGeometry, wallsExtrusion,
                                BooleanOperationsType.Difference);
                }
                catch (Exception e)
                {
                    //ignore
                }
            }
            // Returns the geometry with every successfully cut ring removed.
            return conterExistingGeometry;
        }

        /// <summary>
        /// Get walls extrusion by new toposolid gemoetry area
        /// </summary>
        /// <param name="wallsExtrusion">Walls extrusion</param>
        /// <param name="newToposolidGeometry">New toposolid geometry</param>
        /// <returns>Area</returns>
        private double GetWallsExtrusionByNewToposolidGeometryArea(Solid wallsExtrusion, Solid newToposolidGeometry)
        {
            // Loops of the lowest upward-facing planar face of the wall prism, which become the
            // plan shape of a probe column.
            List<CurveLoop> wallsList = wallsExtrusion.Faces.Cast<Face>().Where(x => x is PlanarFace).Cast<PlanarFace>()
                .Where(x => x.FaceNormal.Normalize().IsAlmostEqualTo(XYZ.BasisZ))
                .OrderBy(x => x.Origin.Z)
                .First().GetEdgesAsCurveLoops().ToList();
            var newBbox = newToposolidGeometry.GetBoundingBox();
            // The column spans one unit beyond the new geometry's box at both ends, so it passes
            // fully through it.
            double minOffset = newBbox.Transform.OfPoint(newBbox.Min).Z - 1;
            double heightBox = newBbox.Transform.OfPoint(newBbox.Max).Z + 1 - minOffset;
            // Extrudes the loops, moved to the column base, upward through the new geometry.
            Solid curveSolid = GeometryCreationUtilities.CreateExtrusionGeometry(
                wallsList.Select(x => x.ElevateLoop(minOffset)).ToList(),
                XYZ.BasisZ,
                heightBox);

            double volumeSolid = 0;
            try
            {
                // Returns the area of the lowest downward face of the overlap, not its volume. A
                // failed boolean, or an overlap with no such face, gives 0.
                volumeSolid = BooleanOperationsUtils.ExecuteBooleanOperation(curveSolid, newToposolidGeometry,
                        BooleanOperationsType.Intersect).Faces
                    .Cast<Face>().Where(x => x is PlanarFace)
                    .Cast<PlanarFace>().Where(x => x.FaceNormal.Normalize().IsAlmostEqualTo(-XYZ.BasisZ))
                    .OrderBy(x => x.Origin.Z).First().Area;
            }
            catch (Exception e)
            {
                //ignore
            }

            // Returns 0 when the overlap could not be built.
            return volumeSolid;
        }


        /// <summary>
        /// Calculates the control area volume coefficient.
        /// </summary>
        /// <param name="conterExistingGeometry">the counter existing geometry.</param>
        /// <param name="croppedNewToposolidGeometry">The new toposolid geometry.</param>
        /// <returns>
        /// The calculated control area volume coefficient.
        /// </returns>
        private double CalculateControlAreaVolumeCoefficient(Solid conterExistingGeometry, List<Solid> croppedNewToposolidGeometry)
        {
            // Uses the same loop selection as TrimmingConterExistingGeometry: the lowest downward
            // planar face, with one loop dropped after sorting by height.
            List<CurveLoop> newGeometryList = conterExistingGeometry.Faces.Cast<Face>().Where(x => x is PlanarFace)
                .Cast<PlanarFace>().Where(x => x.FaceNormal.Normalize().IsAlmostEqualTo(-XYZ.BasisZ))
                .OrderBy(x => x.Origin.Z)
                .First().GetEdgesAsCurveLoops().ToList();
            // If nothing remains after dropping that loop, the coefficient is 1.
            newGeometryList = newGeometryList.OrderByDescending(x => x.GetPlane().Origin.Z).Skip(1).ToList();
            if (!newGeometryList.Any())
                return 1;
            // The control band spans from one unit below the lower extent to one unit above the
            // upper extent of the new-ground solids.
            double height = croppedNewToposolidGeometry.GetFaceExtent(false) - 1;
            double heightArea = croppedNewToposolidGeometry.GetFaceExtent(true) + 1 - height;

            double width = 0.32808398950131235;

            List<CurveLoop> loops = new List<CurveLoop>();
            foreach (CurveLoop loop in newGeometryList)
            {
                // Both offsets go outward by slightly different distances. The two loops therefore
                // bound a thin ring just outside each loop.
                var bigBound = loop.OffsetCurveLoop(width * 2 + 0.0032808398950131233, false);
                var smallBound = loop.OffsetCurveLoop(width * 2 + 0.006561679790026247, false);
                List<CurveLoop> curveLoops = new List<CurveLoop>();
                curveLoops.Add(bigBound);
                curveLoops.Add(smallBound);
                var wallLoop = curveLoops.Select(a => a.ElevateLoop(height)).ToList();
                loops.AddRange(wallLoop);
            }

            try
            {
                // Extrudes all rings at once. Any failure from here on makes the method return 1.
                Solid planarFaceSolid = GeometryCreationUtilities.CreateExtrusionGeometry(
                    loops,
                    XYZ.BasisZ,
                    heightArea);
                double areaSum = 0;
                // Sums the volume of each new-ground solid that falls inside the ring prism.
                foreach (Solid solid in croppedNewToposolidGeometry)
                {
                    Solid wallsExtrusion = BooleanOperationsUtils.ExecuteBooleanOperation(solid, planarFaceSolid,
                        BooleanOperationsType.Intersect);
                    areaSum += wallsExtrusion.Volume;
                }

                // The coefficient is the ring prism's lowest downward face area divided by that
                // summed volume.
                double aResult = planarFaceSolid.Faces.Cast<Face>().Where(x => x is PlanarFace)
                    .Cast<PlanarFace>().Where(x => x.FaceNormal.Normalize().IsAlmostEqualTo(-XYZ.BasisZ))
                    .OrderBy(x => x.Origin.Z).First().Area / areaSum;
                return aResult;
                
            }
            catch (Exception e)
            {
                // igonre
            }

            return 1;
        }

        /// <summary>
        /// Gets align elevation
        /// </summary>
        /// <param name="newToposolid">New toposolid</param>
        /// <param name="existingToposolid">Existing toposolid</param>
        /// <returns>Align elevation</returns>
        private double GetAlignElevation(Toposolid newToposolid,
            Toposolid existingToposolid)
        {
            // Extent of the existing toposolid's top faces, as returned by GetFaceExtent(false),
            // is one candidate for the align elevation.
            double alignZ = HostObjectUtils.GetTopFaces(existingToposolid).Select(x => existingToposolid.GetGeometryObjectFromReference(x) as Face).ToList().GetFaceExtent(false);
            // The new toposolid's lowest point is the other candidate.
            double minZ = newToposolid.get_BoundingBox(null).Min.Z;

            ToposolidType newToposolidType = newToposolid.Document.GetElement(newToposolid.GetTypeId()) as ToposolidType;
            // Fixed-thickness types are lowered by their full width, so the align elevation sits
            // below the whole body. Variable-layer types use their box minimum unchanged.
            if (!newToposolidType.HasVariableLayer())
                minZ -= newToposolidType.GetCompoundStructure().GetWidth();

            // The lower of the two wins. Example: top extent 100, new minimum 95, width 3 gives
            // min(100, 92) = 92.
            return new List<double>() { alignZ, minZ }.Min();
        }

        /// <summary>
        /// Gets cutout elements
        /// </summary>
        /// <param name="toposolid">Toposolid</param>
        /// <returns>List of cutout elements</returns>
        private List<Element> GetCutoutElements(Toposolid toposolid)
        {
            // Collects three kinds of cutters: hosted inserts, dependent Opening elements and
            // solid-solid cutting elements.
            List<Element> results = new List<Element>();
            // The four true flags include openings, shadows, embedded walls and shared embedded
            // inserts.
            results.AddRange(toposolid.FindInserts(true, true, true, true)
                .Select(x => toposolid.Document.GetElement(x)));
            results.AddRange(toposolid.GetDependentElements(new ElementClassFilter(typeof(Opening)))
                .Select(x => toposolid.Document.GetElement(x)));
            results.AddRange(SolidSolidCutUtils.GetCuttingSolids(toposolid).Select(x => toposolid.Document.GetElement(x))
                .ToList());

            // An element reported by more than one source is kept once, grouped by its id.
            return results
                .GroupBy(x => x.Id).Select(x => x.First())
                .Where(x => !x.Equals(toposolid.Id))
                .ToList();
        }
    }
}
