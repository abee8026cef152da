/*
 * Builds the end piece that fills the gap between two consecutive wall segments, and the plain
 * wrapper for a single wall, storing results in the class's shared fields. The two-wall
 * constructor first looks for a ready end face on either wall. Failing that, Tee joins the near
 * ends of both axis lines with a new line, writes it into the shared clCheckRight object, and
 * returns either a loop from a matching wall face or a four-sided loop built from points. The
 * constructor then copies that line and loop into WLC and crvls and sets the five Mat fields from
 * the face's material or from a fixed orange. GetSharePoint, GetWallMaxZ, GetWallMinZ and
 * GetFaceByiCurve are the geometric helpers Tee relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using MatInform;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace prjUE
{
    public partial class clWall
    {
        /// <summary>
        /// Builds the end piece between wall W and the next wall WNext. The search order matters: a
        /// face of W first, then one of WNext, and only when both give nothing does Tee construct
        /// the piece. Tee also overwrites CR.CorrectCurveReference, which is read into WLC further
        /// down.
        /// </summary>
        public clWall(Document doc1, UIApplication uiapp1, clWall W, clWall WNext)
        {
            // Every list starts empty and every flag at its default before the end-piece values
            // are filled in.
            BaseFrame3D = new List<Curve>();
            OpeningFrames = new List<List<Curve>>();
            PaintFrames = new List<clBIGFaceSplitter>();
            pStartX = 0.0;
            pStartXExist = 0.0;
            pStartXRailing = 0.0;
            ForwardEarth = new List<Curve>();
            BackwardEarth = new List<Curve>();
            ExistingEarth = new List<Curve>();
            lRailing = new List<clRailing>();
            isTorc = false;
            isRightBefore = false;
            CheckAfterBefore = true;
            lGrid = new List<clGrid>();
            isOverlap = false;
            isRegionDraw = true;
            Earth = new List<Curve>();
            isFrontEarthAllRight = false;
            isForwardEarthAboveBaseframe = false;
            isForwardEarthUnderBaseframe = false;
            isWarning = false;
            isWarningColor = false;
            isStackedProcessing = false;
            Stacks = new List<clWall>();
            doc = doc1;
            uiapp = uiapp1;
            // isTorc is set to true here, after the shared defaults above set it false, marking
            // this object as an end piece.
            isTorc = true;
            // CR must exist before the face search, because the branch that calls Tee receives it
            // and stores the joining line in it.
            CR = new clCheckRight(doc);
            var faces = GetFaceInfo(W.WW);
            // Отладка 29.04.2022
            var chfi_chosen = GetTorcFace(faces, W, WNext);
            // 06.03.2022
            List<ClFaceInfo> another_faces;
            // No suitable face on W, so the search is repeated with the faces of WNext.
            if (Information.IsNothing(chfi_chosen))
            {
                another_faces = GetFaceInfo(WNext.WW);
                chfi_chosen = GetTorcFace(another_faces, W, WNext);
            }

            // если и здесь Nothing, то "соединение в Т"
            string sPatternName = default;
            if (Information.IsNothing(chfi_chosen))
            {
                chfi_chosen = Tee(doc, W, WNext, CR, ref sPatternName);
                patternName = sPatternName;
            }
            // chfi_chosen cannot be null here, since Tee always returns a new ClFaceInfo. A
            // warning with no face behind it gets the fixed warning color below, so isWarningColor
            // is set only in that case.
            if (chfi_chosen.IsWarning & Information.IsNothing(chfi_chosen.face))
                isWarningColor = true;
            isWarning = chfi_chosen.IsWarning;
            // WLC takes the line currently held by CR; after Tee this is the new line joining the
            // near ends of W and WNext.
            WLC = CR.CorrectCurveReference;
            crvls = chfi_chosen.cloop;
            // crvls is passed by reference, so Normalize4 may replace the list itself as well as
            // its contents.
            mGeometricG.Normalize4(ref crvls);
            if (chfi_chosen.IsWarning == false)
            {
                // CurrentReference must have been set during the face search for this lookup; the
                // geometry object it names is the face whose material colors the piece.
                var eSelected1 = (doc.GetElement(CurrentReference) as Element).GetGeometryObjectFromReference(CurrentReference);
                // Only a geometry object whose runtime type is not exactly GeometryObject is cast
                // to Face and passed on.
                if (!ReferenceEquals(eSelected1.GetType(), typeof(GeometryObject)))
                    SetColorForWall(uiapp1, (Face)eSelected1);
            }
            else
            {
                if (Information.IsNothing(chfi_chosen.face))
                {
                    // A warning with no face to read a material from gets one fixed color, RGB
                    // 255,127,39, as main, background and foreground color, with both pattern ids
                    // cleared.
                    var col_Thistle = new Color(255, 127, 39);
                    MatColor = col_Thistle;
                    MatBackgroundColor = col_Thistle;
                    MatBackgroundPatternId = null;
                    MatForegroundColor = col_Thistle;
                    MatForegroundPatternId = null;
                }
                else
                {
                    // 14.03.2023
                    SetColorForWall(uiapp1, chfi_chosen.face);
                }
            }
        }

        /// <summary>
        /// Copies the color and fill pattern settings of the face's material into the five Mat
        /// fields. The material path is taken only when the running Revit version number is at
        /// least 2019 and the face has a material element; both other cases fall back to
        /// SetDefaultWallMaterialParameters. The result lives in the fields; the returned object
        /// stays at its default value.
        /// </summary>
        public object SetColorForWall(UIApplication uiapp1, Face fac)
        {
            object SetColorForWallRet = default;
            var MatId = fac.MaterialElementId;
            var Mat = (Material)doc.GetElement(MatId);
            if ((double)Conversions.ToDouble(uiapp1.Application.VersionNumber) >= 2019.0)
                if (!Information.IsNothing(Mat))
                {
                    var map = new ClMatInform(Mat);
                    MatColor = map.Color;
                    MatBackgroundColor = map.BackgroundPatternColor;
                    MatBackgroundPatternId = map.BackgroundPatternId;
                    MatForegroundColor = map.ForegroundPatternColor;
                    MatForegroundPatternId = map.ForegroundPatternId;
                }
                else
                {
                    mGeometricG.SetDefaultWallMaterialParameters(ref MatColor, ref MatBackgroundColor, ref MatBackgroundPatternId, ref MatForegroundColor, ref MatForegroundPatternId);
                }
            else
            {
                mGeometricG.SetDefaultWallMaterialParameters(ref MatColor, ref MatBackgroundColor, ref MatBackgroundPatternId, ref MatForegroundColor, ref MatForegroundPatternId);
            }

            return SetColorForWallRet;
        }

        /// <summary>
        /// Tells whether SharePoint lies on either end of the wall's axis in plan. eps is rounded
        /// to an int before XYCompare gets it, so 2.0 passes as 2 while 0.4 would pass as 0.
        /// </summary>
        public bool PointCompare(Wall t, XYZ SharePoint, double eps)
        {
            var tiC = new iCurve(t);
            if (mFunction.XYCompare(SharePoint, tiC.StartPoint(), (int)Math.Round(eps)))
                return true;
            if (mFunction.XYCompare(SharePoint, tiC.EndPoint(), (int)Math.Round(eps)))
                return true;
            return false;
        }

        /// <summary>
        /// Returns the end of iC that touches iCW, or null. Touch reports the contact as a
        /// two-letter code: "ss" and "se" give iC's start point, "es" and "ee" its end point, and
        /// any other code leaves the result null.
        /// </summary>
        public XYZ GetSharePoint(iCurve iC, iCurve iCW, double eps)
        {
            XYZ SharePointRet = default;
            var SharePointType = iC.Touch(iCW, (int)Math.Round(eps));
            if (!Operators.CompareString(SharePointType, "ss", false).Equals(0) & !Operators.CompareString(SharePointType, "se", false).Equals(0))
            {
                if (!Operators.CompareString(SharePointType, "es", false).Equals(0) & !Operators.CompareString(SharePointType, "ee", false).Equals(0))
                {
                }
                else
                {
                    SharePointRet = iC.EndPoint();
                }
            }
            else
            {
                SharePointRet = iC.StartPoint();
            }

            return SharePointRet;
        }

        /// <summary>
        /// Builds the end piece between W and WNext when neither wall offers a ready face. If the
        /// two axes share an end point, a wall standing there supplies the pattern name, its
        /// non-horizontal faces and the height range of the face nearest that point. The line
        /// joining the closer pair of ends is written into CR; a face of that wall whose edge
        /// matches the line is then used, otherwise a four-sided loop is built from the line ends
        /// and heights. The returned info always carries true as its second argument, plus the
        /// matched face or null.
        /// </summary>
        public ClFaceInfo Tee(Document doc, clWall W, clWall WNext, clCheckRight CR, ref string sPatternName)
        {
            ClFaceInfo TeeRet = default;
            double MaxHeight = 0d;
            double MinHeight = 0d;
            List<Face> WallsFaces = null;
            // All walls in the document are loaded because the wall standing at the joint may be
            // neither W nor WNext.
            var WallsInDocument = new FilteredElementCollector(doc).OfClass(typeof(Wall))
                .Cast<Wall>().ToList();
            double SharePointTol = 2;
            var iCurveW1 = new iCurve(W.WW);
            var iCurveW2 = new iCurve(WNext.WW);
            // The tolerance of 2 is used for every plan comparison made at the joint.
            XYZ SharePoint = GetSharePoint(iCurveW1, iCurveW2, SharePointTol); // факт существования общей точки
            // MinDistance holds the running nearest edge distance rounded to an int; null means no
            // edge has been measured yet.
            int? MinDistance = null;
            Face NearestFace = null;
            if (!Information.IsNothing(SharePoint))
            {
                // ТОЧНО НА СТЫКЕ, т.е. эти два участка стыкуются в углу по самой оси
                List<Wall> WallsInPlace = WallsInDocument.Where(t => PointCompare(t, SharePoint, SharePointTol)).ToList().Where(t => mFunction.XYCompare(new iCurve(t).StartPoint(), new iCurve(t).EndPoint(), 2)).ToList();

                // If no wall in the document passes both filters, W itself is used, so the face
                // search below always has a wall.
                if (WallsInPlace.Count == 0)
                {
                    WallsInPlace = new List<Wall>();
                    WallsInPlace.Add(W.WW);
                }

                // Only the first matching wall supplies the pattern name and the faces.
                sPatternName = ((Element)WallsInPlace[0]).Name;
                WallsFaces = mFaces.getFaces(WallsInPlace[0], null);
                // Horizontal faces are dropped, so only the remaining faces take part in the
                // nearest-face search and in GetFaceByiCurve.
                WallsFaces = mFaces.RemoveHorFacesFromList(WallsFaces);
                int tCounter;
                int loopTo = WallsFaces.Count - 1;
                for (tCounter = 0; tCounter <= loopTo; tCounter++)
                {
                    foreach (CurveLoop WCL in WallsFaces[tCounter].GetEdgesAsCurveLoops())
                    {
                        foreach (var t in WCL)
                        {
                            // 18.10.2022
                            if (Information.IsNothing(MinDistance))
                            {
                                MinDistance = (int)Math.Round(t.Distance(SharePoint));
                                NearestFace = WallsFaces[tCounter];
                            }
                            else
                            {
                                // The stored minimum is the rounded int while the candidate
                                // distance is exact, so a later edge wins only when it lies below
                                // the rounded value: a first edge at 1.6 stores 2, then an edge at
                                // 1.8 wins because 2 > 1.8 and stores 2 again. Ties keep the
                                // earlier face.
                                double? SingleZ = MinDistance;
                                var scalarTZ = t.Distance(SharePoint);
                                if (SingleZ > scalarTZ)
                                {
                                    MinDistance = (int)Math.Round(t.Distance(SharePoint));
                                    NearestFace = WallsFaces[tCounter];
                                }
                            }
                        }
                    }
                }

                // The height range is the lowest and highest Z over all edge endpoints of every
                // loop of the nearest face; the first loop seeds both values and later loops widen
                // them.
                bool isFirst = true;
                foreach (CurveLoop Loop in NearestFace.GetEdgesAsCurveLoops())
                {
                    if (isFirst)
                    {
                        MaxHeight = ((from t in new List<Curve>(Loop)
                                select t.GetEndPoint(0).Z > t.GetEndPoint(1).Z ? t.GetEndPoint(0).Z : t.GetEndPoint(1).Z).Max());
                        MinHeight = ((from t in new List<Curve>(Loop)
                                select t.GetEndPoint(0).Z < t.GetEndPoint(1).Z ? t.GetEndPoint(0).Z : t.GetEndPoint(1).Z).Min());
                        isFirst = false;
                    }
                    else
                    {
                        {
                            MaxHeight = Math.Max(MaxHeight, ((from t in new List<Curve>(Loop)
                                    select t.GetEndPoint(0).Z > t.GetEndPoint(1).Z ? t.GetEndPoint(0).Z : t.GetEndPoint(1).Z).Max()));
                            MinHeight = Math.Min(MinHeight, ((from t in new List<Curve>(Loop)
                                    select t.GetEndPoint(0).Z < t.GetEndPoint(1).Z ? t.GetEndPoint(0).Z : t.GetEndPoint(1).Z).Min()));
                        }
                    }
                }
            }
            var vPoints = new List<XYZ>();
            // The wall lines run from end point 0 to end point 1. StartPoint is the end of W and
            // EndPoint1 the start of WNext; when that pair is closer than WNext's end to W's
            // start, W is taken to lead into WNext.
            var StartPoint = W.CR.CorrectCurveReference.GetEndPoint(1);
            var StartPoint1 = W.CR.CorrectCurveReference.GetEndPoint(0);
            var EndPoint = WNext.CR.CorrectCurveReference.GetEndPoint(1);
            var EndPoint1 = WNext.CR.CorrectCurveReference.GetEndPoint(0);
            // Example: W's end 1 unit from WNext's start and WNext's end 10 units from W's start
            // takes this first branch and joins W's end to WNext's start.
            if (StartPoint.DistanceTo(EndPoint1) < EndPoint.DistanceTo(StartPoint1))
                {
                    // This replaces the line in the CR object passed in, which the constructor
                    // then copies into WLC.
                    CR.CorrectCurveReference = Line.CreateBound(W.CR.CorrectCurveReference.GetEndPoint(1), WNext.CR.CorrectCurveReference.GetEndPoint(0));
                    // Equal heights occur, for example, when no shared point was found and both
                    // stayed 0; each end then takes the top and bottom Z of its own wall's solid,
                    // so the top edge may slope.
                    if (MinHeight == MaxHeight)
                    {
                        // Points go top at W's end, top at WNext's start, bottom at WNext's start,
                        // bottom at W's end, so joining them in order closes a four-sided loop.
                        vPoints.Add(new XYZ(W.CR.CorrectCurveReference.GetEndPoint(1).X, W.CR.CorrectCurveReference.GetEndPoint(1).Y, GetWallMaxZ(W.WW)));
                        vPoints.Add(new XYZ(WNext.CR.CorrectCurveReference.GetEndPoint(0).X, WNext.CR.CorrectCurveReference.GetEndPoint(0).Y, GetWallMaxZ(WNext.WW)));
                        vPoints.Add(new XYZ(WNext.CR.CorrectCurveReference.GetEndPoint(0).X, WNext.CR.CorrectCurveReference.GetEndPoint(0).Y, GetWallMinZ(WNext.WW)));
                        vPoints.Add(new XYZ(W.CR.CorrectCurveReference.GetEndPoint(1).X, W.CR.CorrectCurveReference.GetEndPoint(1).Y, GetWallMinZ(W.WW)));
                    }
                    else
                    {
                        vPoints.Add(new XYZ(W.CR.CorrectCurveReference.GetEndPoint(1).X, W.CR.CorrectCurveReference.GetEndPoint(1).Y, MaxHeight));
                        vPoints.Add(new XYZ(WNext.CR.CorrectCurveReference.GetEndPoint(0).X, WNext.CR.CorrectCurveReference.GetEndPoint(0).Y, MaxHeight));
                        vPoints.Add(new XYZ(WNext.CR.CorrectCurveReference.GetEndPoint(0).X, WNext.CR.CorrectCurveReference.GetEndPoint(0).Y, MinHeight));
                        vPoints.Add(new XYZ(W.CR.CorrectCurveReference.GetEndPoint(1).X, W.CR.CorrectCurveReference.GetEndPoint(1).Y, MinHeight));
                    }

                }
                else
                {
                    // Mirror case: the line runs from WNext's end to W's start, and the points
                    // keep the same top, top, bottom, bottom order.
                    CR.CorrectCurveReference = Line.CreateBound(WNext.CR.CorrectCurveReference.GetEndPoint(1), W.CR.CorrectCurveReference.GetEndPoint(0));
                    if (MinHeight == MaxHeight)
                    {
                        vPoints.Add(new XYZ(WNext.CR.CorrectCurveReference.GetEndPoint(1).X, WNext.CR.CorrectCurveReference.GetEndPoint(1).Y, GetWallMaxZ(WNext.WW)));
                        vPoints.Add(new XYZ(W.CR.CorrectCurveReference.GetEndPoint(0).X, W.CR.CorrectCurveReference.GetEndPoint(0).Y, GetWallMaxZ(W.WW)));
                        vPoints.Add(new XYZ(W.CR.CorrectCurveReference.GetEndPoint(0).X, W.CR.CorrectCurveReference.GetEndPoint(0).Y, GetWallMinZ(W.WW)));
                        vPoints.Add(new XYZ(WNext.CR.CorrectCurveReference.GetEndPoint(1).X, WNext.CR.CorrectCurveReference.GetEndPoint(1).Y, GetWallMinZ(WNext.WW)));
                    }
                    else
                    {
                        vPoints.Add(new XYZ(WNext.CR.CorrectCurveReference.GetEndPoint(1).X, WNext.CR.CorrectCurveReference.GetEndPoint(1).Y, MaxHeight));
                        vPoints.Add(new XYZ(W.CR.CorrectCurveReference.GetEndPoint(0).X, W.CR.CorrectCurveReference.GetEndPoint(0).Y, MaxHeight));
                        vPoints.Add(new XYZ(W.CR.CorrectCurveReference.GetEndPoint(0).X, W.CR.CorrectCurveReference.GetEndPoint(0).Y, MinHeight));
                        vPoints.Add(new XYZ(WNext.CR.CorrectCurveReference.GetEndPoint(1).X, WNext.CR.CorrectCurveReference.GetEndPoint(1).Y, MinHeight));
                    }
                }
            var vCurveLoop = new CurveLoop();
            // isPlugTriangle stays true unless a matching wall face is found, and then selects the
            // loop built from vPoints.
            bool isPlugTriangle = true;
            Face fac = null;
                // WallsFaces is non-null only when a shared point was found, so without one the
                // loop is always built from vPoints.
                if (!Information.IsNothing(WallsFaces))
                {
                    // The joining line becomes an iCurve and goes through iCurveUp before the
                    // comparison, matching what GetFaceByiCurve does to each face edge.
                    var currentiCurve = mGeometricG.NiC(CR.CorrectCurveReference);
                    currentiCurve.iCurveUp();
                    fac = GetFaceByiCurve(currentiCurve, WallsFaces);
                    if (!Information.IsNothing(fac))
                    {
                        // Only the first edge loop of the matched face is taken, and the face's
                        // reference becomes CurrentReference for the color lookup in the
                        // constructor.
                        vCurveLoop = fac.GetEdgesAsCurveLoops()[0];
                        isPlugTriangle = false;
                        CurrentReference = fac.Reference;
                    }
                }

                if (isPlugTriangle)
                {
                    vCurveLoop.Append( Line.CreateBound(vPoints[0], vPoints[1]));
                    vCurveLoop.Append( Line.CreateBound(vPoints[1], vPoints[2]));
                    vCurveLoop.Append( Line.CreateBound(vPoints[2], vPoints[3]));
                    vCurveLoop.Append( Line.CreateBound(vPoints[3], vPoints[0]));
                }

                var vCurveLoops = new List<CurveLoop>();
                vCurveLoops.Add(vCurveLoop);
                // The face is null whenever the loop was built from points.
                var fc = new ClFaceInfo(vCurveLoops, true, fac);
                TeeRet = fc;
             return TeeRet; // ClFaceInfo
        }

        // Успешно НА случаях когда сегмент Участка равен Точно Стороне Face
        public Face GetFaceByiCurve(iCurve iR0, List<Face> fc)
        {
            // Returns the first face in fc with an edge equal to iR0 after both pass through
            // iCurveUp, or null when none matches.
            int tCounter;
            int loopTo = fc.Count - 1;
            for (tCounter = 0; tCounter <= loopTo; tCounter++)
            {
                foreach (CurveLoop WCL in fc[tCounter].GetEdgesAsCurveLoops())
                {
                    foreach (Curve t in WCL)
                    {
                        var FaceEdgeiCurve = new iCurve(t);
                        // 14.03.2023 Не годится ТОРЕЦ
                        if (mFunction.Z0(FaceEdgeiCurve.StartPoint()).DistanceTo(mFunction.Z0(FaceEdgeiCurve.EndPoint())) < 0.0001d)
                        {
                        }
                        else
                        {
                            // Edges whose plan projection is shorter than 0.0001 are vertical and
                            // were skipped above; the remaining ones are brought to the same form
                            // as iR0 before IsEqual.
                            FaceEdgeiCurve = FaceEdgeiCurve.iCurveUp();
                            if (FaceEdgeiCurve.IsEqual(iR0))
                            {
                                return fc[tCounter];
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the highest Z among edge endpoints of the wall's solids, reading only the first
        /// edge loop of each face. Non-solid geometry is skipped; if nothing is read, max stays
        /// null and the cast at the end throws InvalidOperationException.
        /// </summary>
        public double GetWallMaxZ(Wall W)
        {
            double? max = null;
            var op = new Options();
            var geomElem = W.get_Geometry(op);
            foreach (var geomObj in geomElem)
            {
                var solid = geomObj as Solid;
                if (solid is null)
                {
                    continue;
                }
                foreach (Face solidFace in solid.Faces)
                {
                    foreach (Edge e in solidFace.EdgeLoops.Cast<EdgeArray>().ElementAtOrDefault(0))
                    {
                        if (Information.IsNothing(max))
                            max = Math.Max(e.AsCurve().GetEndPoint(0).Z, e.AsCurve().GetEndPoint(1).Z);
                        else
                        {
                            if (max < Math.Max(e.AsCurve().GetEndPoint(0).Z, e.AsCurve().GetEndPoint(1).Z))
                                max = Math.Max(e.AsCurve().GetEndPoint(0).Z, e.AsCurve().GetEndPoint(1).Z);
                        }
                    }
                }
            }

            return (double)max;
        }

        /// <summary>
        /// Mirror of GetWallMaxZ that keeps the lowest endpoint Z, with the same throwing cast when
        /// no solid edge is read.
        /// </summary>
        public double GetWallMinZ(Wall W)
        {
            double? min = null;
            var op = new Options();
            var geomElem = W.get_Geometry(op);
            foreach (var geomObj in geomElem)
            {
                var solid = geomObj as Solid;
                if (solid is null)
                {
                    continue;
                }
                foreach (Face solidFace in solid.Faces)
                {
                    foreach (Edge e in solidFace.EdgeLoops.Cast<EdgeArray>().ElementAtOrDefault(0))
                    {
                        if (Information.IsNothing(min))
                            min = Math.Min(e.AsCurve().GetEndPoint(0).Z, e.AsCurve().GetEndPoint(1).Z);
                        else
                        {
                            if (min > Math.Min(e.AsCurve().GetEndPoint(0).Z, e.AsCurve().GetEndPoint(1).Z))
                                min = Math.Min(e.AsCurve().GetEndPoint(0).Z, e.AsCurve().GetEndPoint(1).Z);
                        }
                    }
                }
            }

            return (double)min;
        }


        /// <summary>
        /// Gathers the wall's interior and exterior side faces by reference and hands them to
        /// mFaces.getFaces as its second argument, the position where Tee passes null.
        /// </summary>
        public List<Face> GetRefWithoutExtInt(Wall w)
        {
            var rtSet = new List<Face>();
            var lstRef = new List<Reference>();
            lstRef.AddRange(HostObjectUtils.GetSideFaces(w, ShellLayerType.Interior));
            lstRef.AddRange(HostObjectUtils.GetSideFaces(w, ShellLayerType.Exterior));
            var lstFaces = new List<Face>();
            foreach (var fr in lstRef)
                lstFaces.Add((Face)doc.GetElement(fr).GetGeometryObjectFromReference(fr));
            rtSet = mFaces.getFaces(w, lstFaces);
            return rtSet; // nointersecting int and ext
        }

        /// <summary>
        /// Wraps a single wall: after the same field defaults as the two-wall constructor it stores
        /// the wall, its axis line from WallToWLC and its width, leaving isTorc false and CR unset.
        /// </summary>
        public clWall(Document doc1, UIApplication uiapp1, clCheckRight CRPrevious, Wall curW)
        {
            BaseFrame3D = new List<Curve>();
            OpeningFrames = new List<List<Curve>>();
            PaintFrames = new List<clBIGFaceSplitter>();
            pStartX = 0.0;
            pStartXExist = 0.0;
            pStartXRailing = 0.0;
            ForwardEarth = new List<Curve>();
            BackwardEarth = new List<Curve>();
            ExistingEarth = new List<Curve>();
            lRailing = new List<clRailing>();
            isTorc = false;
            isRightBefore = false;
            CheckAfterBefore = true;
            lGrid = new List<clGrid>();
            isOverlap = false;
            isRegionDraw = true;
            Earth = new List<Curve>();
            isFrontEarthAllRight = false;
            isForwardEarthAboveBaseframe = false;
            isForwardEarthUnderBaseframe = false;
            isWarning = false;
            isWarningColor = false;
            isStackedProcessing = false;
            Stacks = new List<clWall>();
            doc = doc1;
            uiapp = uiapp1;
            WW = curW;
            WLC = mGeometricG.WallToWLC(WW);
            WallWidth = WW.Width;
        }

        public void GetCRVZ0()
        {
        }
    }
}
