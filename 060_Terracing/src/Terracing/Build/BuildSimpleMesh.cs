using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Terracing.Entities;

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
            using (var trans = new Transaction(RevitContext.ActiveDocument, ConstString.TransactionName))
            {
                trans.Start();

                FloorType floorType = TerracingSession.DefaultElementType as FloorType;

                Level level = null;
                if (sourceElement is Floor)
                {
                    if (sourceElement.LevelId != ElementId.InvalidElementId)
                        level = RevitContext.ActiveDocument.GetElement(sourceElement.LevelId) as Level;
                }
                if (level == null)
                    level = new FilteredElementCollector(RevitContext.ActiveDocument).OfClass(typeof(Level)).FirstOrDefault() as Level;

                Floor floor = null;

                // Foundation slab types need NewFoundationSlab; plain floor types go through
                // NewFloor.
                if (!floorType.IsFoundationSlab)
                {
                    foreach (var (outerCurveLoop, holeCurveLoop) in nestedContours)
                    {
                        var mainSource = new CurveArray();
                        foreach (var cEach in outerCurveLoop)
                            mainSource.Append(cEach);

                        try
                        {
                            // floor is not reset per loop, so if creation fails here, the previous
                            // loop's floor is moved again and gets this loop's holes.
                            floor = RevitContext.ActiveDocument.Create.NewFloor(mainSource, floorType, level, false);
                        }
                        catch (Exception) { }

                        if (floor != null)
                        {
                            // The floor is moved to the step height before its openings are cut,
                            // so the openings are made at its final position.
                            TranslationObject(floor, currentZ);

                            foreach (var holeLoop in holeCurveLoop)
                            {
                                var outSource = new CurveArray();
                                foreach (var cEach in holeLoop)
                                    outSource.Append(cEach);
                                try
                                {
                                    // The new or moved floor is regenerated before each opening so
                                    // its geometry is current.
                                    RevitContext.ActiveDocument.Regenerate();
                                }
                                catch { }

                                try
                                {
                                    RevitContext.ActiveDocument.Create.NewOpening(floor, outSource, false);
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
                            floor = RevitContext.ActiveDocument.Create.NewFoundationSlab(mainSource, floorType, level, false, XYZ.BasisZ);
                        }
                        catch (Exception) { }

                        if (floor != null)
                        {
                            TranslationObject(floor, currentZ);

                            foreach (var holeLoop in holeCurveLoop)
                            {
                                var outSource = new CurveArray();
                                foreach (var cEach in holeLoop)
                                    outSource.Append(cEach);
                                try
                                {
                                    RevitContext.ActiveDocument.Regenerate();
                                }
                                catch { }

                                try
                                {
                                    RevitContext.ActiveDocument.Create.NewOpening(floor, outSource, false);
                                }
                                catch { }

                            }
                        }
                    }

                // Only the last floor made is returned, even when several outer loops produced
                // floors.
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
            using (Transaction trans = new Transaction(RevitContext.ActiveDocument, ConstString.TransactionName))
            {
                trans.Start();

                // Получение стиля перекрытия
                RoofType roofType = TerracingSession.DefaultElementType as RoofType;

                // Получение уровня, на котором будут создаваться полигоны
                Level level = null;
                if (sourceElement is Floor)
                {
                    if (sourceElement.LevelId != ElementId.InvalidElementId)
                        level = RevitContext.ActiveDocument.GetElement(sourceElement.LevelId) as Level;
                }
                if (level == null)
                    level = new FilteredElementCollector(RevitContext.ActiveDocument).OfClass(typeof(Level)).FirstOrDefault() as Level;
                
                // Создание полигонов
                FootPrintRoof floor = null;

                foreach (var (outerCurveLoop, holeCurveLoop) in nestedContours)
                {
                    var mainSource = new CurveArray();
                    foreach (var cEach in outerCurveLoop)
                        mainSource.Append(cEach);

                    try
                    {
                        ModelCurveArray mcArrArray = new ModelCurveArray();

                        // The out ModelCurveArray replaces the array set on the line above; the
                        // roof is built on the chosen level and then moved up.
                        floor = RevitContext.ActiveDocument.Create.NewFootPrintRoof(mainSource, level, roofType, out mcArrArray);
                    }
                    catch (Exception) { }

                    if (floor != null)
                    {
                        TranslationObject(floor, currentZ);

                        foreach (var holeLoop in holeCurveLoop)
                        {
                            var outSource = new CurveArray();
                            foreach (var cEach in holeLoop)
                                outSource.Append(cEach);

                            try
                            {
                                RevitContext.ActiveDocument.Regenerate();
                            }
                            catch
                            {
                            }
                            try
                            {
                                RevitContext.ActiveDocument.Create.NewOpening(floor, outSource, false);
                            }
                            catch (Exception) { }
                        }
                    }
                }

                // As with floors, only the last roof is returned.
                if (floor != null)
                    listCreatedObjects.Add(floor);

                trans.Commit();
            }
            return listCreatedObjects;
        }

        /// <summary>
        /// ceiling is never assigned, so this method always commits an empty transaction and
        /// returns an empty list.
        /// </summary>
        public static List<Ceiling> CreateCeilings(Element sourceElement, List<(CurveLoop, List<CurveLoop>)> nestedContours, double currentZ)
        {
            if (nestedContours.Count.Equals(0))
                return new List<Ceiling>();

            var listCreatedObjects = new List<Ceiling>();
            using (Transaction trans = new Transaction(RevitContext.ActiveDocument, ConstString.TransactionName))
            {
                trans.Start();

                // Получение стиля перекрытия
                var ceilingType = TerracingSession.DefaultElementType;

                // Получение уровня, на котором будут создаваться полигоны
                Level level = null;
                if (sourceElement is Floor)
                {
                    if (sourceElement.LevelId != ElementId.InvalidElementId)
                        level = RevitContext.ActiveDocument.GetElement(sourceElement.LevelId) as Level;
                }
                if (level == null)
                    level = new FilteredElementCollector(RevitContext.ActiveDocument).OfClass(typeof(Level)).FirstOrDefault() as Level;

                Ceiling ceiling = null;

                // Outer and hole loops are collected into one flat list with nulls removed; the
                // count is not used afterwards.
                List<CurveLoop> sources = new List<CurveLoop>();
                foreach (var curve in nestedContours)
                {
                    sources.Add(curve.Item1);
                    sources.AddRange(curve.Item2);
                }
                sources = sources.Where(item => item != null).ToList();
                var countCurveLoops = sources.Count;

                if (ceiling != null)
                {
                    /// Регенерация проекта чтобы ориентировать плоскость
                    try
                    {
                        RevitContext.ActiveDocument.Regenerate();
                    }
                    catch { }

                    // Перемещение плоскости перекрытия в соответсвии к уровню
                    try
                    {
                        var param = ceiling.get_Parameter(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM);
                        // The parameter takes internal units, feet, so currentZ is passed without
                        // conversion.
                        param.Set(currentZ); //from .NET feet unit only
                    }
                    catch { }

                    /// Регенерация проекта чтобы сместить плоскость на высоту
                    try
                    {
                        RevitContext.ActiveDocument.Regenerate();
                    }
                    catch { }

                    /// Смещение создаёться объект вверх на виаличину смещения
                    if (!TerracingSession.OffsetFromStepElevation.Equals(0d))
                    {
                        var moveXYZ = TerracingSession.OffsetFromStepElevation * XYZ.BasisZ;
                        ElementTransformUtils.MoveElement(RevitContext.ActiveDocument, ceiling.Id, moveXYZ);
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
            int troundValue = 9;    //параметр округления
            height = System.Math.Round(RevitContext.Connector.ConvertFromInternalUnits(RevitContext.ActiveDocument, height, InternalUnitType.Millimeters), troundValue);
            double baseH = System.Math.Round(RevitContext.Connector.ConvertFromInternalUnits(RevitContext.ActiveDocument, TerracingSession.HeightRoundOff, InternalUnitType.Millimeters), troundValue);
            double H = height / baseH;
            double A = System.Math.Ceiling(H);
            A *= baseH;
            A = RevitContext.Connector.ConvertToInternalUnits(RevitContext.ActiveDocument, A, InternalUnitType.Millimeters);
            return A;

        }
    }
}
