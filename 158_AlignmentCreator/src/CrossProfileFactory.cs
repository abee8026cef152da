/*
 * Builds CrossProfile cross-section shapes as open CurveLoops centred in a local vertical plane.
 * Shapes come either from straight lines made from a width and a slope or angle, or from the model
 * curves of a loaded family type. LoadProfilesFromDocument gathers Generic Model and Topography
 * family symbols and converts each one through CreateFamilySymbolProfile. It stores the results in
 * the static CachedProfiles list, which keeps its entries between calls and holds at most one
 * entry per symbol id. Names of families it processes are taken out of PendingFamilyNames.
 */
using DirectShapeGeometry = AlignmentCreator.GeometryConverter; // 068's GeometryConverter (the tool's static geometry conversions), the same class
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using AlignmentCreator.Common.Modes.CrossSectionsMode.AlignToEdge.Data;
using AlignmentCreator.MVVM.Views.UserControls.Windows;
using AlignmentCreator.Geometry.Curves;

internal static class CrossProfileFactory
{
    /// <summary>
    /// Each loaded symbol's family name is removed from this list, and empty names are dropped at
    /// the end of every load.
    /// </summary>
    public static List<string> PendingFamilyNames = new List<string>();
    /// <summary>
    /// Pairs each symbol with its converted profile. The profile is null when the family could not
    /// be converted. Such entries stay cached but are filtered out of the returned list.
    /// </summary>
    public static List<(FamilySymbol, CrossProfile)> CachedProfiles = new List<(FamilySymbol, CrossProfile)>();
    /// <summary>
    /// The slope arrives in internal units and is converted to degrees and then radians. The line
    /// is lengthened by 1/cos(angle) so that its horizontal extent stays at the requested width.
    /// For example, width 10 at 45° gives a line of about 14.14.
    /// </summary>
    public static CrossProfile CreateCrossSlopeProfile(double width, double slope)
    {
        var angle = GeneralExtensions.ToRadians(UnitUtils.ConvertFromInternalUnits(slope, UnitTypeId.SlopeDegrees));
        width /= Math.Cos(angle);
        // The clamp is applied after lengthening, so even a zero width yields a line that
        // Line.CreateBound accepts.
        if (width < GeometrySettings.ShortCurveTolerance)
            width = GeometrySettings.ShortCurveTolerance;
        // The line is centred on the origin, so Evaluate(0.5, true) returns the origin and the
        // rotation about Y keeps it centred.
        var line = Line.CreateBound(XYZ.BasisX.Negate() * width / 2, XYZ.BasisX * width / 2);
        line = line.CreateTransformed(Transform.CreateRotationAtPoint(XYZ.BasisY, angle, line.Evaluate(0.5, true))) as Line;
        var loop = CurveLoop.Create(new List<Curve>() {line});
        return new CrossProfile()
        {
            ProfileLoop = loop,
            Width = GeneralExtensions.GetProjectionWidth(loop),
            Slope = slope,
            IsDefaultProfile = true,
            ProfileType = ProfileType.CrossSlope,
            MaintainTransitionShape = false,
            AlignToEdgeSettings = new AlignToEdgeSettings(),
        };
    }
    /// <summary>
    /// Unlike the cross-slope case, the angle is used directly in radians and the width is not
    /// divided by its cosine. The line keeps the given length and tilts in place. At width 10 and
    /// angle π/3, its X extent is 5. Slope stores this angle.
    /// </summary>
    public static CrossProfile CreateBreakPointProfile(double width, double angle, bool maintainTransitionShape)
    {
        if (width < GeometrySettings.ShortCurveTolerance)
            width = GeometrySettings.ShortCurveTolerance;
        var line = Line.CreateBound(XYZ.BasisX.Negate() * width / 2, XYZ.BasisX * width / 2);
        line = line.CreateTransformed(Transform.CreateRotationAtPoint(XYZ.BasisY, angle, line.Evaluate(0.5, true))) as Line;
        var loop = CurveLoop.Create(new List<Curve>() {line});
        return new CrossProfile()
        {
            ProfileLoop = loop,
            Width = GeneralExtensions.GetProjectionWidth(loop),
            Slope = angle,
            IsDefaultProfile = true,
            ProfileType = ProfileType.BreakPoint,
            MaintainTransitionShape = maintainTransitionShape,
            AlignToEdgeSettings = new AlignToEdgeSettings(),
        };
    }
    public static List<CrossProfile> LoadProfilesFromDocument(Document document)
    {
        if (CachedProfiles == null)
            CachedProfiles = new List<(FamilySymbol, CrossProfile)>();
        try
        {
            // Drops entries whose symbol was deleted or belongs to a closed document, then keeps
            // only the first entry per id. If touching a stale entry throws, the cache is reset.
            CachedProfiles = CachedProfiles.Where(entry => entry.Item1 != null && entry.Item1.IsValidObject)
                .GroupBy(entry => entry.Item1.Id)
                .Select(group => group.First()).ToList();
        }
        catch
        {
            CachedProfiles = new List<(FamilySymbol, CrossProfile)>();
        }

        var candidates = new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
            .Where(symbol => symbol.Category != null)
            .Where(symbol => symbol.Category.CategoryType == CategoryType.Model)
            .ToList();
        // Only Generic Model and Topography symbols are used. Merging, de-duplicating and sorting
        // by family name and then type name give a stable processing order.
        var usable = candidates.Where(symbol => symbol.Category.Id == new ElementId(BuiltInCategory.OST_GenericModel)).ToList();
        var unusable = candidates.Where(symbol => symbol.Category.Id == new ElementId(BuiltInCategory.OST_Topography)).ToList();
        var symbols = new List<FamilySymbol>();
        symbols.AddRange(usable);
        symbols.AddRange(unusable);
        symbols = new List<FamilySymbol>(symbols.GroupBy(symbol => symbol.Id).Select(group => group.First()).OrderBy(symbol => symbol.Family.Name)
            .ThenBy(symbol => symbol.Name));
        if (CollectionUtilities.AnyItems(symbols))
        {
            ThemeBrushes.IsThemeEnabled = false;
            var progressWindow = new ProgressWindow(new UIDocument(document).Application);
            progressWindow.progressBar.Maximum = symbols.Count;
            progressWindow.Show();
            foreach (var symbol in symbols)
            {
                // Closing the progress window stops the loop. Symbols not yet reached keep
                // whatever cache entry they already had.
                if (ProgressWindow.IsWindowClosed)
                    break;
                var profile = CreateFamilySymbolProfile(symbol);
                // An existing entry for the same symbol is replaced, so each load re-reads the
                // family rather than reusing the old profile.
                var existing = CachedProfiles.FirstOrDefault(entry => entry.Item1.Id == symbol.Id);
                if (existing.Item1 != null)
                    CachedProfiles.Remove(existing);
                CachedProfiles.Add((symbol, profile));
                progressWindow?.UpdateProgressBar(symbols.IndexOf(symbol));
            }

            symbols.ForEach(symbol => PendingFamilyNames.Remove(symbol.FamilyName));
            ThemeBrushes.IsThemeEnabled = true;
            try
            {
                progressWindow?.Close();
            }
            catch
            {
            }
        }

        PendingFamilyNames = PendingFamilyNames.Where(name => !string.IsNullOrEmpty(name)).ToList();
        // Pruned again because the loop added new entries.
        CachedProfiles = CachedProfiles.Where(entry => entry.Item1.IsValidObject)
            .GroupBy(entry => entry.Item1.Id)
            .Select(group => group.First()).ToList();
        // Failed conversions are skipped, as are profiles whose symbol does not resolve in this
        // document. The cache can hold symbols from other documents.
        var profiles = CachedProfiles.Select(entry => entry.Item2).Where(profile => profile != null && profile.ProfileLoop != null)
            .Where(profile => document.GetElement(profile.SymbolId) != null)
            .ToList();
        // The profile type is reasserted for every returned profile.
        profiles.ForEach(profile => { profile.ProfileType = ProfileType.FamilySymbolProfile; });
        return profiles;
    }
    /// <summary>
    /// Returns null for an invalid symbol and for any failure, because exceptions are swallowed.
    /// </summary>
    public static CrossProfile CreateFamilySymbolProfile(FamilySymbol symbol)
    {
        if (symbol?.IsValidObject != true)
            return null;
        // Titles are recorded before EditFamily, so a family document that was already open is
        // left open afterwards.
        var openTitles = symbol.Document.Application.Documents.Cast<Document>()
            .Where(openDocument => openDocument.IsValidObject)
            .Select(openDocument => openDocument.Title).ToList();
        Document familyDocument = null;
        CrossProfile result = null;
        try
        {
            familyDocument = symbol.Document.EditFamily(symbol.Family);
            List<Curve> curves;
            var familyType = familyDocument.FamilyManager.Types.Cast<FamilyType>()
                .FirstOrDefault(type => type.Name == symbol.Name);
            if (familyType != null)
            {
                // Makes the symbol's type current so that its curves reflect that type's
                // parameters. A transaction is opened only when needed. Curves are read in the
                // finally block, even if switching the type fails, and the change is then rolled
                // back.
                var transaction = new Transaction(familyDocument);
                var startTransaction = !familyDocument.IsModifiable;
                if (startTransaction)
                    transaction.Start(ResourceStrings.rg(102794141));
                try
                {
                    familyDocument.FamilyManager.CurrentType = familyType;
                }
                catch (Exception)
                {
                }
                finally
                {
                    curves = new FilteredElementCollector(familyDocument).OfClass(typeof(CurveElement)).Cast<CurveElement>()
                        .Select(element => element.GeometryCurve).ToList();
                    var started = transaction.HasStarted();
                    if (started)
                        transaction.RollBack();
                }
            }
            else
                curves = new FilteredElementCollector(familyDocument).OfClass(typeof(CurveElement)).Cast<CurveElement>()
                    .Select(element => element.GeometryCurve).ToList();
            // Needs at least one curve, no null curve, and no curve shorter than the tolerance.
            if (CollectionUtilities.AnyItems(curves) && curves.All(curve => curve != null) && !curves.Any(curve => curve.Length < GeometrySettings.ShortCurveTolerance))
            {
                curves = curves.OrderBy(curve => curve.Length).ToList();
                curves = CurveFunctions.SortCurvesContiguous(curves);
                var loops = CurveFunctions.CreateCurveLoops(curves, false, null).ToList();
                // Only a single open chain is accepted. Closed outlines or disconnected pieces
                // produce no profile.
                if (loops.Count.Equals(1) && loops.First().IsOpen())
                {
                    var loop = loops.First().TranslateToZ(0);
                    try
                    {
                        // If simplifying throws, the unsimplified loop is kept.
                        loop = CurveLoop.Create(CurveFunctions.Simplify(loop));
                    }
                    catch
                    {
                    }

                    if (loop != null)
                    {
                        // Orients the chain left to right. A chain running from X=5 to X=-5 has
                        // each curve reversed and the order flipped, so it runs from -5 to 5.
                        var isReversed = loop.First().GetEndPoint(0).X > loop.Last().GetEndPoint(1).X;
                        if (isReversed)
                        {
                            var reversed = loop.ToList();
                            reversed = reversed.Select(curve => curve.CreateReversed()).ToList();
                            reversed = Enumerable.Reverse(reversed).ToList();
                            loop = CurveFunctions.CreateCurveLoops(reversed, false, null).FirstOrDefault();
                        }

                        // Shapes that fold back in X are rejected.
                        if (loop != null && IsMonotonicInX(loop))
                        {
                            // The plan chord from start to end is rounded to 9 digits before
                            // normalising. A 90° turn about it through the origin lifts the flat
                            // shape into the vertical plane holding the chord. For a chord along
                            // X, Y maps onto Z.
                            var direction = DirectShapeGeometry.RoundVertices(loop.Last().GetEndPoint(1).Flat(0)
                                .Subtract(
                                    loop.First().GetEndPoint(0).Flat(0)), 9).Normalize();
                            loop = CurveLoop.CreateViaTransform(loop,
                                Transform.CreateRotationAtPoint(direction, Math.PI / 2, XYZ.Zero));
                            result = new CrossProfile()
                            {
                                IsDefaultProfile = false,
                                ProfileLoop = loop,
                                Slope = 0,
                                Width = GeneralExtensions.GetProjectionWidth(loop),
                                SymbolId = symbol.Id,
                                ProfileType = ProfileType.FamilySymbolProfile,
                                MaintainTransitionShape = false,
                                AlignToEdgeSettings = new AlignToEdgeSettings()
                            };
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // When EditFamily failed, familyDocument is null. In that case closeDocument is true,
            // and the Close call throws into the empty catch. Close(false) discards any edits.
            var closeDocument = !openTitles.Any(title => title == familyDocument?.Title);
            if (closeDocument)
            {
                try
                {
                    familyDocument.Close(false);
                }
                catch
                {
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Compares only curve endpoints, so an arc bulging backwards between them passes. Equal X
    /// values are allowed. For example, -5, 0, 0, 5 passes, while -5, 2, 1 fails at 1.
    /// </summary>
    static bool IsMonotonicInX(CurveLoop loop)
    {
        var result = true;
        var points = loop.Select(curve => curve.GetEndPoint(0)).ToList();
        points.Add(loop.Last().GetEndPoint(1));
        var index = 1;
        while (index < points.Count)
        {
            var isBackward = points[index].X < points[index - 1].X;
            if (isBackward)
            {
                result = false;
                break;
            }

            index++;
        }

        return result;
    }
}
