/*
 * Lets the user pick tag leader lines in Revit and creates or adjusts independent tags.
 * SetTagHeadPosition and GetElbowPoint share one picking loop: a successful pick leaves it,
 * cancellation returns, and any other error asks again. CreateIndependentTag makes a tag inside
 * its own transaction and returns its id. UpdateElbowTag works on a tag that already exists: it
 * moves the tag head and puts the leader elbow where the head used to be, so it needs the id of a
 * tag that is already in the document.
 */
using Autodesk.Revit.DB;

using System;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using TestTreeApp.SelectionFilters;
using TestTreeApp.Handlers;

namespace TestTreeApp.TreeConnection
{
    /// <summary>
    /// Разместить новый тэг.
    /// </summary>
    public static class PlaceTagBL
    {
        /// <summary>
        /// Исправить положение головки тэга.
        /// </summary>
        public static void SetTagHeadPosition(UIDocument uidoc, TagPlacingFilter tagPlacingFilter)
        {
            // The loop ends in one of two ways: a successful pick reaches the break, or a
            // cancellation returns; every other exception goes back round and prompts again.
            while (true)
            {
                try
                {
                    // PickObject only offers elements that tagPlacingFilter accepts, and it throws
                    // when the user presses Escape.
                    Reference pickedRef = uidoc.Selection.PickObject(ObjectType.Element, tagPlacingFilter, Localizer.Translate("Укажите линию выноски тэга для исправления положения головки тэга"));
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    // Cancellation is also recognised by this exact message text; any other
                    // message makes the loop ask again instead of returning.
                    if (ex.Message == "Операция отменена пользователем")
                    {
                        return;
                    }
                    else
                    {
                        continue;
                    }
                }
                // This line is reached only when PickObject returned without throwing.
                break;
            }
        }

        /// <summary>
        /// Перенести локоть выноски имеющегося тэга к заданнной точке.
        /// </summary>
        public static void UpdateElbowTag(Document doc, ElementId curTagId, Reference asmblRef)
        {
            // Every change runs in one transaction, so the new head position and the new elbow are
            // committed together.
            using (Transaction trans = new Transaction(doc))
            {
                trans.Start("Corrected elbow position of a tag");

                // curTagId must refer to an IndependentTag, because the cast result is used
                // without a null check.
                IndependentTag tagToUpdate = doc.GetElement(curTagId) as IndependentTag;
                XYZ basePoint = tagToUpdate.TagHeadPosition;

                // The head position is converted from internal units to millimetres so the offset
                // below can be written in millimetres.
                XYZ basePntInMm = new XYZ(
                    UnitUtils.ConvertFromInternalUnits(basePoint.X, UnitTypeId.Millimeters),
                    UnitUtils.ConvertFromInternalUnits(basePoint.Y, UnitTypeId.Millimeters),
                    UnitUtils.ConvertFromInternalUnits(basePoint.Z, UnitTypeId.Millimeters));
                // X and Y are each moved by 2 mm and Z is kept, then the result is converted back.
                // Example: a head at (1000, 500, 0) mm moves to (1002, 502, 0) mm.
                XYZ targetPnt = new XYZ(
                    UnitUtils.ConvertToInternalUnits(basePntInMm.X + 2, UnitTypeId.Millimeters),
                    UnitUtils.ConvertToInternalUnits(basePntInMm.Y + 2, UnitTypeId.Millimeters),
                    UnitUtils.ConvertToInternalUnits(basePntInMm.Z, UnitTypeId.Millimeters));

                tagToUpdate.TagHeadPosition = targetPnt;
                // The elbow goes to the old head point saved in basePoint, so the leader now bends
                // where the head stood before the move.
                tagToUpdate.SetLeaderElbow(asmblRef, basePoint);

                trans.Commit();
            }
        }

        /// <summary>
        /// Указать точку привязки головки тэга.
        /// </summary>
        public static void GetElbowPoint(UIDocument uidoc, TagPlacingFilter tagPlacingFilter)
        {
            // Same pick, cancel and retry loop as SetTagHeadPosition, using its own prompt.
            while (true)
            {                
                try
                {
                    Reference elbowRef = uidoc.Selection.PickObject(ObjectType.Element, tagPlacingFilter, Localizer.Translate("Укажите линию выноски тэга для переноса её изгиба"));                    
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    if (ex.Message == "Операция отменена пользователем")
                    {
                        return;
                    }
                    else
                    {
                        continue;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Создать тэг и сохранить его положение и положение лидера.
        /// </summary>
        public static ElementId CreateIndependentTag(
            Document doc,
            Reference asmblRef,
            XYZ lpElmt,
            XYZ pickedPnt)
        {
            // The id stays null unless the transaction commits, so a null return means the tag was
            // not created.
            ElementId curTagId = null;
            
            try
            {
                using (Transaction trans = new Transaction(doc))
                {
                    trans.Start("Leader placing");

                    IndependentTag newIndTag = null;

                    // If a tag type is set in ApplicationSettings, the tag is created from that
                    // type; if not, Revit tags by category.
                    if (!(ApplicationSettings.TagId).Equals(ElementId.InvalidElementId))
                    {
                        newIndTag = IndependentTag.Create(
                        doc,
                        ApplicationSettings.TagId,
                        doc.ActiveView.Id,
                        asmblRef,
                        true,
                        TagOrientation.Horizontal,
                        lpElmt);
                    }

                    else
                    {
                        newIndTag = IndependentTag.Create(
                            doc,
                            doc.ActiveView.Id,
                            asmblRef,
                            true,
                            TagMode.TM_ADDBY_CATEGORY,
                            TagOrientation.Horizontal,
                            lpElmt);
                    }

                    // The leader end is set to Free so that SetLeaderEnd can pin it to lpElmt
                    // instead of the point Revit would pick by default.
                    newIndTag.LeaderEndCondition = LeaderEndCondition.Free;
                    newIndTag.SetLeaderEnd(asmblRef, lpElmt);
                    // The head position is set after the leader end, which leaves the leader
                    // running from lpElmt to the point the user picked.
                    newIndTag.TagHeadPosition = pickedPnt;

                    curTagId = newIndTag.Id;

                    trans.Commit();
                }
            }
            catch (Exception)
            {
            }

            // Any exception above is swallowed, so the caller gets null and no tag is committed.
            return curTagId;
        }
    }
}
