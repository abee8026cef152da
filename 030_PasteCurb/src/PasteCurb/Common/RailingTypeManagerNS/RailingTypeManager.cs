/*
 * Checks, builds and measures Revit railing types whose only content is one non-continuous rail
 * swept along a profile family. IsSuitableType runs rail, handrail, baluster and post checks on a
 * railing type, then sends its zero-height rail's profile to IsSuitableProfile. That method opens
 * the profile family, reads its sketch curves inside a transaction it rolls back, and closes the
 * family unsaved; Width, GetInfo and IsProfilePositive use the same open, read, roll back and
 * close steps. CreateNewType duplicates the document's first railing type and strips it down to
 * pass those checks. IsSuitableType sets the static currentDocument, which IsProfilePositive then
 * reads, so IsProfilePositive needs an earlier IsSuitableType call.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using PasteCurb.Utils.GeomUtilsNS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PasteCurb.Common.RailingTypeManagerNS
{
    public static class RailingTypeManager
    {
        /// <summary>
        /// Set by each IsSuitableType call and read later to resolve profile ids; IsProfilePositive
        /// depends on it still holding the document of the railing type it is given.
        /// </summary>
        private static Document currentDocument;

        /// <summary>
        /// Returns true only for a type with at least one non-continuous rail, no top rail type, no
        /// primary or secondary handrail position, at most one baluster with no family, no start,
        /// end or corner post family, and a rail structure that IsSuitableRailStructure accepts.
        /// The checks that read only type data run first, so the family-opening profile test in the
        /// last step runs only when every earlier check has passed.
        /// </summary>
        public static bool IsSuitableType(RailingType railingType)
        {
            // Stored before any check so that the profile lookup in IsSuitableRailStructure
            // resolves ids in this type's document.
            currentDocument = railingType.Document;

            if (railingType.RailStructure.GetNonContinuousRailCount() <= 0)
                return false;

            if (!railingType.TopRailType.Equals(ElementId.InvalidElementId))
                return false;

            if (!railingType.PrimaryHandRailPosition.Equals(HandRailPosition.None))
                return false;

            if (!railingType.SecondaryHandRailPosition.Equals(HandRailPosition.None))
                return false;

            if (!IsSuitableBaluster(railingType))
                return false;

            if (!railingType.BalusterPlacement.PostPattern.CornerPost.BalusterFamilyId.Equals(ElementId.InvalidElementId))
                return false;

            if (!railingType.BalusterPlacement.PostPattern.EndPost.BalusterFamilyId.Equals(ElementId.InvalidElementId))
                return false;

            if (!railingType.BalusterPlacement.PostPattern.StartPost.BalusterFamilyId.Equals(ElementId.InvalidElementId))
                return false;

            return IsSuitableRailStructure(railingType);
        }

        /// <summary>
        /// An empty baluster pattern passes; a single baluster passes only when it has no family
        /// assigned; two or more balusters fail.
        /// </summary>
        private static bool IsSuitableBaluster(RailingType f)
        {
            int balustersCount = f.BalusterPlacement.BalusterPattern.GetBalusterCount();

            if (balustersCount > 1)
                return false;

            if (balustersCount == 0)
                return true;

            // Only reached when the count is exactly 1, so index 0 exists and the count test in
            // the return always holds.
            var firstBaluster = f.BalusterPlacement.BalusterPattern.GetBaluster(0);
            return balustersCount == 1
                   && firstBaluster.BalusterFamilyId.Equals(ElementId.InvalidElementId);
        }

        /// <summary>
        /// Scans every non-continuous rail with a 0.00001 tolerance: any height above it rejects
        /// the type, a height within it marks a zero-height rail, and a height below -0.00001 is
        /// skipped. Example: heights -0.5, 0, 0.000004 keep the third rail, because the last
        /// zero-height rail wins; heights 0, 0.3 return false at the second rail. The kept rail
        /// must have a profile that is valid for this rail structure, an offset within the
        /// tolerance, and a profile family that passes IsSuitableProfile.
        /// </summary>
        private static bool IsSuitableRailStructure(RailingType f)
        {
            var oRailStructure
                = f.RailStructure;

            NonContinuousRailInfo oNonContinuousRailInfo = null;

            for (int ii = 0; ii < oRailStructure.GetNonContinuousRailCount(); ii++)
            {
                var oNonContinuousRailInfoT = oRailStructure.GetNonContinuousRail(ii);
                if
                (
                    oNonContinuousRailInfoT.Height > 0.00001
                )
                {
                    return false;
                }

                if
                (
                    Math.Abs(oNonContinuousRailInfoT.Height) < 0.00001
                )
                {
                    oNonContinuousRailInfo = oNonContinuousRailInfoT;
                }
            }

            if
            (
                null == oNonContinuousRailInfo
            )
            {
                return false;
            }

            if
            (
                !
                (
                    f.RailStructure.IsValidNonContinuousRailProfile
                    (
                        oNonContinuousRailInfo.ProfileId
                    )
                )
            )
            {
                return false;
            }

            if
            (
                Math.Abs(oNonContinuousRailInfo.Offset)
                >=
                0.00001
            )
            {
                return false;
            }

            // An id that resolves to something other than a FamilySymbol becomes null here and is
            // rejected by IsSuitableProfile.
            return
                IsSuitableProfile
                (
                    currentDocument.GetElement(oNonContinuousRailInfo.ProfileId) as FamilySymbol
                );
        }

        /// <summary>
        /// Accepts an editable profile family only if its chosen type's sketch curves all start off
        /// the Z = 0 level, or all start below it, and those curves sort into exactly one loop that
        /// a CurveLoop reports as closed. CollectSuitableProfiles also uses this method directly as
        /// a filter.
        /// </summary>
        private static bool IsSuitableProfile(FamilySymbol f)
        {
            if (null == f)
                return false;

            if (!f.Family.IsEditable)
            {
                return false;
            }

            var oDoc = f.Document;

            if
            (
                !f.Category.Id
                .Equals(new ElementId(BuiltInCategory.OST_Profile))
            )
            {
                return false;
            }

            // EditFamily opens a separate family document; every exit path after this point closes
            // it without saving.
            var oFamilyDocument = oDoc.EditFamily(f.Family);
            var oFamilyManager = oFamilyDocument.FamilyManager;

            // A single type is used whatever its name; when there are several, only one named "0"
            // is used. Example: types A and 0 select 0; types A and B select none, and the profile
            // is rejected.
            FamilyType oFamilyType =
                oFamilyManager.Types.Cast<FamilyType>().Count() == 1
                ? oFamilyManager.Types.Cast<FamilyType>().First()
                : oFamilyManager.Types.Cast<FamilyType>()
                .FirstOrDefault(pp => pp.Name.Equals("0"));

            if
            (
                null == oFamilyType
            )
            {
                oFamilyDocument.Close(false);
                return false;
            }

            bool ccNew3;
            bool ccNew4;
            List<Curve> curveElements;
            using
            (
                var oTransaction
                = new Transaction
                (
                    oFamilyDocument,
                    Messages.TRANSACTION__NAME__postpone_updating_railing_preview
                )
            )
            {
                // Setting CurrentType changes the family document, so a transaction must be open;
                // the rollback below undoes that change and leaves the family as it was.
                oTransaction.Start();

                oFamilyManager.CurrentType = oFamilyType;

                double dZeroOffsetAxisZ = 0.0D;

                curveElements = new FilteredElementCollector(oFamilyDocument)
                    .OfClass(typeof(CurveElement))
                    .Cast<CurveElement>()
                    .Select(pp => pp.GeometryCurve)
                    .ToList();

                // Both tests look only at each curve's start point; with no curves both return
                // true, because All holds on an empty list.
                ccNew3 = IsOpened(curveElements, dZeroOffsetAxisZ);

                ccNew4 = IsFarEnoughToTheRight(curveElements, dZeroOffsetAxisZ);

                oTransaction.RollBack();
            }

            oFamilyDocument.Close(false);

            // At least one of the two Z tests must hold; the leading false does not change the
            // result.
            if
            (
                !
                (
                    false
                    || ccNew3
                    || ccNew4
                )
            )
            {
                return false;
            }

            // GeomUtils.SortByLoops groups the curves into loops; a profile with no loop or with
            // two separate outlines is rejected.
            var oCurveLoops = GeomUtils.SortByLoops(curveElements);
            if (1 != oCurveLoops.Count)
            {
                return false;
            }

            var oCurveLoopT = oCurveLoops.First();
            // An exception while appending the curves into the CurveLoop makes the profile
            // unsuitable, and so does a loop that stays open.
            try
            {
                var oCurveLoop = new CurveLoop();
                oCurveLoopT.ForEach(pp => oCurveLoop.Append(pp));
                return !oCurveLoop.IsOpen();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the X coordinate of the free end of the plane found by GeRefPlane, or
        /// double.MinValue when the document has no such plane.
        /// </summary>
        private static double GetRefPlaneOffsetX(Document doc)
        {
            return
                GeRefPlane(doc)
                ?.FreeEnd.X
                ??double.MinValue;
        }

        /// <summary>
        /// Returns the first reference plane whose name equals
        /// ClassworkCommand.PROCESSING_PLANE_NAME, or null if there is none.
        /// </summary>
        private static ReferencePlane GeRefPlane(Document doc)
        {
            return
                new FilteredElementCollector(doc)
                .OfClass(typeof(ReferencePlane))
                .Cast<ReferencePlane>().FirstOrDefault
                (
                    pp => pp.Name.Equals
                    (PasteCurb.Common.Commands.ClassworkCommand.PROCESSING_PLANE_NAME)
                );
        }

        /// <summary>
        /// True when every curve's start point lies more than 0.00001 from the given Z, above or
        /// below it. Example at Z = 0: start Z values -0.2 and 0.3 give true; adding one at
        /// 0.000003 gives false.
        /// </summary>
        private static bool IsOpened
        (
            List<Curve> curves
            , double dZeroOffsetAxisZ
        )
        {
            return curves.All(p => Math.Abs(p.GetEndPoint(0).Z - dZeroOffsetAxisZ) > 0.00001);
        }

        /// <summary>
        /// True when every curve's start point lies strictly below the given Z, with no tolerance:
        /// a start Z of -0.000001 passes here, while IsOpened would reject it.
        /// </summary>
        private static bool IsFarEnoughToTheRight
        (
            List<Curve> curves
            , double dZeroOffsetAxisZ
        )
        {
            return curves.All(p => p.GetEndPoint(0).Z < dZeroOffsetAxisZ);
        }

        /// <summary>
        /// The first railing type in the document serves only as a reference for
        /// IsValidNonContinuousRailProfile; with no railing type, nothing can be tested and the
        /// list is empty. The cheap validity filter runs first, so only valid profiles reach
        /// IsSuitableProfile, which opens each family document.
        /// </summary>
        public static List<FamilySymbol> CollectSuitableProfiles(Document doc)
        {
            var oRailingType
                = new FilteredElementCollector(doc)
                .OfClass(typeof(RailingType))
                .Cast<RailingType>()
                .FirstOrDefault();

            if
            (
                null == oRailingType
            )
            {
                return new List<FamilySymbol>();
            }

            return
                new FilteredElementCollector(doc)
                    .OfClass(typeof(FamilySymbol))
                    .OfCategory(BuiltInCategory.OST_Profile)
                    .Cast<FamilySymbol>()
                    .Where(pp => IsValidProfile(oRailingType, pp))
                    .Where(IsSuitableProfile)
                    .ToList();
        }

        private static bool IsValidProfile
        (
            RailingType oRailingTypeT
            , FamilySymbol pp
        )
        {
            return
                oRailingTypeT.RailStructure.IsValidNonContinuousRailProfile(pp.Id);
        }

        /// <summary>
        /// Every railing type in the document, returned as the base ElementType.
        /// </summary>
        public static List<ElementType> CollectAllExistedTypes
            (Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(RailingType))
                .Cast<ElementType>()
                .ToList();
        }

        /// <summary>
        /// Returns null when no profile is given, when the document has no railing type to
        /// duplicate, or when the profile is not valid for the new rail structure; in that last
        /// case the rollback also discards the duplicate.
        /// </summary>
        public static RailingType CreateNewType
        (
            string name
            , FamilySymbol selectedItemFamilySymbol
        )
        {
            var familySymbol = selectedItemFamilySymbol;
            if (null == familySymbol)
                return null;

            var doc
                = familySymbol.Document;

            // Get existed railing type.
            var existedRailingType
                = new FilteredElementCollector(doc)
                .OfClass(typeof(RailingType))
                .Cast<RailingType>()
                .FirstOrDefault();

            if (null == existedRailingType)
                return null;

            RailingType railingType;
            using
            (
                var transaction
                = new Transaction
                    (
                        doc,
                        "Теперьрельса"
                    )
            )
            {
                // All the changes below happen in this one transaction, so either the finished
                // type is committed or nothing is.
                transaction.Start();

                // Duplicate type using its name.
                railingType
                    = existedRailingType.Duplicate(name) as RailingType;

                // In case of my classwork top rail can't be defined.
                railingType.TopRailType = ElementId.InvalidElementId;

                // In case of my classwork hand rails can't be specified.
                railingType.PrimaryHandrailType = ElementId.InvalidElementId;
                railingType.SecondaryHandrailType = ElementId.InvalidElementId;

                // In case of my classwork balusters shouldn't be

                int balustersCount = railingType.BalusterPlacement.BalusterPattern.GetBalusterCount();
                // The count is read once before the loop because each removal shrinks the pattern;
                // removing index 0 that many times empties it, so 3 balusters take 3 removals of
                // index 0.
                for (int i = 0; i < balustersCount; i++)
                {
                    railingType.BalusterPlacement.BalusterPattern.RemoveBaluster(0);
                }

                railingType.BalusterPlacement.PostPattern.EndPost.BalusterFamilyId = ElementId.InvalidElementId;
                railingType.BalusterPlacement.PostPattern.StartPost.BalusterFamilyId = ElementId.InvalidElementId;
                railingType.BalusterPlacement.PostPattern.CornerPost.BalusterFamilyId = ElementId.InvalidElementId;
                // The null-conditional skips setting the hide-top-rail flag when the type has no
                // such parameter.
                railingType.get_Parameter(BuiltInParameter.RAILING_SYSTEM_HIDE_TOP_RAIL)?.Set(1);

                // In case of my classwork non continuous rail must be suitable

                int repetitionsCount = railingType.RailStructure.GetNonContinuousRailCount();
                // Uses the same removal pattern as the baluster loop, so every existing
                // non-continuous rail is removed.
                for (int i = 0; i < repetitionsCount; i++)
                {
                    railingType.RailStructure.RemoveNonContinuousRail(0);
                }

                // The new rail is added with an empty name and zeros for its two numeric
                // arguments, and gets the profile id only after the profile is confirmed valid for
                // this structure.
                var info = railingType.RailStructure.AddNonContinuousRail("", 0, 0);

                if (railingType.RailStructure.IsValidNonContinuousRailProfile(familySymbol.Id))
                {
                    // Assign found profile.
                    info.ProfileId = familySymbol.Id;
                    transaction.Commit();
                }
                else
                {
                    transaction.RollBack();
                    return null;
                }
            }

            return railingType;
        }


        /// <summary>
        /// Runs the same rail scan as IsSuitableRailStructure: a rail above the height tolerance
        /// gives false, but a type with no zero-height rail gives true. Otherwise it opens the
        /// profile family of the last zero-height rail as IsSuitableProfile does, and returns the
        /// IsOpened test alone, that is, whether every sketch curve starts off the Z = 0 level.
        /// </summary>
        public static bool IsProfilePositive(RailingType railingType)
        {
            var oRailStructure
                = railingType.RailStructure;

            NonContinuousRailInfo oNonContinuousRailInfo = null;

            for (int ii = 0; ii < oRailStructure.GetNonContinuousRailCount(); ii++)
            {
                var oNonContinuousRailInfoT = oRailStructure.GetNonContinuousRail(ii);
                if
                (
                    oNonContinuousRailInfoT.Height > 0.00001
                )
                {
                    return false;
                }

                if
                (
                    Math.Abs(oNonContinuousRailInfoT.Height) < 0.00001
                )
                {
                    oNonContinuousRailInfo = oNonContinuousRailInfoT;
                }
            }

            if
            (
                null == oNonContinuousRailInfo
            )
            {
                return true;
            }

            // Resolved through currentDocument, which only IsSuitableType sets; the explicit cast
            // throws if the id names an element that is not a FamilySymbol.
            var oFamilySymbol = (FamilySymbol)currentDocument.GetElement(oNonContinuousRailInfo.ProfileId);

            if
            (
                null == oFamilySymbol
            )
            {
                return false;
            }

            if (!oFamilySymbol.Family.IsEditable)
            {
                return false;
            }

            var oDoc = oFamilySymbol.Document;

            if
            (
                !oFamilySymbol.Category.Id
                .Equals(new ElementId(BuiltInCategory.OST_Profile))
            )
            {
                return false;
            }

            var oFamilyDocument = oDoc.EditFamily(oFamilySymbol.Family);
            var oFamilyManager = oFamilyDocument.FamilyManager;

            FamilyType oFamilyType =
                oFamilyManager.Types.Cast<FamilyType>().Count() == 1
                ? oFamilyManager.Types.Cast<FamilyType>().First()
                : oFamilyManager.Types.Cast<FamilyType>()
                .FirstOrDefault(pp => pp.Name.Equals("0"));

            if
            (
                null == oFamilyType
            )
            {
                oFamilyDocument.Close(false);
                return false;
            }

            bool ccNew3;
            using
            (
                var oTransaction
                = new Transaction
                (
                    oFamilyDocument,
                    Messages.TRANSACTION__NAME__postpone_updating_railing_preview
                )
            )
            {
                oTransaction.Start();

                oFamilyManager.CurrentType = oFamilyType;

                var dZeroOffsetAxisZ = 0.0D;
                List<Curve> curveElements = new FilteredElementCollector(oFamilyDocument)
                    .OfClass(typeof(CurveElement))
                    .Cast<CurveElement>().Select(pp => pp.GeometryCurve)
                    .ToList();
                ccNew3 = IsOpened(curveElements, dZeroOffsetAxisZ);

                oTransaction.RollBack();
            }

            oFamilyDocument.Close(false);

            return ccNew3;
        }

        /// <summary>
        /// Returns the X extent of the profile sketch for the chosen type, or 0 for a family that
        /// is not a profile, is not editable or has no usable type. The type is chosen by the same
        /// single-type-or-"0" rule as in IsSuitableProfile.
        /// </summary>
        public static double Width(FamilySymbol profile)
        {
            var oFamilySymbol = profile;
            if
            (
                !oFamilySymbol.Category.Id
                .Equals(new ElementId(BuiltInCategory.OST_Profile))
            )
            {
                return 0.0D;
            }

            if
            (
                !
                oFamilySymbol.Family.IsEditable
            )
            {
                return 0.0D;
            }

            var oFamilyDocument
                = oFamilySymbol.Document
                .EditFamily
                (
                    oFamilySymbol.Family
                );

            var oFamilyManager = oFamilyDocument.FamilyManager;

            FamilyType oFamilyType =
                oFamilyManager.Types.Cast<FamilyType>().Count() == 1
                ? oFamilyManager.Types.Cast<FamilyType>().First()
                : oFamilyManager.Types.Cast<FamilyType>()
                .FirstOrDefault(pp => pp.Name.Equals("0"));

            if
            (
                null == oFamilyType
            )
            {
                oFamilyDocument.Close(false);
                return 0.0D;
            }

            double dWidth;
            // The finally block closes the family document even when measuring throws, for example
            // when Max runs on an empty list because the family has no curves.
            try
            {
            using
            (
                var oTransaction
                = new Transaction
                (
                    oFamilyDocument,
                    Messages.TRANSACTION__NAME__postpone_updating_railing_preview
                )
            )
            {
                oTransaction.Start();

                oFamilyManager.CurrentType = oFamilyType;

                var curveElements = new FilteredElementCollector(oFamilyDocument)
                    .OfClass(typeof(CurveElement))
                    .Cast<CurveElement>()
                    .Select(pp => pp.GeometryCurve)
                    .ToList();

                // Tessellated points include points along arcs and splines, so a curve that bulges
                // widens the result. Example: points with X from -0.1 to 0.15 give a width of
                // 0.25.
                var vertices = curveElements.SelectMany(pp => pp.Tessellate()).ToList();
                double dWidthX = vertices.Max(p => p.X) - vertices.Min(p => p.X);

                dWidth = dWidthX;

                oTransaction.RollBack();
            }
            }
            finally
            {
            oFamilyDocument.Close(false);
            }

            return dWidth;
        }

        /// <summary>
        /// Builds a ProfileInfo from the same X width that Width computes and from a side. The side
        /// is LEFT when every sketch curve starts more than 0.00001 from Z = -double.Epsilon, which
        /// acts as the Z = 0 test, and RIGHT otherwise. Returns null in the cases where Width
        /// returns 0.
        /// </summary>
        public static ProfileInfo GetInfo(FamilySymbol profile)
        {
            var oFamilySymbol = profile;

            if
            (
                !oFamilySymbol.Category.Id
                .Equals(new ElementId(BuiltInCategory.OST_Profile))
            )
            {
                return null;
            }

            if
            (
                !
                oFamilySymbol.Family.IsEditable
            )
            {
                return null;
            }

            var oFamilyDocument
                = oFamilySymbol.Document
                .EditFamily
                (
                    oFamilySymbol.Family
                );

            var oFamilyManager = oFamilyDocument.FamilyManager;

            FamilyType oFamilyType =
                oFamilyManager.Types.Cast<FamilyType>().Count() == 1
                ? oFamilyManager.Types.Cast<FamilyType>().First()
                : oFamilyManager.Types.Cast<FamilyType>()
                .FirstOrDefault(pp => pp.Name.Equals("0"));

            if
            (
                null == oFamilyType
            )
            {
                oFamilyDocument.Close(false);
                return null;
            }

            double dWidth;
            bool bIsPositive;
            using
            (
                var oTransaction
                = new Transaction
                (
                    oFamilyDocument,
                    Messages.TRANSACTION__NAME__postpone_updating_railing_preview
                )
            )
            {
                oTransaction.Start();

                oFamilyManager.CurrentType = oFamilyType;

                var curveElements = new FilteredElementCollector(oFamilyDocument)
                    .OfClass(typeof(CurveElement))
                    .Cast<CurveElement>()
                    .Select(pp => pp.GeometryCurve)
                    .ToList();

                var vertices = curveElements.SelectMany(pp => pp.Tessellate()).ToList();
                double dWidthX = vertices.Max(p => p.X) - vertices.Min(p => p.X);

                dWidth = dWidthX;

                bIsPositive = IsOpened(curveElements, -double.Epsilon);

                oTransaction.RollBack();
            }

            oFamilyDocument.Close(false);

            return
                new ProfileInfo
                    (
                        dWidth,
                        bIsPositive ? ProfileSide.LEFT : ProfileSide.RIGHT
                    );
        }

        /// <summary>
        /// Returns the profile of the last rail within the 0.00001 height tolerance. Returns
        /// InvalidElementId when any rail is above the tolerance or when no rail is at zero height;
        /// heights below -0.00001 are skipped.
        /// </summary>
        public static ElementId GetProfileId(RailingType railingType)
        {
            var oRailStructure
                = railingType.RailStructure;

            NonContinuousRailInfo oNonContinuousRailInfo = null;
            for (int i = 0; i < oRailStructure.GetNonContinuousRailCount(); i++)
            {
                var oNonContinuousRailInfoT = oRailStructure.GetNonContinuousRail(i);
                if (oNonContinuousRailInfoT.Height > 0.00001)
                {
                    return ElementId.InvalidElementId;
                }

                if (Math.Abs(oNonContinuousRailInfoT.Height) < 0.00001)
                {
                    oNonContinuousRailInfo = oNonContinuousRailInfoT;
                }
            }

            if (null == oNonContinuousRailInfo)
            {
                return ElementId.InvalidElementId;
            }

            return oNonContinuousRailInfo.ProfileId;
        }

        /// <summary>
        /// An invalid id yields a null symbol, and then no info is returned.
        /// </summary>
        public static ProfileInfo GetInfo(RailingType railingType)
        {
            var oDoc = railingType.Document;
            var profileId = GetProfileId(railingType);
            var profile = oDoc.GetElement(profileId) as FamilySymbol;
            return profile == null ? null : GetInfo(profile);
        }
    }
}
