/*
 * Builds one level of terrace elements from nested contours, where each tuple pairs an outer
 * CurveLoop with the hole loops inside it, and uses TerracingSettings.ProductType as the element
 * type. Each Create method returns an empty list without a transaction when it is given no
 * contours. Otherwise, inside one transaction on GlobalVars.Doc, it takes the level from a Floor
 * source or else from the first Level in the document, creates the elements, applies currentZ,
 * cuts or includes the holes and commits. Floors and roofs go through
 * BuildDynamicMesh.TranslationObject, while the ceiling gets its height parameter instead.
 * HeightRoundOff rounds a height up to the configured step.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Terracing.Entities;
using Terracing.Settings;

namespace Terracing.Build
{
    /// <summary>
    /// Строит плоские мешы стандартных плоских, штракпод, пандус
    /// </summary>
    public static partial class BuildSimpleMesh
    {
        /// <summary>
        /// Создаёт полигоны плоских перекрытий
        /// </summary>
        /// <param name="Контуры полигонов на одном уровне"></param>
        public static List<Floor> CreateFloors(Element sourceElement, List<(CurveLoop, List<CurveLoop>)> nestedContours, double currentZ)
        {
            if (nestedContours.Count.Equals(0))
                return new List<Floor>();

            var listCreatedObjects = new List<Floor>();
            using (var trans = new Transaction(GlobalVars.Doc, ConstString.TransactionName))
            {
                trans.Start();

                // Cast with as, so ProductType must be a FloorType: otherwise floorType is null
                // and reading IsFoundationSlab throws before any element is made.
                FloorType floorType = TerracingSettings.ProductType as FloorType;

                Level level = null;
                // The level lookup matches the other methods: a Floor source with a valid LevelId
                // supplies the level, and otherwise the first Level the collector yields is used.
                if (sourceElement is Floor)
                {
                    if (sourceElement.LevelId != ElementId.InvalidElementId)
                        level = GlobalVars.Doc.GetElement(sourceElement.LevelId) as Level;
                }
                if (level == null)
                    level = new FilteredElementCollector(GlobalVars.Doc).OfClass(typeof(Level)).FirstOrDefault() as Level;

                // Shared by every loop iteration and by both branches; whatever it holds after the
                // loops is what gets returned.
                Floor floor = null;

                // Foundation-slab types need NewFoundationSlab; otherwise the two branches run the
                // same per-loop sequence of create, pass to TranslationObject, then one opening
                // per hole loop.
                if (!floorType.IsFoundationSlab)
                {
                    foreach (var (outerCurveLoop, holeCurveLoop) in nestedContours)
                    {
                        var mainSource = new CurveArray();
                        foreach (var cEach in outerCurveLoop)
                            mainSource.Append(cEach);

                        try
                        {
                            // The final false creates a non-structural floor, and any creation
                            // exception is swallowed.
                            floor = GlobalVars.Doc.Create.NewFloor(mainSource, floorType, level, false);
                        }
                        catch (Exception) { }

                        if (floor != null)
                        {
                            // The floor goes to TranslationObject before its holes are cut, so the
                            // openings are added after it has been given currentZ.
                            BuildDynamicMesh.TranslationObject(floor, currentZ);

                            foreach (var holeLoop in holeCurveLoop)
                            {
                                var outSource = new CurveArray();
                                foreach (var cEach in holeLoop)
                                    outSource.Append(cEach);
                                try
                                {
                                    // Regenerating before each opening keeps the floor's geometry
                                    // current after the previous change; failures of either step
                                    // are ignored, so a hole that cannot be cut is dropped
                                    // silently.
                                    GlobalVars.Doc.Regenerate();
                                }
                                catch { }

                                try
                                {
                                    GlobalVars.Doc.Create.NewOpening(floor, outSource, false);
                                }
                                catch { }

                            }
                        }
                    }
                }
                else
                    foreach (var (outerCurveLoop, holeCurveLoop) in nestedContours)
                    {
                        var mainSource = new CurveArray();
                        foreach (var cEach in outerCurveLoop)
                            mainSource.Append(cEach);

                        try
                        {
                            // XYZ.BasisZ is passed as the slab's normal, and the slab is
                            // non-structural because of the false argument.
                            floor = GlobalVars.Doc.Create.NewFoundationSlab(mainSource, floorType, level, false, XYZ.BasisZ);
                        }
                        catch (Exception) { }

                        if (floor != null)
                        {
                            BuildDynamicMesh.TranslationObject(floor, currentZ);

                            foreach (var holeLoop in holeCurveLoop)
                            {
                                var outSource = new CurveArray();
                                foreach (var cEach in holeLoop)
                                    outSource.Append(cEach);
                                try
                                {
                                    GlobalVars.Doc.Regenerate();
                                }
                                catch { }

                                try
                                {
                                    GlobalVars.Doc.Create.NewOpening(floor, outSource, false);
                                }
                                catch { }

                            }
                        }
                    }

                // Only the value left in floor is added, so the result holds at most one element
                // even when several outer loops produced floors.
                if (floor != null)
                    listCreatedObjects.Add(floor);

                trans.Commit();
            }
            return listCreatedObjects;
        }

        /// <summary>
        /// Создаёт полигоны скатных перекрытий
        /// </summary>
        /// <param name="Контуры полигонов на одном уровне"></param>
        public static List<FootPrintRoof> CreateRoofs(Element sourceElement, List<(CurveLoop, List<CurveLoop>)> nestedContours, double currentZ)
        {
            if (nestedContours.Count.Equals(0))
                return new List<FootPrintRoof>();

            var listCreatedObjects = new List<FootPrintRoof>();
            using (Transaction trans = new Transaction(GlobalVars.Doc, ConstString.TransactionName))
            {
                trans.Start();

                // Получение стиля перекрытия
                RoofType roofType = TerracingSettings.ProductType as RoofType;

                // Получение уровня, на котором будут создаваться полигоны
                Level level = null;
                if (sourceElement is Floor)
                {
                    if (sourceElement.LevelId != ElementId.InvalidElementId)
                        level = GlobalVars.Doc.GetElement(sourceElement.LevelId) as Level;
                }
                if (level == null)
                    level = new FilteredElementCollector(GlobalVars.Doc).OfClass(typeof(Level)).FirstOrDefault() as Level;
                
                // Создание полигонов
                FootPrintRoof floor = null;

                // Each outer loop becomes one footprint roof on the level, and its hole loops are
                // cut into that roof only, unlike BuildDynamicMesh.CreateRoofs, which tries every
                // hole on every roof.
                foreach (var (outerCurveLoop, holeCurveLoop) in nestedContours)
                {
                    var mainSource = new CurveArray();
                    foreach (var cEach in outerCurveLoop)
                        mainSource.Append(cEach);

                    try
                    {
                        ModelCurveArray mcArrArray = new ModelCurveArray();

                        // roofType comes from ProductType with as, so it is null when the type is
                        // not a RoofType; the returned model curves are not used.
                        floor = GlobalVars.Doc.Create.NewFootPrintRoof(mainSource, level, roofType, out mcArrArray);
                    }
                    catch (Exception) { }

                    if (floor != null)
                    {
                        BuildDynamicMesh.TranslationObject(floor, currentZ);

                        foreach (var holeLoop in holeCurveLoop)
                        {
                            var outSource = new CurveArray();
                            foreach (var cEach in holeLoop)
                                outSource.Append(cEach);

                            try
                            {
                                GlobalVars.Doc.Regenerate();
                            }
                            catch
                            {
                            }
                            try
                            {
                                GlobalVars.Doc.Create.NewOpening(floor, outSource, false);
                            }
                            catch (Exception) { }
                        }
                    }
                }

                // As with floors, at most one roof is returned, namely the last one held.
                if (floor != null)
                    listCreatedObjects.Add(floor);

                trans.Commit();
            }
            return listCreatedObjects;
        }

        /// <summary>
        /// One ceiling of all the loops (outer and hole loops together), set to the step height.
        /// </summary>
        public static List<Ceiling> CreateCeilings(Element sourceElement, List<(CurveLoop, List<CurveLoop>)> nestedContours, double currentZ)
        {
            if (nestedContours.Count.Equals(0))
                return new List<Ceiling>();

            var listCreatedObjects = new List<Ceiling>();
            using (Transaction trans = new Transaction(GlobalVars.Doc, ConstString.TransactionName))
            {
                trans.Start();

                // Получение стиля перекрытия
                var ceilingType = TerracingSettings.ProductType;

                // Получение уровня, на котором будут создаваться полигоны
                Level level = null;
                if (sourceElement is Floor)
                {
                    if (sourceElement.LevelId != ElementId.InvalidElementId)
                        level = GlobalVars.Doc.GetElement(sourceElement.LevelId) as Level;
                }
                if (level == null)
                    level = new FilteredElementCollector(GlobalVars.Doc).OfClass(typeof(Level)).FirstOrDefault() as Level;

                Ceiling ceiling = null;

                // Outer and hole loops go into one flat list in tuple order, so two tuples with
                // one hole each give [outer1, hole1, outer2, hole2], and Ceiling.Create receives
                // them together as its boundary.
                List<CurveLoop> sources = new List<CurveLoop>();
                foreach (var curve in nestedContours)
                {
                    sources.Add(curve.Item1);
                    sources.AddRange(curve.Item2);
                }
                // Drops null entries, whether an outer loop or one inside a hole list; a null hole
                // list itself would already have thrown in AddRange.
                sources = sources.Where(item => item != null).ToList();
                var countCurveLoops = sources.Count;

                try
                {
                    // ProductType is used directly as the ceiling type; if level is null, reading
                    // level.Id throws, the catch swallows the exception, and the method commits
                    // and returns an empty list.
                    ceiling = Ceiling.Create(GlobalVars.Doc, sources, ceilingType.Id, level.Id);
                }
                catch (Exception) { }

                if (ceiling != null)
                {
                    /// Регенерация проекта чтобы ориентировать плоскость
                    try
                    {
                        GlobalVars.Doc.Regenerate();
                    }
                    catch { }

                    // Перемещение плоскости перекрытия в соответсвии к уровню
                    try
                    {
                        // currentZ is written as the height above the level, in internal units; if
                        // the parameter is missing, param is null, Set throws, and the catch
                        // swallows the exception.
                        var param = ceiling.get_Parameter(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM);
                        param.Set(currentZ); //from .NET feet unit only
                    }
                    catch { }

                    /// Регенерация проекта чтобы сместить плоскость на высоту
                    try
                    {
                        // Regenerates so that the new height is applied before the ceiling is
                        // moved.
                        GlobalVars.Doc.Regenerate();
                    }
                    catch { }

                    /// Смещение создаёться объект вверх на виаличину смещения
                    if (!TerracingSettings.OffsetFromStepElevation.Equals(0d))
                    {
                        var moveXYZ = TerracingSettings.OffsetFromStepElevation * XYZ.BasisZ;
                        ElementTransformUtils.MoveElement(GlobalVars.Doc, ceiling.Id, moveXYZ);
                    }
                }

                if (ceiling != null)
                    listCreatedObjects.Add(ceiling);

                trans.Commit();
            }
            return listCreatedObjects;
        }

        /// <summary>
        /// Округление высоты слоя
        /// </summary>
        public static double HeightRoundOff(double height)
        {
            // Uses the same step rounding as BuildDynamicMesh.HeightRoundOff, but converts through
            // GlobalVars.clOldConnector with the Length unit type and takes the step from
            // TerracingSettings.HeightRoundOff.
            int troundValue = 9;    //параметр округления
            height = System.Math.Round(GlobalVars.clOldConnector.ConvertFromInternalUnits(GlobalVars.Doc, height, InternalUnitType.Length), troundValue);
            double baseH = System.Math.Round(GlobalVars.clOldConnector.ConvertFromInternalUnits(GlobalVars.Doc, TerracingSettings.HeightRoundOff, InternalUnitType.Length), troundValue);
            // Rounds up to a whole multiple of the step: with a height of 3.3 and a step of 1.0 in
            // converted units, 3.3 gives a ceiling of 4, so 4.0 is converted back, while 3.0 stays
            // 3.0 thanks to the nine-decimal rounding above.
            double H = height / baseH;
            double A = System.Math.Ceiling(H);
            A *= baseH;
            A = GlobalVars.clOldConnector.ConvertToInternalUnits(GlobalVars.Doc, A, InternalUnitType.Length);
            return A;

        }
    }
}
