/*
 * Checks Revit railing types, and the Generic Model profile families they use, to see whether they
 * fit a single flat profile rail with no balusters, posts or handrails. It can also build such a
 * type from a chosen profile and read a profile's width and side. Profile geometry is read by
 * opening the family for editing, setting the wanted family type inside a transaction that is
 * always rolled back, and then closing the family without saving. IsSuitableType stores the
 * railing's document in doc_, and IsProfilePositive later reads doc_ to resolve the profile
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PasteCurb.Common.Constants;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using PasteCurb.Utils.GeomUtilsNS;
using FamilyType = Autodesk.Revit.DB.FamilyType;

namespace PasteCurb.Common.RailingTypeManagerNS;

public static class RailingTypeManager
{
    /// <summary>
    /// Set only by IsSuitableType; IsProfilePositive and theOneNonContinuousRailIsSuitable resolve
    /// profile ids through it, so IsSuitableType must have run first for the right document.
    /// </summary>
    private static Document doc_;

    public static bool IsSuitableType(RailingType railingType)
    {
        // Assigned before the && chain because its last test resolves the profile element through
        // doc_.
        doc_ = railingType.Document;
        // The chain short-circuits, so the costly family-opening check in
        // theOneNonContinuousRailIsSuitable only runs after every cheaper test has passed.
        return railingType.RailStructure.GetNonContinuousRailCount() > 0 &&
               railingType.TopRailType.Equals(ElementId.InvalidElementId) &&
               railingType.PrimaryHandRailPosition.Equals(HandRailPosition.None) &&
               railingType.SecondaryHandRailPosition.Equals(HandRailPosition.None) &&
               balusterPatternIsSuitable(railingType) &&
               railingType.BalusterPlacement.PostPattern.CornerPost.BalusterFamilyId.Equals(ElementId.InvalidElementId) &&
               railingType.BalusterPlacement.PostPattern.EndPost.BalusterFamilyId.Equals(ElementId.InvalidElementId) &&
               railingType.BalusterPlacement.PostPattern.StartPost.BalusterFamilyId.Equals(ElementId.InvalidElementId) &&
               theOneNonContinuousRailIsSuitable(railingType);

    }

    /// <summary>
    /// Accepts an empty pattern, or a pattern whose one slot has no family assigned; two or more
    /// slots always fail.
    /// </summary>
    private static bool balusterPatternIsSuitable(RailingType railingType)
    {
        var balusterPattern = railingType.BalusterPlacement.BalusterPattern;
        var nBalusters = balusterPattern.GetBalusterCount();
        if (nBalusters > 1)
            return false;
        if (nBalusters == 0)
            return true;

        return nBalusters == 1 &&
               balusterPattern.GetBaluster(0).BalusterFamilyId.Equals(ElementId.InvalidElementId);
    }

    /// <summary>
    /// Every rail higher than RC.SmallLengthInFeet rejects the type; a rail whose height is within
    /// that tolerance of zero is the profile rail, and the last such rail wins. For heights {0,
    /// -0.5}, the 0 rail is chosen and the -0.5 rail is ignored; for {0, 1}, the result is false.
    /// </summary>
    private static bool theOneNonContinuousRailIsSuitable(RailingType railingType)
    {
        var railStructure = railingType.RailStructure;
        NonContinuousRailInfo mainProfileInfo = null;
        for (var i = 0; i < railStructure.GetNonContinuousRailCount(); ++i)
        {
            var railStructureRailStructureRailInfo = railStructure.GetNonContinuousRail(i);
            if (railStructureRailStructureRailInfo.Height > RC.SmallLengthInFeet)
                return false;
            if (Math.Abs(railStructureRailStructureRailInfo.Height) < RC.SmallLengthInFeet)
                mainProfileInfo = railStructureRailStructureRailInfo;
        }

        if (mainProfileInfo == null)
            return false;

        // The profile must also be valid for rails, sit at almost zero offset and pass the
        // geometry check in isSuitableSymbol.
        return railingType.RailStructure.IsValidNonContinuousRailProfile(mainProfileInfo.ProfileId) &&
               Math.Abs(mainProfileInfo.Offset) < RC.SmallLengthInFeet &&
               isSuitableSymbol(doc_.GetElement(mainProfileInfo.ProfileId) as FamilySymbol);
    }


    /// <summary>
    /// Opens the profile family, temporarily switches to the single type (or the type named
    /// RC.ProfileTypeName when there are several), and collects all curve geometry. The profile is
    /// accepted only if it lies wholly on one side of X = 0 and its curves form exactly one closed
    /// loop.
    /// </summary>
    private static bool isSuitableSymbol(FamilySymbol profileFam)
    {
        if (profileFam == null) return false;
        if (!profileFam.Family.IsEditable)
            return false;

        var profileDoc = profileFam.Document;
        if (!profileFam.Category.Id.Equals(new ElementId(BuiltInCategory.OST_GenericModel)))
            return false;
        var famDoc = profileDoc.EditFamily(profileFam.Family);
        var familyManager = famDoc.FamilyManager;
        // With one type that type is used whatever its name; with several, only a type named
        // RC.ProfileTypeName is accepted.
        var type = famDoc.FamilyManager.Types.Cast<FamilyType>().Count() == 1
            ? famDoc.FamilyManager.Types.Cast<FamilyType>().First()
            : famDoc.FamilyManager.Types
                .Cast<FamilyType>().FirstOrDefault(e => e.Name.Equals(RC.ProfileTypeName));
        if (type == null)
        {
            // The family document opened by EditFamily is closed without saving on every exit
            // path.
            famDoc.Close(false);
            return false;
        }

        var trans = new Transaction(famDoc);
        bool isSuitable;
        List<Curve> curves;
        try
        {
            trans.Start(RC.ReferencePlaneInProfileDataFamilyCreatingName);
            familyManager.CurrentType = type;
            const double offsetOfX = 0;
            curves = new FilteredElementCollector(famDoc).OfClass(typeof(CurveElement)).Cast<CurveElement>()
                .Select(e => e.GeometryCurve)
                .ToList();
            // The non-short-circuit | evaluates both side tests; either side is enough.
            isSuitable = isNegativeRotationSweep(curves, offsetOfX) |
                         isPositiveRotationSweep(curves, offsetOfX);
            // The rollback discards the CurrentType change, so the family is left as it was.
            trans.RollBack();
        }
        finally
        {
            trans.Dispose();
        }

        famDoc.Close(false);
        if (!isSuitable) return false;

        // GeomUtils.SortByLoops must group the curves into exactly one loop; two separate outlines
        // fail here.
        var loops = GeomUtils.SortByLoops(curves);
        if (loops.Count != 1) return false;
        var onlyLoop = loops.First();
        try
        {
            var curveLoop = new CurveLoop();
            onlyLoop.ForEach(curve => curveLoop.Append(curve));
            // Append throws when consecutive curves do not join, and the catch turns that into
            // false.
            return !curveLoop.IsOpen();
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Returns double.MinValue when the family has no reference plane named
    /// RC.ProfileCrossSectionPlaneName.
    /// </summary>
    private static double borderXOfProfileFamily(Document profileDoc) =>
        referencePlaneOfProfileFamilyDocumentFrom(profileDoc)?.FreeEnd.X ?? double.MinValue;

    private static ReferencePlane referencePlaneOfProfileFamilyDocumentFrom(Document profileDoc) =>
        new FilteredElementCollector(profileDoc).OfClass(typeof(ReferencePlane))
            .Cast<ReferencePlane>().FirstOrDefault(e => RC.ProfileCrossSectionPlaneName.Equals(e.Name));

    /// <summary>
    /// True when every tessellated point has X greater than offsetOfX minus the tolerance, i.e. the
    /// profile sits on the +X side; with offset 0, a point at X = -0.5 fails.
    /// </summary>
    private static bool isNegativeRotationSweep(List<Curve> curves, double offsetOfX) =>
        curves.All(curve => curve.Tessellate().ToList().All(point => point.X > offsetOfX - RC.SmallLengthInFeet));

    /// <summary>
    /// The mirror test: every point must lie below offsetOfX plus the tolerance, on the -X side.
    /// </summary>
    private static bool isPositiveRotationSweep(List<Curve> curves, double offsetOfX) =>
        curves.All(curve => curve.Tessellate().ToList().All(point => point.X < offsetOfX + RC.SmallLengthInFeet));

    /// <summary>
    /// The first railing type in the document only serves to ask which symbols are valid rail
    /// profiles. If none exists, an empty list is returned. Each symbol that passes that test is
    /// then opened as a family by isSuitableSymbol.
    /// </summary>
    public static List<FamilySymbol> CollectSuitableProfiles(Document doc)
    {
        var railingType =
            new FilteredElementCollector(doc).OfClass(typeof(RailingType)).Cast<RailingType>()
                .FirstOrDefault();
        if (railingType == null) return new List<FamilySymbol>();
        return new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol))
            .OfCategory(BuiltInCategory.OST_GenericModel).Cast<FamilySymbol>()
            .Where(e => isSuitableProfile(railingType, e))
            .Where(isSuitableSymbol)
            .ToList();
    }

    private static bool isSuitableProfile(RailingType type, FamilySymbol profile) =>
        type.RailStructure.IsValidNonContinuousRailProfile(profile.Id);


    /// <summary>
    /// Returns every railing type, suitable or not, typed as ElementType.
    /// </summary>
    public static List<ElementType> CollectAllExistedTypes(Document doc) => new FilteredElementCollector(doc)
        .OfClass(typeof(RailingType)).Cast<ElementType>().ToList();

    /// <summary>
    /// Duplicates the document's first railing type under the given name. It then strips the top
    /// rail, handrails, balusters and posts and adds one rail carrying the chosen profile. Returns
    /// null when the document has no railing type, or when the profile is not a valid rail profile,
    /// in which case the duplicate is rolled back.
    /// </summary>
    public static RailingType? CreateNewType(string name, FamilySymbol selectedItemFamilySymbol)
    {
        var doc = selectedItemFamilySymbol.Document;
        var selectedRailingType = new FilteredElementCollector(doc).OfClass(typeof(RailingType))
            .Cast<RailingType>().FirstOrDefault();
        if (selectedRailingType == null) return null;

        var railingTypeTransaction = new Transaction(doc);
        RailingType? newRailingType;
        try
        {
            railingTypeTransaction.Start(RC.ActuallyCreateNewRailingTypeWithUserInputName);
            newRailingType = selectedRailingType.Duplicate(name) as RailingType;

            newRailingType!.TopRailType = ElementId.InvalidElementId;
            newRailingType.PrimaryHandrailType = ElementId.InvalidElementId;
            newRailingType.SecondaryHandrailType = ElementId.InvalidElementId;
            var balusterPattern = newRailingType.BalusterPlacement.BalusterPattern;

            var nBalusters = balusterPattern.GetBalusterCount();
            for (var i = 0; i < nBalusters; i++)
            {
                // The count is read once and index 0 is removed each time, because the remaining
                // balusters shift down after every removal.
                balusterPattern.RemoveBaluster(0);
            }
            newRailingType.BalusterPlacement.PostPattern.EndPost.BalusterFamilyId = ElementId.InvalidElementId;
            newRailingType.BalusterPlacement.PostPattern.StartPost.BalusterFamilyId = ElementId.InvalidElementId;
            newRailingType.BalusterPlacement.PostPattern.CornerPost.BalusterFamilyId = ElementId.InvalidElementId;

            // Only applied when the type has this parameter; the null-conditional skips types
            // without it.
            newRailingType.get_Parameter(BuiltInParameter.HOST_STRUCTURAL_TYPE_PARAM)?.Set(Convert.ToInt32(Autodesk.Revit.DB.Structure.StructuralType.Beam));

            var nNonContinuousRails = newRailingType.RailStructure.GetNonContinuousRailCount();
            for (var i = 0; i < nNonContinuousRails; ++i)
            {
                newRailingType.RailStructure.RemoveNonContinuousRail(0);
            }

            // The new rail uses the RC height and offset constants; with a height inside the
            // tolerance, the other methods here can find it as the profile rail.
            var info = newRailingType.RailStructure.AddNonContinuousRail(RC.ProfileNode,
                RC.ProfileHeightInFeet, RC.ProfileStartOffsetInFeet);

            if (newRailingType.RailStructure.IsValidNonContinuousRailProfile(selectedItemFamilySymbol.Id))
            {
                info.ProfileId = selectedItemFamilySymbol.Id;

                railingTypeTransaction.Commit();
            }
            else
            {
                railingTypeTransaction.RollBack();
                return null;
            }
        }
        finally
        {
            railingTypeTransaction.Dispose();
        }

        return newRailingType;
    }
    
    /// <summary>
    /// Uses the same rail scan as theOneNonContinuousRailIsSuitable, but returns true when no rail
    /// is at height zero and false when any rail is raised. Otherwise it reports whether the
    /// profile lies on the +X side.
    /// </summary>
    public static bool IsProfilePositive(RailingType railingType)
    {
        var railStructure = railingType.RailStructure;
        NonContinuousRailInfo? mainProfileInfo = null;
        for (var i = 0; i < railStructure.GetNonContinuousRailCount(); ++i)
        {
            var structureRailInfo = railStructure.GetNonContinuousRail(i);
            if (structureRailInfo.Height > RC.SmallLengthInFeet)
                return false;
            if (Math.Abs(structureRailInfo.Height) < RC.SmallLengthInFeet)
                mainProfileInfo = structureRailInfo;
        }

        if (mainProfileInfo == null) return true;
        // Resolves through doc_, so IsSuitableType must already have been called for a type in the
        // same document.
        var profileFam = (FamilySymbol)doc_.GetElement(mainProfileInfo.ProfileId);
        if (profileFam == null) return false;

        if (!profileFam.Family.IsEditable)
            return false;

        var profileDoc = profileFam.Document;
        if (!profileFam.Category.Id.Equals(new ElementId(BuiltInCategory.OST_GenericModel)))
            return false;
        var famDoc = profileDoc.EditFamily(profileFam.Family);
        var familyManager = famDoc.FamilyManager;
        var type = famDoc.FamilyManager.Types.Cast<FamilyType>().Count() == 1
            ? famDoc.FamilyManager.Types.Cast<FamilyType>().First()
            : famDoc.FamilyManager.Types
                .Cast<FamilyType>().FirstOrDefault(e => e.Name.Equals(RC.ProfileTypeName));
        if (type == null)
        {
            famDoc.Close(false);
            return false;
        }

        var trans = new Transaction(famDoc);
        bool isPositive;
        try
        {
            trans.Start(RC.ReferencePlaneInProfileDataFamilyCreatingName);
            familyManager.CurrentType = type;
            const double offsetOfX = 0;
            isPositive = isNegativeRotationSweep(new FilteredElementCollector(famDoc)
                .OfClass(typeof(CurveElement))
                .Cast<CurveElement>().Select(e => e.GeometryCurve).ToList(), offsetOfX);
            trans.RollBack();
        }
        finally
        {
            trans.Dispose();
        }

        famDoc.Close(false);
        return isPositive;
    }

    /// <summary>
    /// Returns 0 for a symbol that is not a Generic Model, belongs to a non-editable family or
    /// lacks a usable type. Otherwise it returns the Y extent of all tessellated curve points.
    /// </summary>
    public static double Width(FamilySymbol profile)
    {
        var profileDoc = profile.Document;
        if (!profile.Category.Id.Equals(new ElementId(BuiltInCategory.OST_GenericModel)))
        {
            return 0;
        }

        if (!profile.Family.IsEditable)
        {
            return 0;
        }

        var famDoc = profileDoc.EditFamily(profile.Family);
        var familyManager = famDoc.FamilyManager;
        var type = famDoc.FamilyManager.Types.Cast<FamilyType>().Count() == 1
            ? famDoc.FamilyManager.Types.Cast<FamilyType>().First()
            : famDoc.FamilyManager.Types
                .Cast<FamilyType>().FirstOrDefault(e => e.Name.Equals(RC.ProfileTypeName));
        if (type == null)
        {
            famDoc.Close(false);
            return 0;
        }

        var trans = new Transaction(famDoc);
        double width;
        try
        {
            trans.Start(RC.ReferencePlaneInProfileDataFamilyCreatingName);
            familyManager.CurrentType = type;
            var points = new FilteredElementCollector(famDoc)
                .OfClass(typeof(CurveElement))
                .Cast<CurveElement>().Select(e => e.GeometryCurve).ToList()
                .SelectMany(e => e.Tessellate()).ToList();
            // For points whose Y values run from -0.1 to 0.2, the width is 0.3. With no curve
            // elements, Max throws, and the finally block still disposes the transaction and
            // closes the family.
            width = points.Max(e => e.Y) - points.Min(e => e.Y);
            trans.RollBack();
        }
        finally
        {
            trans.Dispose();
            famDoc.Close(false);
        }

        return width;
    }

    /// <summary>
    /// Returns the same Y-extent width as Width together with the profile side, or null under the
    /// same rejection rules.
    /// </summary>
    public static ProfileInfo? GetInfo(FamilySymbol profile)
    {
        var profileDoc = profile.Document;
        if (!profile.Category.Id.Equals(new ElementId(BuiltInCategory.OST_GenericModel)))
        {
            return null;
        }

        if (!profile.Family.IsEditable)
        {
            return null;
        }

        var famDoc = profileDoc.EditFamily(profile.Family);
        var familyManager = famDoc.FamilyManager;
        var type = famDoc.FamilyManager.Types.Cast<FamilyType>().Count() == 1
            ? famDoc.FamilyManager.Types.Cast<FamilyType>().First()
            : famDoc.FamilyManager.Types
                .Cast<FamilyType>().FirstOrDefault(e => e.Name.Equals(RC.ProfileTypeName));
        if (type == null)
        {
            famDoc.Close(false);
            return null;
        }

        var trans = new Transaction(famDoc);
        double width;
        bool sideIsZero;
        try
        {
            trans.Start(RC.ReferencePlaneInProfileDataFamilyCreatingName);
            familyManager.CurrentType = type;
            var curves = new FilteredElementCollector(famDoc)
                .OfClass(typeof(CurveElement))
                .Cast<CurveElement>().Select(e => e.GeometryCurve).ToList();
            var points = curves
                .SelectMany(e =>
                    e.Tessellate()).ToList();
            width = points.Max(e => e.Y) - points.Min(e => e.Y);
            // An offset of -double.Epsilon gives essentially the same threshold as 0, namely
            // -RC.SmallLengthInFeet; a profile wholly on +X maps to Positive and any other to
            // Negative.
            sideIsZero = isNegativeRotationSweep(curves, -double.Epsilon);
            trans.RollBack();
        }
        finally
        {
            trans.Dispose();
        }

        famDoc.Close(false);
        return new ProfileInfo(width, sideIsZero ? ProfileSide.Positive : ProfileSide.Negative);
    }

    /// <summary>
    /// Returns InvalidElementId when any rail is raised above the tolerance or when no rail sits at
    /// height zero; otherwise it returns the id of the last zero-height rail's profile.
    /// </summary>
    public static ElementId GetProfileId(this RailingType railingType)
    {

        var railStructure = railingType.RailStructure;
        NonContinuousRailInfo? mainProfileInfo = null;
        for (var i = 0; i < railStructure.GetNonContinuousRailCount(); ++i)
        {
            var railStructureRailInfo = railStructure.GetNonContinuousRail(i);
            if (railStructureRailInfo.Height > RC.SmallLengthInFeet)
                return ElementId.InvalidElementId;
            if (Math.Abs(railStructureRailInfo.Height) < RC.SmallLengthInFeet)
                mainProfileInfo = railStructureRailInfo;
        }

        return mainProfileInfo == null? ElementId.InvalidElementId : mainProfileInfo.ProfileId;
    }

    /// <summary>
    /// When the type has no usable profile, the lookup yields null and no info is returned.
    /// </summary>
    public static ProfileInfo GetInfo(RailingType railingType)
    {
        // Reads the document from the railing type itself rather than from doc_.
        var document = railingType.Document;
        var profileId = GetProfileId(railingType);
        var profileFam = document.GetElement(profileId) as FamilySymbol;
        if (profileFam == null) return null;
        
        return GetInfo(profileFam);
    }

    /// <summary>
    /// True when the type, with its profile as it now is, can no longer carry a curb.
    /// </summary>
    public static bool IsExistsProfileInHost(this RailingType railingType) => !IsSuitableType(railingType);
}
