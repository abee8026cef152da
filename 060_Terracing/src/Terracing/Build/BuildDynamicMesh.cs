/*
 * Builds terrace elements for one height level from ContourLevel lists. Each Contours entry pairs
 * a CurveLoop with a flag: flagged loops become element outlines and unflagged loops become
 * openings. Each Create method returns at once on an empty list. Otherwise it works inside one
 * transaction and takes the level from a Floor source, or else from the first Level in the
 * document. CreateRoofs creates footprint roofs, regenerates, passes each roof with Z to
 * TranslationObject, regenerates again and then cuts openings. HeightRoundOff rounds a height up
 * to the session step.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;
using Terracing.Entities;

namespace Terracing.Build
{
    public static partial class BuildDynamicMesh
    {
        public static void CreateFloors(Element sourceElement, List<ContourLevel> contoursOnLevel, double Z)
        {
            // Транзакция если будут создаваться полигоны
            if (contoursOnLevel.Count.Equals(0)) return;
            using (Transaction trans = new Transaction(RevitContext.ActiveDocument, ConstString.TransactionName))
            {
                trans.Start();

                // Получение стиля перекрытия
                var floorType = TerracingSession.DefaultElementType;

                // Получение уровня, на котором будут создаваться полигоны
                Level level = null;
                // Only a Floor source supplies its own level; any other element, or a Floor whose
                // LevelId is invalid, falls through to the lookup below.
                if (sourceElement is Floor)
                {
                    if (sourceElement.LevelId != ElementId.InvalidElementId)
                        level = RevitContext.ActiveDocument.GetElement(sourceElement.LevelId) as Level;
                }
                // Falls back to whichever Level the collector yields first; with no Level in the
                // document, level stays null.
                if (level == null)
                    level = new FilteredElementCollector(RevitContext.ActiveDocument).OfClass(typeof(Level)).FirstOrDefault() as Level;

                trans.Commit();

            }
        }

        /// <summary>
        /// Создаёт полигоны скатных перекрытий
        /// </summary>
        /// <param name="Контуры полигонов на одном уровне"></param>
        public static void CreateRoofs(Element sourceElement, List<ContourLevel> contoursOnLevel, double Z)
        {
            // Транзакция если будут создаваться полигоны
            if (contoursOnLevel.Count.Equals(0)) return;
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
                List<FootPrintRoof> listOfFloor = new List<FootPrintRoof>();

                foreach (ContourLevel conEach in contoursOnLevel)
                {
                    // An Item2 of true selects outline loops; the same Contours are read again
                    // with Item2 false for holes, so each loop is used in exactly one of the two
                    // passes.
                    var listCurveLoops = conEach.Contours.Where(item => item.Item2).Select(item => item.Item1).ToList();
                    foreach (CurveLoop cLoop in listCurveLoops)
                    {
                        // NewFootPrintRoof takes a CurveArray, so each loop's curves are copied
                        // over in loop order.
                        CurveArray cArray = new CurveArray();
                        foreach (Curve cEach in cLoop)
                        {
                            cArray.Append(cEach);
                        }
                        // A loop whose roof cannot be created is skipped without notice, so
                        // listOfFloor can hold fewer roofs than there are outline loops.
                        try
                        {
                            ModelCurveArray mcArrArray = new ModelCurveArray();

                            // roofType is TerracingSession.DefaultElementType cast with as, so it
                            // is null when that type is not a RoofType.
                            FootPrintRoof floor = sourceElement.Document.Create.NewFootPrintRoof(cArray, level, roofType, out mcArrArray);
                            listOfFloor.Add(floor);
                        }
                        catch (Exception)
                        {
                        }
                    }

                }

                // Regenerating once after all roofs exist and again after TranslationObject keeps
                // the document current before the next step reads it; a failed regeneration is
                // ignored and the steps continue.
                try
                {
                    sourceElement.Document.Regenerate();
                }
                catch
                {
                }
                foreach (FootPrintRoof floor in listOfFloor)
                {
                    TranslationObject(floor, Z);
                }

                try
                {
                    sourceElement.Document.Regenerate();
                }
                catch
                {
                }

                // Each hole loop is tried against every roof created in this call rather than
                // matched to the roof around it; an exception from one roof is ignored and the
                // next roof is tried. For example, two roofs and three holes give six NewOpening
                // attempts.
                foreach (ContourLevel conEach in contoursOnLevel)
                {
                    var listCurveLoops = conEach.Contours.Where(item => !item.Item2).Select(item => item.Item1).ToList();
                    foreach (CurveLoop cLoop in listCurveLoops)
                    {
                        CurveArray cArray = new CurveArray();
                        foreach (Curve cEach in cLoop)
                        {
                            cArray.Append(cEach);
                        }
                        foreach (FootPrintRoof floor in listOfFloor)
                        {
                            try
                            {
                                sourceElement.Document.Create.NewOpening(floor, cArray, false);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                }

                trans.Commit();

            }
        }

        /// <summary>
        /// Uses the same empty check, transaction and level lookup as CreateRoofs, and cuts the
        /// unflagged loops into each Ceiling in listOfCeiling.
        /// </summary>
        public static void CreateCeilings(Element sourceElement, List<ContourLevel> contoursOnLevel, double Z)
        {
            // Транзакция если будут создаваться полигоны
            if (contoursOnLevel.Count.Equals(0)) return;
            using (Transaction trans = new Transaction(RevitContext.ActiveDocument, ConstString.TransactionName))
            {
                trans.Start();

                // Получение стиля перекрытия
                var floorType = TerracingSession.DefaultElementType;

                // Получение уровня, на котором будут создаваться полигоны
                Level level = null;
                if (sourceElement is Floor)
                {
                    if (sourceElement.LevelId != ElementId.InvalidElementId)
                        level = RevitContext.ActiveDocument.GetElement(sourceElement.LevelId) as Level;
                }
                if (level == null)
                    level = new FilteredElementCollector(RevitContext.ActiveDocument).OfClass(typeof(Level)).FirstOrDefault() as Level;

                List<Ceiling> listOfCeiling = new List<Ceiling>();

                foreach (ContourLevel conEach in contoursOnLevel)
                {
                    var listCurveLoops = conEach.Contours.Where(item => item.Item2).Select(item => item.Item1).ToList();
                    foreach (CurveLoop cLoop in listCurveLoops)
                    {
                        try
                        {
                        }
                        catch (Exception)
                        {
                        }
                    }

                }

                try
                {
                    sourceElement.Document.Regenerate();
                }
                catch
                {
                }
                foreach (Ceiling floor in listOfCeiling)
                {
                    TranslationObject(floor, Z);
                }
                try
                {
                    sourceElement.Document.Regenerate();
                }
                catch
                {
                }
                foreach (ContourLevel conEach in contoursOnLevel)
                {
                    var listCurveLoops = conEach.Contours.Where(item => !item.Item2).Select(item => item.Item1).ToList();
                    foreach (CurveLoop cLoop in listCurveLoops)
                    {
                        CurveArray cArray = new CurveArray();
                        foreach (Curve cEach in cLoop)
                        {
                            cArray.Append(cEach);
                        }
                        foreach (Ceiling floor in listOfCeiling)
                        {
                            try
                            {
                                sourceElement.Document.Create.NewOpening(floor, cArray, false);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                }

                trans.Commit();

            }
        }

        /// <summary>
        /// Округление высоты слоя
        /// </summary>
        public static double HeightRoundOff(Document doc, double height)
        {
            // Nine decimals strip floating noise from the unit conversion so that an exact
            // multiple does not jump a step: 750.0000000001 mm over a 250 mm step would give
            // 3.0000000000004 and a ceiling of 4, while the rounded 750 gives 3.
            int troundValue = 9;    //параметр округления
            height = System.Math.Round(RevitContext.Connector.ConvertFromInternalUnits(doc, height, InternalUnitType.Millimeters), troundValue);
            // The step is read from TerracingSession.HeightRoundOff in internal units; a zero step
            // makes the division yield infinity or NaN, and A becomes NaN before the conversion.
            double baseH = System.Math.Round(RevitContext.Connector.ConvertFromInternalUnits(doc, TerracingSession.HeightRoundOff, InternalUnitType.Millimeters), troundValue);
            // Rounds up to the next whole multiple of the step: a height of 730 mm with a 250 mm
            // step gives 2.92, a ceiling of 3, then 750 mm, converted back to internal units. A
            // negative height rounds toward zero, so -730 gives -2.92, then -2, then -500.
            double H = height / baseH;
            double A = System.Math.Ceiling(H);
            A *= baseH;
            A = RevitContext.Connector.ConvertToInternalUnits(doc, A, InternalUnitType.Millimeters);
            return A;

        }
    }
}
