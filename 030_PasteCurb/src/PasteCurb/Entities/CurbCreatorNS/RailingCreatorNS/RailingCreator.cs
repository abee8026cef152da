/*
 * Builds railings along a contour and later shifts an existing railing when its profile changes.
 * Create offsets the contour, places the railing, writes the host id into its comments and flips
 * it for the positive profile side. OffsetRailing moves the path by the width change, flips it
 * when the side changes and stores the new profile info against the railing's profile symbol.
 */
namespace PasteCurb.Entities.CurbCreatorNS.RailingCreatorNS
{
    using System;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Common.DTOClasses;
    using Common.Enumerations;
    using Common.RailingTypeManagerNS;
    using Entities.Storages;

    /// <summary>
    ///     Создаёт Railing на основе заданных параметров
    /// </summary>
    public class RailingCreator : IRailingCreator
    {
        /// <summary>
        ///     Смещение Railing относительно кривой контура
        /// </summary>
        private readonly double railingOffset = Tolerance.CurbBaseOffset;

        public RailingCreator()
        {
        }

        public Element Create(RailingCreationOptions options)
        {
            try
            {
                double height = railingOffset;
                // The offset lies in the plane perpendicular to Z, so it moves sideways from the
                // contour, not upward, despite the name height.
                CurveLoop curveLoop1 = CurveLoop.CreateViaOffset(options.CurveLoop, height, XYZ.BasisZ);
                Railing railings = Railing.Create(options.Doc, curveLoop1, options.TypeId, options.LevelId);
                // Writes the host's id as text into the instance Comments parameter.
                railings.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).Set(options.HostId.ToString());
                if(options.ProfileSide.Equals(ProfileSide.Positive))
                {
                    railings.Flip();
                }

                return railings;
            }
            catch
            {
                return null;
            }
        }

        private ElementId GetTheFirstLevel(Document doc)
        {
            // Returns the first Level the collector finds, and throws when the document has no
            // levels.
            return new FilteredElementCollector(doc).OfClass(typeof(Level)).FirstElement().Id;
        }

        public void OffsetRailing(Railing railing, ProfileInfoPair pair)
        {
            Document doc = railing.Document;
            ElementId profileId =
                RailingTypeManager.GetProfileId(doc.GetElement(railing.GetTypeId()) as RailingType);
            var profileFamilySymbol = doc.GetElement(profileId) as FamilySymbol;
            double offsetChange = pair.WidthChange();
            // Offsets the path by the width change before any flip, using the same Z normal as
            // Create.
            CurveLoop changedPath = CurveLoop.CreateViaOffset(CurveLoop.Create(railing.GetPath()), offsetChange, XYZ.BasisZ);
            railing.SetPath(changedPath);

            if(!pair.IsSideSame())
            {
                railing.Flip();
            }

            RailingProfileStorage.Set(profileFamilySymbol, pair.CurrentInfo);
        }
    }
}
