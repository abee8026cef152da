/*
 * Keeps planting groups and their connection curves in step, using ExtensibleStorage entities. A
 * plant entity stores a work point and a dictionary of curve keys. A spline entity stores the
 * curve's start point and a dictionary of plant keys, each with an int used for ordering.
 * UpdatePlanting runs when a plant has moved and rebuilds every curve that links it to other
 * plants. MoveAttachedPlantings runs when a curve's start point has moved: it shifts the attached
 * plants by the same vector and calls UpdatePlanting for each of them, skipping the curve that
 * started the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using TestTreeApp.Common;
using TestTreeApp.Handlers;
using TestTreeApp.TreeConnection;

namespace TestTreeApp.Updater
{
    /// <summary>
    /// Обновление линии группы и руководящей линии при прямом редактировании групп.
    /// </summary>
    public static class UpdateElements
    {
        /// <summary>
        /// Обновление линии группы и руководящей линии при прямом редактировании групп.
        /// </summary>
        public static void UpdatePlanting(Document doc, Element modifElmt, string splineToSkip)
        {
            // Nothing happens unless both schemas are found.
            Schema plantSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);
            Schema splineSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);

            if (plantSchema != null && splineSchema != null)
            {
                Field plantTrees = plantSchema.GetField(StringData.plantGroupTrees);
                Field plantSplines = splineSchema.GetField(StringData.plantSplineArrayDic);
                Field splkey = splineSchema.GetField(StringData.plantSplineIntKey);
                Field workPntF = plantSchema.GetField(StringData.plantWorkPoint);

                if (modifElmt.GetEntity(plantSchema).Schema != null)
                {
                    Entity plantEntity = modifElmt.GetEntity(plantSchema);
                    // modifElmt must be placed by a LocationPoint. The location cast is not
                    // checked for null.
                    XYZ basePoint = (modifElmt.Location as LocationPoint).Point;
                    XYZ workPoint = plantEntity.Get<XYZ>(workPntF, UnitTypeId.Custom);

                    // A rebuild runs when the plant has moved since its work point was stored. It
                    // also runs whenever splineToSkip is given, even if the plant has not moved,
                    // because MoveAttachedPlantings stores the work point before it calls this
                    // method.
                    if (!Main.XYZEquals(workPoint, basePoint) || (splineToSkip != null))
                    {
                        // The work point is stored first, so a later call finds no movement and
                        // does not rebuild again.
                        plantEntity.Set(workPntF, basePoint, UnitTypeId.Custom);
                        modifElmt.SetEntity(plantEntity);

                        // Each key in this dictionary is looked up as a curve element, and the int
                        // value is not used here.
                        IDictionary<string, int> grTreeSplines = plantEntity.Get<IDictionary<string, int>>(plantTrees);
                        if (splineToSkip != null)
                        {
                            grTreeSplines.Remove(splineToSkip);
                        }

                        foreach (KeyValuePair<string, int> item in grTreeSplines)
                        {
                            CurveElement crv = doc.GetElement(item.Key) as CurveElement;
                            if (crv != null)
                            {
                                if (crv.GetEntity(splineSchema).Schema != null)
                                {
                                    // Curves that link fewer than two plants are left as they are.
                                    if (crv.GetEntity(splineSchema).Get<IDictionary<string, int>>(plantSplines).Count > 1)
                                    {
                                        // Plant keys are sorted by their stored int, so
                                        // BuildPlantingGroup gets the plants in a fixed sequence.
                                        List<string> plantKeys = crv.GetEntity(splineSchema).Get<IDictionary<string, int>>(plantSplines).OrderBy(a => a.Value).Select(a => a.Key).ToList();

                                        if (plantKeys.Contains(modifElmt.UniqueId))
                                        {
                                            // Every plant on the curve must be placed by a
                                            // LocationPoint, or the cast throws. The highest Z
                                            // among the plants is passed to the rebuild.
                                            double maxWorkPntZ = plantKeys.Select(a => doc.GetElement(a)).Select(a => a.Location).Cast<LocationPoint>().Select(a => a.Point).Select(a => a.Z).Max();

                                            Main.BuildPlantingGroup(doc, plantKeys, crv.UniqueId, maxWorkPntZ, false);
                                            // The document is regenerated so that GeometryCurve
                                            // below shows the curve as it is after the rebuild.
                                            doc.Regenerate();

                                            Entity crvEntity = crv.GetEntity(splineSchema);
                                            XYZ endPoint = crv.GeometryCurve.GetEndPoint(0);
                                            // The new start point is stored so that
                                            // MoveAttachedPlantings does not see this rebuild as
                                            // the user moving the curve.
                                            crvEntity.Set(splkey, endPoint, UnitTypeId.Custom);
                                            crv.SetEntity(crvEntity);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Частный случай - исправление положения группы, если сменилась линия тренировки.
        /// </summary>
        internal static void MoveAttachedPlantings(Document doc, CurveElement crv)
        {
            Schema storSpl = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);
            Schema storPlant = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);

            if (crv != null)
            {
                if (storSpl != null && storPlant != null)
                {
                    Field crossPntField = storSpl.GetField(StringData.plantSplineIntKey);
                    Field plantTreesField = storSpl.GetField(StringData.plantSplineArrayDic);
                    Field workPntF = storPlant.GetField(StringData.plantWorkPoint);

                    if (crv.GetEntity(storSpl).Schema != null)
                    {
                        Entity crvEntity = crv.GetEntity(storSpl);

                        XYZ storPnt = crvEntity.Get<XYZ>(crossPntField, UnitTypeId.Custom);
                        XYZ actStartPnt = crv.GeometryCurve.GetEndPoint(0);

                        // If the stored start point matches the current one, the curve has not
                        // moved and nothing is done.
                        if (!Main.XYZEquals(storPnt, actStartPnt))
                        {
                            // This is the offset the curve's start has moved by. Example: stored
                            // (0,0,0) and current (1,2,0) give (1,2,0), and every attached plant
                            // is moved by that amount.
                            XYZ vector = new XYZ(actStartPnt.X - storPnt.X, actStartPnt.Y - storPnt.Y, actStartPnt.Z - storPnt.Z);
                            crvEntity.Set(crossPntField, actStartPnt, UnitTypeId.Custom);

                            // The plants are moved only when two or more are attached, but the new
                            // start point is stored in either case.
                            if (crv.GetEntity(storSpl).Get<IDictionary<string, int>>(plantTreesField).Count > 1)
                            {
                                List<string> plantKeys = crv.GetEntity(storSpl).Get<IDictionary<string, int>>(plantTreesField).OrderBy(a => a.Value).Select(a => a.Key).ToList();

                                foreach (string key in plantKeys)
                                {
                                    Element e = doc.GetElement(key);
                                    // Each plant is moved and regenerated before its new location
                                    // is read, so the stored work point is where the plant
                                    // actually ends up.
                                    e.Location.Move(vector);
                                    doc.Regenerate();

                                    Entity grEntity = e.GetEntity(storPlant);
                                    XYZ basePoint = (e.Location as LocationPoint).Point;
                                    grEntity.Set(workPntF, basePoint, UnitTypeId.Custom);
                                    e.SetEntity(grEntity);

                                    // This curve's id is passed as splineToSkip, so only the
                                    // plant's other curves are rebuilt and this loop does not
                                    // start again.
                                    UpdatePlanting(doc, e, crv.UniqueId);
                                }
                            }
                            // The entity holding the new start point is written back only after
                            // every plant has been processed.
                            crv.SetEntity(crvEntity);
                        }
                    }
                }
            }
        }
    }
}
