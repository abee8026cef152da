/*
 * Builds railings along a curve loop and later shifts an existing railing when its profile
 * changes. Create offsets the loop by the base tolerance with normal +Z and creates the railing
 * with the given type and level. It writes the host id as text into the instance comments and
 * flips the railing for a positive profile side. Any exception makes Create return null, so
 * callers must check. OffsetRailing offsets the current path by pair.WidthChange() using the same
 * normal and flips the railing when the side differs. It then records the pair's current info
 * against the type's profile symbol.
 */
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.RailingTypeManagerNS;
using PasteCurb.Entities.Storages;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace PasteCurb.Entities.CurbCreatorNS.RailingCreatorNS;

public class RailingCreator : IRailingCreator
{
    private readonly double tolerance = Common.DTOClasses.Tolerance.CurbBaseOffset;

    public Element Create(RailingCreationOptions options)
    {
        try
        {
            //оффсетим, чтобы отрисовать линию основы перил
            var crvLpCreatedOffset = CurveLoop.CreateViaOffset(
                options.CurveLoop,
                tolerance,
                XYZ.BasisZ);
            var railing = Railing.Create(
                options.Doc,
                crvLpCreatedOffset,
                options.TypeId,
                options.LevelId);
            railing.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)
               .Set(options.HostId.ToString());

            if(options.ProfileSide.Equals(Common.Enumerations.ProfileSide.Positive))
            {
                railing.Flip();
            }

            return railing;
        }
        catch
        {
            return null;
        }
    }

    private ElementId GetLevelId(Document document)
    {
        return new FilteredElementCollector(document).OfClass(typeof(Level))
           .FirstElement()
           .Id;
    }


    public void OffsetRailing(Railing railing, ProfileInfoPair pair)
    {
        var doc = railing.Document;
        var railingTypeId = RailingTypeManager.GetProfileId(doc.GetElement(railing.GetTypeId()) as RailingType);
        var requiredRailingType =
            doc.GetElement(railingTypeId) as FamilySymbol;

        var width = pair.WidthChange();

        var newCrvLoop = CurveLoop.CreateViaOffset(
            CurveLoop.Create(railing.GetPath()),
            width,
            XYZ.BasisZ);
        railing.SetPath(newCrvLoop);
            
        if (!pair.IsSideSame())
        {
            railing.Flip();
        }

        RailingProfileStorage.Set(requiredRailingType, pair.CurrentInfo);
    }
}
