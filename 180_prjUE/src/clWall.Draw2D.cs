/*
 * Turns a wall's stored frame, opening and paint loops into filled regions in the active view and
 * returns the ids of the regions it creates. Draw2DWall first collects curve loops. It can split
 * the base frame at the earth line into a part drawn with the wall's region type and a part drawn
 * with a white type. It then resolves the region type from the referenced wall face or, failing
 * that, from getRegType. Region creation, and any type duplication done by getRegType, happens
 * inside one transaction that Draw2DWall opens and commits, so those helpers depend on it being
 * open. DelEqualCL trims adjacent duplicate loops before the split regions are drawn, and
 * SetLineStyleForRegion gives the main regions a black solid line style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace prjUE
{
    public partial class clWall
    {
        /// <summary>
        /// Only ids of regions that were actually created are returned; a loop set that fails to
        /// become a region is skipped silently, and the transaction still commits whatever
        /// succeeded.
        /// </summary>
        public List<ElementId> Draw2DWall(
            ViewSection ew,
            clAnaliticModel am,
            int version,
            bool bCutWallsByFrontline,
            FailureHandlingOptions failOpt)
        {
            var arrFRelId = new List<ElementId>();
            // Inside this block integer overflow in index arithmetic throws instead of wrapping.
            checked
            {
                var isFrameError = false;
                // PaintCL1 holds loops drawn with the wall's region type and PaintCL2 loops drawn
                // with the white type; PaintCL2 is only filled and drawn when cutting by the front
                // line.
                List<CurveLoop> PaintCL1 = new List<CurveLoop>();
                var PaintCL2 = new List<CurveLoop>();

                if (bCutWallsByFrontline)
                {
                    if (isFrontEarthAllRight)
                    {
                        // The frame is split only when the earth line is neither wholly above nor
                        // wholly below it, that is, when it crosses the frame.
                        if (!isForwardEarthAboveBaseframe & !isForwardEarthUnderBaseframe)
                        {
                            // This loop is built without the isXYChange flag; the axis handling is
                            // applied later, when the split loops are turned into the final lists.
                            PaintCL1.Add(mFunction.ListOfCurvToCurveLoop(BaseFrame));

                            /*1.Составляем контура рамы, лежащие выше и ниже земли*/
                            List<CurveLoop> AboveFrame = new List<CurveLoop>();
                            List<CurveLoop> UnderFrame = new List<CurveLoop>();
                            try
                            {
                                // A failure while splitting is recorded in isFrameError rather
                                // than stopping the drawing; the whole base frame is then drawn as
                                // one region further down.
                                mRecurs.GetAboveUnderGround(doc, PaintCL1, Earth, ref AboveFrame, ref UnderFrame);
                            }
                            catch (Exception ex)
                            {
                                isFrameError = true;
                            }

                            // An empty result on both sides is treated the same as a failed split.
                            if (AboveFrame.Count == 0 & UnderFrame.Count == 0)
                            {
                                isFrameError = true;
                            }

                            // Copies are kept before DelExcessContur so that, if it removes every
                            // loop on one side, that side can be restored just below.
                            List<CurveLoop> AboveGroundCL = new List<CurveLoop>();
                            AboveGroundCL.AddRange(AboveFrame);
                            List<CurveLoop> UnderGround = new List<CurveLoop>();
                            UnderGround.AddRange(UnderFrame);

                            DelExcessContur(ref AboveFrame);
                            DelExcessContur(ref UnderFrame);

                            //если массив пуст присваиваем обратно
                            if (AboveFrame.Count == 0)
                            {
                                AboveFrame.AddRange(AboveGroundCL);
                            }

                            if (UnderFrame.Count == 0)
                            {
                                UnderFrame.AddRange(UnderGround);
                            }

                            // Ground opening frames are taken from the final above and below
                            // lists, so they reflect any restore done above; their loops are later
                            // added to the region of their own side.
                            var GrOpFramesAbove = GetGroundOpeningFrames(AboveFrame);
                            var GrOpFramesUnder = GetGroundOpeningFrames(UnderFrame);

                            List<CurveLoop> NotUsedOpeningFrames = new List<CurveLoop>();
                            // UsedOpeningFrames starts from the wall's opening frames and is
                            // narrowed by GetNotUseOpening against the ground opening frames of
                            // each side.
                            var UsedOpeningFrames = OpeningFrames;
                            mFunction.GetNotUseOpening(ref UsedOpeningFrames, GrOpFramesAbove);
                            mFunction.GetNotUseOpening(ref UsedOpeningFrames, GrOpFramesUnder);

                            // SetOpening runs on both sides only when some opening remains after
                            // that filtering.
                            if (UsedOpeningFrames.Count > 0)
                            {
                                //1. Задать проем
                                SetOpening(ref AboveFrame, UsedOpeningFrames);
                                SetOpening(ref UnderFrame, UsedOpeningFrames);
                            }

                            //Magic spline from AboveFrame and UnderFrame
                            MagicSpline(ref AboveFrame);
                            MagicSpline(ref UnderFrame);
                            
                            // The split loops are used only without an error; a failed split falls
                            // back to the whole base frame and leaves PaintCL2 empty.
                            if (!isFrameError)
                            {
                                // PaintCL1 is rebuilt from scratch, discarding the unconverted
                                // base-frame loop added before the split. Above-ground loops and
                                // their ground opening frames go to PaintCL1, below-ground ones to
                                // PaintCL2.
                                PaintCL1 = new List<CurveLoop>();
                                for (var i = 0; i <= AboveFrame.Count - 1; i++)
                                    PaintCL1.Add(
                                        mFunction.ListOfCurvToCurveLoop(AboveFrame[i].ToList(), am.isXYChange));
                                for (var i = 0; i <= GrOpFramesAbove.Count - 1; i++)
                                    PaintCL1.Add(
                                        mFunction.ListOfCurvToCurveLoop(GrOpFramesAbove[i].ToList(), am.isXYChange));


                                for (var i = 0; i <= UnderFrame.Count - 1; i++)
                                    PaintCL2.Add(
                                        mFunction.ListOfCurvToCurveLoop(UnderFrame[i].ToList(), am.isXYChange));

                                for (var i = 0; i <= GrOpFramesUnder.Count - 1; i++)
                                    PaintCL2.Add(
                                        mFunction.ListOfCurvToCurveLoop(GrOpFramesUnder[i].ToList(), am.isXYChange));
                            }
                            else
                            {
                                PaintCL1 = new List<CurveLoop>();
                                PaintCL1.Add(
                                    mFunction.ListOfCurvToCurveLoop(BaseFrame, am.isXYChange));
                            }
                        }
                        else
                        {
                            // Earth wholly above the frame sends the whole frame to PaintCL2 and
                            // the white type; earth wholly below sends it to PaintCL1. With both
                            // flags set, the frame lands in both lists.
                            if (isForwardEarthAboveBaseframe)
                                PaintCL2.Add(
                                    mFunction.ListOfCurvToCurveLoop(BaseFrame, am.isXYChange));
                            if (isForwardEarthUnderBaseframe)
                                PaintCL1.Add(
                                    mFunction.ListOfCurvToCurveLoop(BaseFrame, am.isXYChange));
                        }
                    }
                    else
                    {
                        // When the front earth is not usable, the frame and each opening frame
                        // become loops of one region, as in the uncut case; an opening frame that
                        // fails to convert is skipped.
                        PaintCL1.Add(
                            mFunction.ListOfCurvToCurveLoop(BaseFrame, am.isXYChange));

                        for (var i = 0; i <= OpeningFrames.Count - 1; i++)
                            try
                            {
                                PaintCL1.Add(mFunction.ListOfCurvToCurveLoop(OpeningFrames[i], am.isXYChange));
                            }
                            catch (Exception ex)
                            {
                            }
                    }
                }
                else
                {
                    // Without front-line cutting the base frame and each convertible opening frame
                    // become loops of a single region.
                    PaintCL1.Add(
                        mFunction.ListOfCurvToCurveLoop(BaseFrame, am.isXYChange));

                    for (var i = 0; i <= OpeningFrames.Count - 1; i++)
                        try
                        {
                            PaintCL1.Add(mFunction.ListOfCurvToCurveLoop(OpeningFrames[i], am.isXYChange));
                        }
                        catch (Exception ex)
                        {
                        }
                }

                // A deferred query over all filled region types in the document, shared by
                // getRegType and GetWhiteFilledRegionType.
                var myPatterns =
                    new FilteredElementCollector(doc).OfClass(typeof(FilledRegionType)).Cast<FilledRegionType>()
                        .Select(pattern => pattern);
                // When isReference is set, no face is available and the region type must come from
                // getRegType.
                var isReference = false;
                FilledRegionType Regtype = null;
                object r = default;

                // With isTorc the face comes from CurrentReference, otherwise from
                // CR.CorrectReference. When isTorc is set and CurrentReference is nothing,
                // isReference is raised and the face-based type lookup is skipped.
                if (isTorc)
                {
                    if (!Information.IsNothing(CurrentReference))
                        r = doc.GetElement(CurrentReference).GetGeometryObjectFromReference(CurrentReference);
                    else
                    {
                        if (Information.IsNothing(CurrentReference))
                            isReference = true;
                        else
                        {
                            r = doc.GetElement(CurrentReference).GetGeometryObjectFromReference(CurrentReference);
                        }
                    }
                }
                else
                {
                    r = doc.GetElement(CR.CorrectReference).GetGeometryObjectFromReference(CR.CorrectReference);
                }

                if (!isReference)
                {
                    var ew2 = (Face)r;
                    var mId = ew2.MaterialElementId;
                    // retName picks the side passed to the type factory: it stays Exterior unless
                    // the reference matches one of the wall's interior side faces.
                    var retName = "Exterior";
                    try
                    {
                        // When CR.CorrectReference is empty it is filled from CurrentReference,
                        // which also changes what later users of CR see.
                        if (Information.IsNothing(CR.CorrectReference))
                            CR.CorrectReference = CurrentReference;
                        var wf = (Wall)doc.GetElement(CR.CorrectReference);
                        var sideFaces = HostObjectUtils.GetSideFaces(wf, ShellLayerType.Interior);
                        // Faces are compared by their stable representation strings, so the match
                        // depends on both references naming the same face, not on equal objects.
                        if (sideFaces.Any())
                            if (sideFaces.Where(f => CR.CorrectReference.ConvertToStableRepresentation(doc) ==
                                                     f.ConvertToStableRepresentation(doc)).Any())
                                retName = "Interior";
                        // The region type is made through FR.FilledRegionMyCreate from the wall
                        // type and side name; any exception here leaves Regtype null, so
                        // getRegType supplies it inside the transaction.
                        Regtype = (FilledRegionType)FR.FilledRegionMyCreate(uiapp,
                            "FilledRegionMy.Factories.FilledRegionTypeFactory", "Create", wf.WallType, retName);
                    }
                    catch (Exception ex)
                    {
                        var rtn = "11";
                    }
                }

                // All region creation, and any type duplication in getRegType, happens between
                // Start and Commit; the passed failure options decide how failures raised in this
                // transaction are handled.
                Transaction t = new Transaction(doc, "Draw");
                t.SetFailureHandlingOptions(failOpt);
                t.Start();

                // getRegType is called only after Start because, when no type with the pattern
                // name exists, it duplicates one, which changes the document.
                if (Information.IsNothing(Regtype))
                    Regtype = (FilledRegionType)getRegType(myPatterns, version);
                // The two-region drawing is used only after a successful split; after a split
                // error the fallback loop in PaintCL1 goes through the single-region branch below.
                if (bCutWallsByFrontline && !isFrameError)
                {
                    var mColor = new Color(0, 0, 0);
                    //-2009504 POLYLINE_FORWARD_PLANE_OF_ENV
                    Category category =
                        Category.GetCategory(doc, ElementId.Parse("-2009504"));
                    var glPolyline =
                        category.GetGraphicsStyle(GraphicsStyleType.Projection);
                    ElementId gsElemId = glPolyline.Id;
                    // The below-ground region uses the white type and takes the projection
                    // graphics style of that category as its line style instead of
                    // SetLineStyleForRegion.
                    if (PaintCL2.Count > 0)
                    {
                        // Adjacent duplicate loops are dropped first, then FilledRegion.Create
                        // receives all remaining loops at once.
                        DelEqualCL(ref PaintCL2);
                        var FilledRegionTypeWhite = GetWhiteFilledRegionType(myPatterns, Regtype);
                        try
                        {
                            var fr = FilledRegion.Create(
                                doc,
                                FilledRegionTypeWhite.Id,
                                doc.ActiveView.Id,
                                PaintCL2);
                            arrFRelId.Add(fr.Id);
                            fr.SetLineStyleId(gsElemId);
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                        }
                    }

                    // The above-ground region uses Regtype and the shared black line style.
                    if (PaintCL1.Count > 0)
                    {
                        DelEqualCL(ref PaintCL1);
                        try
                        {
                            var fr2 = FilledRegion.Create(
                                doc,
                                Regtype.Id,
                                doc.ActiveView.Id,
                                PaintCL1);
                            arrFRelId.Add(fr2.Id);
                            SetLineStyleForRegion(fr2);
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                        }
                    }
                }
                else
                {
                    // Here loops are passed without DelEqualCL, so adjacent duplicates stay in the
                    // list.
                    if (PaintCL1.Count > 0)
                    {
                        try
                        {
                            var fr = FilledRegion.Create(
                                doc,
                                Regtype.Id,
                                doc.ActiveView.Id,
                                PaintCL1);
                            arrFRelId.Add(fr.Id);
                            SetLineStyleForRegion(fr);
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                        }
                    }
                }

                // Paint frames are drawn in addition to the wall regions, one region per frame,
                // each with a type made from that frame's material.
                if (!Information.IsNothing(PaintFrames) && PaintFrames.Count > 0)
                {
                    for (var i = 0; i <= PaintFrames.Count - 1; i++)
                    for (var j = 0; j <= PaintFrames[i].FaceCurveloops.Count - 1; j++)
                    {
                        // Each stored loop is replaced by its converted form, so PaintFrames keeps
                        // the converted loops after this method returns.
                        var loop = PaintFrames[i].FaceCurveloops[j].ToList();
                        PaintFrames[i].FaceCurveloops[j] = mFunction.ListOfCurvToCurveLoop(loop, am.isXYChange);
                    }

                    for (var i = 0; i <= PaintFrames.Count - 1; i++)
                        try
                        {
                            var PaintReg = (FilledRegionType)FR.FilledRegionMyCreate(uiapp,
                                "FilledRegionMy.Factories.FilledRegionTypeFactory", "Create",
                                (Material)doc.GetElement(PaintFrames[i].Mat));
                            // The loops pass through ClRentaVex.GetCurveLoopsAfterRentaVex before
                            // creation; a failure for one frame skips only that frame.
                            var frs = FilledRegion.Create(
                                doc,
                                PaintReg.Id,
                                doc.ActiveView.Id,
                                (IList<CurveLoop>)ClRentaVex.GetCurveLoopsAfterRentaVex(PaintFrames[i].FaceCurveloops, am.isXYChange));
                            arrFRelId.Add(frs.Id);
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                        }
                }

                // Committing makes the created regions and duplicated types persistent, so the
                // returned ids refer to elements that exist in the document.
                t.Commit();
                return arrFRelId;
            }
        }

        /// <summary>
        /// Removes a loop when it equals the loop just before it, meaning the same curve count and
        /// each curve, in order, equal by iCurve.IsEqual. Walking from the end down to index 1
        /// means a removal never shifts a position still to be visited. Example: in [A, B, B2] with
        /// B2 equal to B, i=2 matches i=1 and B2 is removed, then i=1 compares B with A. Only
        /// neighbours are compared, so [A, B, A] stays unchanged, and a loop listing the same
        /// curves from a different start counts as different.
        /// </summary>
        public void DelEqualCL(ref List<CurveLoop> plb)
        {
            // An empty or single-loop list gives a start index of -1 or 0, so the loop body never
            // runs.
            var Greater = checked(plb.Count - 1);
            for (var i = Greater; i >= 1; i = checked(i + -1))
                if (plb[i].ToList().Count == plb[checked(i - 1)].ToList().Count)
                {
                    var isEqual = true;
                    var Greater2 = checked(plb[i].Count() - 1);
                    for (var j = 0; j <= Greater2; j = checked(j + 1))
                    {
                        var cl1 = new iCurve(plb[i].ToList()[j]);
                        var cl2 = new iCurve(plb[checked(i - 1)].ToList()[j]);

                        if (!cl1.IsEqual(cl2))
                        {
                            isEqual = false;
                            break;
                        }
                    }

                    if (isEqual)
                        plb.RemoveAt(i);
                }
        }

        /// <summary>
        /// Returns the filled region type named patternName, creating it by duplicating the first
        /// type in myPatterns when none has that name. An existing type is returned as is, so its
        /// colors and patterns are not refreshed from the material fields. Version is not read
        /// here, and duplicating changes the document, so a transaction must be open.
        /// </summary>
        public object getRegType(IEnumerable<FilledRegionType> myPatterns, int Version)
        {
            // isWarningColor overwrites the patternName field, so later calls see envWarning too.
            if (isWarningColor)
                patternName = "envWarning";
            FilledRegionType regType;
            var fPat = myPatterns.Where(f => f.Name == patternName);
            if (!fPat.Any())
            {
                // ElementAtOrDefault gives null for an empty collection, which makes the Duplicate
                // call throw.
                regType = myPatterns.ElementAtOrDefault(0);
                var name = patternName;
                var NewFRT = (FilledRegionType)regType.Duplicate(name);
                // Parameters are looked up by their names and set only on the duplicated type.
                var BGColor = NewFRT.LookupParameter("Background Pattern Color");
                var FGColor = NewFRT.LookupParameter("Foreground Pattern Color");
                var BGPattern = NewFRT.LookupParameter("Background Fill Pattern");
                var FGPattern = NewFRT.LookupParameter("Foreground Fill Pattern");
                // isWarning, not isWarningColor, chooses between the material colors and the fixed
                // warning colors.
                if (!isWarning)
                {
                    int newColor = mGeometricG.ToColorParameterValue(MatBackgroundColor.Red,
                        MatBackgroundColor.Green,
                        MatBackgroundColor.Blue);
                    int newColor2 = mGeometricG.ToColorParameterValue(MatForegroundColor.Red,
                        MatForegroundColor.Green,
                        MatForegroundColor.Blue);
                    BGColor.Set(newColor);
                    FGColor.Set(newColor2);
                    // Without a material background pattern, the background becomes the document's
                    // first solid fill pattern, and its color is replaced by MatColor, overwriting
                    // the value set just above.
                    if (MatBackgroundPatternId == ElementId.InvalidElementId)
                    {
                        FilteredElementCollector FillElColl = new FilteredElementCollector(doc);
                        // First throws if the document has no solid fill pattern element.
                        var filPatElem = FillElColl.OfClass(typeof(FillPatternElement))
                            .Cast<FillPatternElement>()
                            .First(a => a.GetFillPattern().IsSolidFill);
                        BGPattern.Set(filPatElem.Id);

                        newColor = mGeometricG.ToColorParameterValue(MatColor.Red,
                            MatColor.Green,
                            MatColor.Blue);

                        BGColor.Set(newColor);
                    }
                    else
                    {
                        BGPattern.Set(MatBackgroundPatternId);
                    }

                    // The foreground pattern is set from MatForegroundPatternId with no fallback.
                    FGPattern.Set(MatForegroundPatternId);
                }
                else
                {
                    // Warning mode fills both layers solid in the same orange, RGB 255, 127, 39,
                    // packed by ToColorParameterValue.
                    var newColor = mGeometricG.ToColorParameterValue(255, 127, 39);
                    BGColor.Set(newColor);
                    FGColor.Set(newColor);
                    FilteredElementCollector FillElColl = new FilteredElementCollector(doc);
                    var filPatElem = FillElColl.OfClass(typeof(FillPatternElement))
                        .Cast<FillPatternElement>()
                        .First(a => a.GetFillPattern().IsSolidFill);
                    BGPattern.Set(filPatElem.Id);
                    FGPattern.Set(filPatElem.Id);
                }

                // IsMasking is cleared on every newly duplicated type.
                NewFRT.IsMasking = false;
                regType = NewFRT;
            }
            else
            {
                regType = fPat.First();
            }

            return regType;
        }

        /// <summary>
        /// Works like getRegType but names the type after the material and takes colors and
        /// patterns from its surface settings. It also overwrites the patternName field with the
        /// material name.
        /// </summary>
        public FilledRegionType getRegTypeByMat(IEnumerable<FilledRegionType> myPatterns, int Version, Material Mat)
        {
            patternName = Mat.Name;
            FilledRegionType regType;
            var fPat = myPatterns.Where(f => f.Name == patternName);
            if (!fPat.Any())
            {
                regType = myPatterns.ElementAtOrDefault(0);
                var name = patternName;
                var NewFRT = (FilledRegionType)regType.Duplicate(name);
                // Below version 2019 the duplicate keeps the source type's settings unchanged,
                // including its IsMasking value.
                if (Version >= 2019)
                {
                    var BGColor = NewFRT.LookupParameter("Background Pattern Color");
                    var FGColor = NewFRT.LookupParameter("Foreground Pattern Color");
                    var BGPattern = NewFRT.LookupParameter("Background Fill Pattern");
                    var FGPattern = NewFRT.LookupParameter("Foreground Fill Pattern");

                    int newColor = mGeometricG.ToColorParameterValue(Mat.SurfaceBackgroundPatternColor.Red,
                        Mat.SurfaceBackgroundPatternColor.Green,
                        Mat.SurfaceBackgroundPatternColor.Blue);
                    int newColor2 = mGeometricG.ToColorParameterValue(Mat.SurfaceForegroundPatternColor.Red,
                        Mat.SurfaceForegroundPatternColor.Green,
                        Mat.SurfaceForegroundPatternColor.Blue);
                    BGColor.Set(newColor);
                    FGColor.Set(newColor2);
                    // A missing surface background pattern falls back to the first solid fill,
                    // with Mat.Color as the background color.
                    if (Mat.SurfaceBackgroundPatternId == ElementId.InvalidElementId)
                    {
                        FilteredElementCollector FillElColl = new FilteredElementCollector(doc);
                        var filPatElem = FillElColl.OfClass(typeof(FillPatternElement))
                            .Cast<FillPatternElement>()
                            .First(a => a.GetFillPattern().IsSolidFill);
                        BGPattern.Set(filPatElem.Id);

                        newColor = mGeometricG.ToColorParameterValue(Mat.Color.Red,
                            Mat.Color.Green,
                            Mat.Color.Blue);

                        BGColor.Set(newColor);
                    }
                    else
                    {
                        BGPattern.Set(Mat.SurfaceBackgroundPatternId);
                    }

                    // The foreground gets the same fallback: solid fill in Mat.Color when the
                    // material has no surface foreground pattern.
                    if (Mat.SurfaceForegroundPatternId == ElementId.InvalidElementId)
                    {
                        FilteredElementCollector FillElColl = new FilteredElementCollector(doc);
                        var filPatElem = FillElColl.OfClass(typeof(FillPatternElement))
                            .Cast<FillPatternElement>()
                            .First(a => a.GetFillPattern().IsSolidFill);
                        FGPattern.Set(filPatElem.Id);

                        newColor2 = mGeometricG.ToColorParameterValue(Mat.Color.Red,
                            Mat.Color.Green,
                            Mat.Color.Blue);

                        FGColor.Set(newColor2);
                    }
                    else
                    {
                        FGPattern.Set(Mat.SurfaceForegroundPatternId);
                    }

                    NewFRT.IsMasking = false;
                }

                regType = NewFRT;
            }
            else
            {
                regType = fPat.First();
            }

            return regType;
        }

        /// <summary>
        /// Gives the region a black solid line style whose name comes from the localized string
        /// textBehindWallLayoutLinesName. In this file it is called only while Draw2DWall's
        /// transaction is open.
        /// </summary>
        public void SetLineStyleForRegion(FilledRegion fr)
        {
            var mcol = new Color(0, 0, 0);
            var nameLineStyle = MultiLangController.GetStringValueByVariableName("textBehindWallLayoutLinesName");
            var ls = FenriTro.Refactoring.LineStyle.LineStyleService.FindOrCreateLineStyle(doc,mcol,nameLineStyle, "Solid");
            fr.SetLineStyleId(ls.Id);
        }
    }
}
