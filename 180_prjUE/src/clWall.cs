/*
 * Gathers the geometry and material data of one Revit wall face, either the picked main face or an
 * end face between two walls, using one of three constructors. The main-face constructor reads the
 * wall, its width, its curve loops and its material colours, and sets isInterior by comparing the
 * picked face with the wall's first exterior side face. SetFrontEarthAllRight checks the
 * ForwardEarth chain against BaseFrame, extends its end segments onto the frame and then calls
 * JoinEarth to close the gaps. GetFaceInfo lists the wall's non-horizontal faces and merges those
 * that share a plan curve. GetTorcFace uses IsTorcReference to choose the end face lying between
 * the CR curves of two walls, so CR must already be set on this wall and on both walls passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using static iCurve;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using FenriTro.Refactoring.FoundationNS;

namespace prjUE
{
public partial class clWall
{
    public Document doc;
    private UIApplication uiapp;
    public Element elmnts;
    public Reference CurrentReference;
    public List<CurveLoop> crvls;
    public List<Curve> BaseFrame3D = new List<Curve>();
    /// <summary>
    /// Must be filled before SetFrontEarthAllRight is called, because an empty list makes the Max
    /// and Min calls there throw.
    /// </summary>
    public List<Curve> BaseFrame;
    public List<List<Curve>> BaseFrameTriangulated;
    public List<List<Curve>> OpeningFrames = new List<List<Curve>>();
    public List<clBIGFaceSplitter> PaintFrames = new List<clBIGFaceSplitter>();
    public Curve CrvZ0;
    public Color MatColor;
    public Color MatBackgroundColor;
    public Color MatForegroundColor;
    public ElementId MatPatternId;
    public ElementId MatBackgroundPatternId;
    public ElementId MatForegroundPatternId;
    public double pStartX = 0d;
    public double pStartXExist = 0d;
    public double pStartXRailing = 0d;
    public Curve WLC;
    /// <summary>
    /// Ordered chain of earth segments. SetFrontEarthAllRight and JoinEarth split, extend and
    /// rebuild these segments in place.
    /// </summary>
    public List<Curve> ForwardEarth = new List<Curve>();
    public List<Curve> BackwardEarth = new List<Curve>();
    public List<Curve> ExistingEarth = new List<Curve>();
    public double WallWidth;
    public List<clRailing> lRailing = new List<clRailing>();
    public Wall WW;
    public string patternName;
    public bool isInterior;
    public bool isTorc = false;
    /// <summary>
    /// Set only by the constructor that takes a clCheckRight. IsTorcReference and GetTorcFace read
    /// CR from the walls passed to them, and GetTorcFace also writes this.CR.
    /// </summary>
    public clCheckRight CR;
    public bool isRightBefore = false;
    bool CheckAfterBefore = true;
    public List<clGrid> lGrid = new List<clGrid>();
    public bool isOverlap = false;
    public bool isRegionDraw = true;
    public List<Curve> Earth = new List<Curve>();
    /// <summary>
    /// Set to true only by SetFrontEarthAllRight, and only when that method returns true.
    /// </summary>
    public bool isFrontEarthAllRight  = false;
    public bool isForwardEarthAboveBaseframe = false;
    public bool isForwardEarthUnderBaseframe = false;
    public bool isWarning = false;
    public bool isWarningColor = false;
    public bool isStackedProcessing = false;
    public List<clWall> Stacks = new List<clWall>();
    public Foundation foundation;
    
    #region Constructors
    /// <summary>
    /// Конструктор торцевсокй грани
    /// </summary>
    /// <param name="doc1"></param>
    /// <param name="uiapp1"></param>
    /// <param name="inf"></param>
    // ------------------------------------------------------------------------------------------------------
    public clWall(Document doc1, UIApplication uiapp1, ClFaceInfo inf)
    {
        // The end-face constructor does not load a Revit element, so WW, WallWidth and the
        // material fields keep their default values.
        doc = doc1;
        uiapp = uiapp1;
        isTorc = true;
        crvls = inf.cloop;
        CrvZ0 = mFunction.CurveUp(inf.HorCurve, 0d, "New(doc1 As Document, uiapp1 As UIApplication, inf As ClFaceInfo)");
        WLC = null;
    }
    
    /// <summary>
    /// Конструктор для главной грани
    /// </summary>
    /// <param name="doc1"></param>
    /// <param name="uiapp1"></param>
    /// <param name="ref"></param>
    // ------------------------------------------------------------------------------------------------------
    public clWall(Document doc1, UIApplication uiapp1, Reference @ref)
    {
        doc = doc1;
        uiapp = uiapp1;
        Element w1 = doc.GetElement(@ref);
        WW = (Wall)w1;
        WLC = mGeometricG.WallToWLC(WW);
        WallWidth = WW.Width;
        CurrentReference = @ref;
        // Only the first reference in the list of exterior side faces is compared with the picked
        // face.
        IList<Reference> rLst = HostObjectUtils.GetSideFaces(WW, ShellLayerType.Exterior);
        string mString = CurrentReference.ConvertToStableRepresentation(doc);
        string mString2 = rLst[0].ConvertToStableRepresentation(doc);
        // With false, CompareString compares the text case-sensitively and returns 0 only when the
        // strings match. A match sets isInterior to true.
        if (Operators.CompareString(mString, mString2, false) == 0)
        {
            this.isInterior = true;    
        }
        else
        {
            this.isInterior = false;
        }
        // The curve loops of the picked face are fetched first and then normalised in place
        // through the ref argument.
        crvls = mFunction.GetCrvls(doc, CurrentReference);
        mGeometricG.Normalize4(ref crvls);
        var CurrentFace = (Face)doc.GetElement(@ref).GetGeometryObjectFromReference(@ref);
        ElementId mMaterialId = CurrentFace.MaterialElementId;
        var WallMaterial = (Material)doc.GetElement(mMaterialId);
        // The version number string is converted to a double. Material colours are read only for
        // version 2019 or later, and older versions get the defaults.
        if (Conversions.ToDouble(uiapp1.Application.VersionNumber) >= 2019.0)
        {
            // A face that has no material falls back to the same defaults as older versions.
            if (!Information.IsNothing(WallMaterial))
            {
                MatInform.ClMatInform mc = new MatInform.ClMatInform(WallMaterial);
                MatColor = mc.Color;
                MatBackgroundColor = mc.BackgroundPatternColor;
                MatBackgroundPatternId = mc.BackgroundPatternId;
                MatForegroundColor = mc.ForegroundPatternColor;
                MatForegroundPatternId = mc.ForegroundPatternId;
            }
            else
            {
                mGeometricG.SetDefaultWallMaterialParameters(ref MatColor, ref MatBackgroundColor, ref MatBackgroundPatternId, ref MatForegroundColor,
                    ref MatForegroundPatternId);
            }
        }
        else
        {
            mGeometricG.SetDefaultWallMaterialParameters(ref MatColor, ref MatBackgroundColor, ref MatBackgroundPatternId, ref MatForegroundColor,
                ref MatForegroundPatternId);
        }
    }
    
    /// <summary>
    /// Конструктор для торцевой грани сборной
    /// </summary>
    /// <param name="doc1"></param>
    /// <param name="uiapp1"></param>
    /// <param name="CR1"></param>
    // ------------------------------------------------------------------------------------------------------
    public clWall(Document doc1, UIApplication uiapp1, clCheckRight CR1) : this(doc1, uiapp1, CR1.CorrectReference)
    {
        CR = CR1;
    }
    #endregion
    #region Functions
/// <summary>
/// Устанавливает правильность Грунта спереди
/// </summary>
/// <returns></returns>
// ------------------------------------------------------------------------------------------------------
public bool SetFrontEarthAllRight()
{
    // An empty chain fails straight away and leaves every flag unchanged.
    if (this.ForwardEarth.Count == 0) return false;
    // A single segment is split at its midpoint so that the chain has a separate first and last
    // segment to extend. For example, a segment from (0,0,0) to (4,0,2) becomes (0,0,0)-(2,0,1)
    // followed by (2,0,1)-(4,0,2). The second half is added before [0] is replaced, because
    // replacing [0] first would lose the original end point.
    if (this.ForwardEarth.Count == 1)
    {
        // A single segment shorter than 0.2 model units is rejected.
        if (this.ForwardEarth[0].Length < 0.2) return false;
        XYZ pInserted = (this.ForwardEarth[0].GetEndPoint(0) + this.ForwardEarth[0].GetEndPoint(1)) / 2d;
        this.ForwardEarth.Add(Line.CreateBound(pInserted, this.ForwardEarth[0].GetEndPoint(1)));
        this.ForwardEarth[0] = Line.CreateBound(this.ForwardEarth[0].GetEndPoint(0) ,pInserted);
    }
    
    // These are the lowest and highest Z values of the base frame. Coordinates are rounded to 4
    // decimals before comparison, so tiny differences do not count.
    double ZBaseFrameMax = this.BaseFrame.Select(f => Math.Max(f.GetEndPoint(0).Z, f.GetEndPoint(1).Z)).Max();
    double ZBaseFrameMin = this.BaseFrame.Select(f => Math.Min(f.GetEndPoint(0).Z, f.GetEndPoint(1).Z)).Min();

    List<XYZ> inBaseFrame = this.ForwardEarth.Select(f => f.GetEndPoint(1))
        .Union(this.ForwardEarth.Select(f => f.GetEndPoint(0)))
        .Where(f => Math.Round(f.Z, 4) < Math.Round(ZBaseFrameMin, 4)).ToList();
    // The check passes only when the number of points found below the frame equals two per
    // segment. For two segments that means 4 points strictly below ZBaseFrameMin. When it passes,
    // the earth is accepted without any extension.
    if (inBaseFrame.Any() && inBaseFrame.Count == this.ForwardEarth.Count * 2)
    {
        this.isForwardEarthUnderBaseframe = true;
        this.isFrontEarthAllRight = true;
        return true;
    }
    //  проверяем грунт выше базового контура ---------------------------------------------------------
    List<XYZ> inAboveBaseFrame = this.ForwardEarth.Select(f => f.GetEndPoint(1))
        .Union(this.ForwardEarth.Select(f => f.GetEndPoint(0)))
        .Where(f => Math.Round(f.Z, 4) > Math.Round(ZBaseFrameMax, 4)).ToList();
    if (inAboveBaseFrame.Any() && inAboveBaseFrame.Count == this.ForwardEarth.Count * 2)
    {
        this.isForwardEarthAboveBaseframe = true;
        this.isFrontEarthAllRight = true;
        return true;
    }
    
    // The last segment is tested against every base frame curve, and only a miss leads to the
    // forward search.
    Curve mCrv = this.ForwardEarth[this.ForwardEarth.Count - 1];
    bool isIntersection = false;
    for (int n = 0; n <= this.BaseFrame.Count-1; n++)
    {
        if (mFunction.IsIntersection(this.doc, mCrv, this.BaseFrame[n]))
        {
            isIntersection = true;
            break;
        }
    }
    if (!isIntersection)
    {
        // The probe starts at the segment's end point and points along its direction.
        XYZ VectToIntersection = (mCrv.GetEndPoint(1) - mCrv.GetEndPoint(0)).Normalize();
        VectToIntersection *= mFunction.AllowableGap;
        bool isExtended = false;
        while (true)
        {
            Line L1 = Line.CreateBound(mCrv.GetEndPoint(1), mCrv.GetEndPoint(1) + VectToIntersection);
            for (int k1 = 0; k1 <= this.BaseFrame.Count-1; k1++)
            {
                iCurve iCrv1 = L1.NiC();
                iCurve iCrv2 = this.BaseFrame[k1].NiC();
                IList<XYZ> mArr = iCrv1.GetIntersection(iCrv2);
                if (!Information.IsNothing(mArr) && mArr.Any())
                {
                    // A hit counts only if it comes from the first, shortest probe, allowing 0.1%
                    // for floating-point error. The segment's end is then moved to the first
                    // intersection point. A hit that appears only on a longer probe means the
                    // earth ends too far from the frame, so the method returns false.
                    if (L1.Length <= mFunction.AllowableGap*1.001)
                    {
                        this.ForwardEarth[this.ForwardEarth.Count-1] = Line.CreateBound(this.ForwardEarth[this.ForwardEarth.Count - 1].GetEndPoint(0), mArr[0]);
                        isExtended = true;
                        break;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            if (isExtended) break;
            // Each miss makes the probe 200 times longer: AllowableGap, then 200 times it, then
            // 40000 times it, and so on. The search gives up once the probe just tried is longer
            // than 1e9.
            VectToIntersection *= 200.0;
            if (L1.Length > 1000000000.0) return false;
        }
    }
    // The same search runs for the first segment. It probes backwards from the segment's start
    // point, and on a hit it moves that start point.
    Curve oCrv = this.ForwardEarth[0];
    bool isIntersection2 = false;
    for (int n = 0; n <= this.BaseFrame.Count-1; n++)
        if (mFunction.IsIntersection(this.doc, oCrv, this.BaseFrame[n]))
        {
            isIntersection2 = true;
            break;
        }
    if (!isIntersection2)
    {
        // As in the forward search, the first probe is exactly AllowableGap long.
        XYZ VectToIntersection = (oCrv.GetEndPoint(0) - oCrv.GetEndPoint(1)).Normalize();
        VectToIntersection *= mFunction.AllowableGap;
        bool isExtended = false;
        while (true)
        {
            Line L1 = Line.CreateBound(oCrv.GetEndPoint(0), oCrv.GetEndPoint(0) + VectToIntersection);
            for (int k1 = 0; k1 <= this.BaseFrame.Count-1; k1++)
            {
                iCurve iCrv1 = L1.NiC();
                iCurve iCrv2 = this.BaseFrame[k1].NiC();
                IList<XYZ> mArr = iCrv1.GetIntersection(iCrv2);
                if (!Information.IsNothing(mArr) && mArr.Any())
                {
                    if (L1.Length <= mFunction.AllowableGap*1.001)
                    {
                        this.ForwardEarth[0] = Line.CreateBound(mArr[0], this.ForwardEarth[0].GetEndPoint(1));
                        isExtended = true;
                        break;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            if (isExtended) break;
            VectToIntersection *= 200.0;
            if (L1.Length > 1000000000.0) return false;
        }
    }
    // Even after both ends reach the frame, the result is accepted only if the inner joints also
    // close.
    if (!this.JoinEarth()) return false;
    this.isFrontEarthAllRight = true;
    return true;
}

/// <summary>
/// Объединяет грунт от режет, если это одно и тоже значение
/// </summary>
/// <returns></returns>
public bool JoinEarth()
{
    // The value of allIs never changes, so the only false results come from the early returns.
    bool allIs = true;
    for (int n = 0; n <= this.ForwardEarth.Count - 2; n++)
    {
        // dB is the distance from the end of segment n to the start of the next segment. dE is the
        // distance from the end of segment n to the end of the next segment. The next segment is
        // treated as joined at whichever of its endpoints is nearer.
        double dB = this.ForwardEarth[n].GetEndPoint(1).DistanceTo(this.ForwardEarth[n + 1].GetEndPoint(0));
        double dE = this.ForwardEarth[n].GetEndPoint(1).DistanceTo(this.ForwardEarth[n + 1].GetEndPoint(1));
        if (dB < dE)
        {
            // A gap wider than AllowableGap ends the method with false. Segments already rebuilt
            // at earlier joints stay changed.
            if (dB > mFunction.AllowableGap)
            {
                return false;
            }
            // A segment that already touches, to 5 decimals, is left as it is.
            if (Math.Round(dB, 5) != 0.0)
            {
                this.ForwardEarth[n + 1] = Line.CreateBound(this.ForwardEarth[n].GetEndPoint(1), this.ForwardEarth[n + 1].GetEndPoint(1));
            }
        }
        else
        {
            if (dE > mFunction.AllowableGap)
            {
                return false;
            }
            // When the next segment's far end is nearer, it is rebuilt from the end of segment n
            // to its old start point. This reverses it so the chain runs head to tail. The rebuild
            // happens whenever dB is not zero to 5 decimals.
            if (Math.Round(dB, 5) != 0.0)
            {
                this.ForwardEarth[n + 1] = Line.CreateBound(this.ForwardEarth[n].GetEndPoint(1), this.ForwardEarth[n + 1].GetEndPoint(0));
            }
        }
    }
    return allIs;
}

/// <summary>
/// Функция, определяющая принадлежность торцевых граней главной грани по списку ссылок.
/// </summary>
/// <param name="doc"></param>
/// <param name="fi"></param>
/// <param name="W"></param>
/// <param name="WNext"></param>
/// <returns></returns>
// ------------------------------------------------------------------------------------------------------
public int IsTorcReference(Document doc, ClFaceInfo fi, clWall W, clWall WNext)
{
    // 2.0 is rounded to the integer 2 and passed as the comparison parameter of XYCompare.
    double accuracy = 2.0d;
    Curve mCurve = fi.HorCurve;
    // The four cases are tested in order and the first match wins. Case 1 is W's end point meeting
    // the face's start point while WNext's start point meets the face's end point. Cases 2 to 4
    // swap which endpoint of W's curve and of the face curve is used. If nothing matches, the
    // method returns -1.
    if (mFunction.XYCompare(W.CR.CorrectCurveReference.GetEndPoint(1), mCurve.GetEndPoint(0), (int) Math.Round(accuracy)))
        if (mFunction.XYCompare(WNext.CR.CorrectCurveReference.GetEndPoint(0),
            mCurve.GetEndPoint(1), (int) Math.Round(accuracy))) return 1;
    if (mFunction.XYCompare(W.CR.CorrectCurveReference.GetEndPoint(1), mCurve.GetEndPoint(1), (int) Math.Round(accuracy)))
        if (mFunction.XYCompare(WNext.CR.CorrectCurveReference.GetEndPoint(0), mCurve.GetEndPoint(0),
            (int) Math.Round(accuracy))) return 2;
    if (mFunction.XYCompare(W.CR.CorrectCurveReference.GetEndPoint(0), mCurve.GetEndPoint(1), (int) Math.Round(accuracy)))
        if (mFunction.XYCompare(WNext.CR.CorrectCurveReference.GetEndPoint(1), mCurve.GetEndPoint(0),
            (int) Math.Round(accuracy))) return 3;
    if (mFunction.XYCompare(W.CR.CorrectCurveReference.GetEndPoint(0), mCurve.GetEndPoint(0), (int) Math.Round(accuracy)))
        if (mFunction.XYCompare(WNext.CR.CorrectCurveReference.GetEndPoint(1), mCurve.GetEndPoint(1),
            (int) Math.Round(accuracy))) return 4;
    return -1;
}

/// <summary>
/// Возвращает список ClFaceInfo по стене
/// </summary>
/// <param name="w"></param>
/// <returns></returns>
// ------------------------------------------------------------------------------------------------------
public List<ClFaceInfo> GetFaceInfo(Wall w)
{
    var infs = new List<ClFaceInfo>();
    // The faces come from GetRefWithoutExtInt, and horizontal faces are then removed.
    List<Face> lf = this.GetRefWithoutExtInt(w);
    lf = lf.RemoveHorFacesFromList();
    for (int n = 0; n <= lf.Count-1; n++)
    {
        List<CurveLoop> cl = new List<CurveLoop>();
        CurveLoop c = new CurveLoop();
        // Only the first edge loop of each face is kept, so each ClFaceInfo holds exactly one
        // loop.
        c = lf[n].GetEdgesAsCurveLoops()[0];
        cl.Add(c);
        var newinfs0 = new ClFaceInfo(lf[n], lf[n].Reference, cl, w);
        infs.Add(newinfs0);
    }
    if (!Information.IsNothing(infs))
    {
        for (int inf = 0; inf <= infs.Count - 1; inf++)
        {
            int i2 = 0;
            while (i2 <= infs.Count - 1)
            {
                // Each unordered pair is examined once, with the earlier entry absorbing the later
                // one.
                if (inf < i2)
                {
                    var crvI1 = mGeometricG.GetHorizontalCurve(infs[inf].cloop[0], null).NiC().iCurveUp(0d, "");
                    var crvI2 = mGeometricG.GetHorizontalCurve(infs[i2].cloop[0], null).NiC().iCurveUp(0d, "");
                    // Two faces count as the same end face when their horizontal curves, taken
                    // through iCurveUp with 0, compare equal.
                    if (crvI1.IsEqual(crvI2))
                    {
                        // The Z range is taken from the start points of the loop curves. In a
                        // closed loop these start points cover every vertex.
                        double zMin1 = infs[inf].cloop[0].ToList()
                            .Select(f => f.GetEndPoint(0).Z)
                            .Min();
                        double zMax1 = infs[inf].cloop[0].ToList()
                            .Select(f => f.GetEndPoint(0).Z)
                            .Max();
                        double zMin2 = infs[i2].cloop[0].ToList()
                            .Select(f => f.GetEndPoint(0).Z)
                            .Min();
                        double zMax2 = infs[i2].cloop[0].ToList()
                            .Select(f => f.GetEndPoint(0).Z)
                            .Max();
                        // Two faces with identical Z ranges are both kept and not merged.
                        if (zMin1 == zMin2 & zMax1 == zMax2)
                        {
                            i2 = i2 + 1;
                            continue;
                        }

                        // The merged face is a vertical rectangle over crvI1's two plan endpoints,
                        // spanning the combined height. For example, faces from Z 0 to 3 and from
                        // Z 2 to 5 become one rectangle from Z 0 to 5.
                        double z1 = Math.Min(zMin1, zMin2);
                        double z2 = Math.Max(zMax1, zMax2);
                        var newCloop = new CurveLoop();
                        double x1 = crvI1.GetEndPoint(0).X;
                        double y1 = crvI1.GetEndPoint(0).Y;
                        double x2 = crvI1.GetEndPoint(1).X;
                        double y2 = crvI1.GetEndPoint(1).Y;
                        var l1 = Line.CreateBound(new XYZ(x1, y1, z1), new XYZ(x1, y1, z2));
                        var l2 = Line.CreateBound(new XYZ(x1, y1, z2), new XYZ(x2, y2, z2));
                        var l3 = Line.CreateBound(new XYZ(x2, y2, z2), new XYZ(x2, y2, z1));
                        var l4 = Line.CreateBound(new XYZ(x2, y2, z1), new XYZ(x1, y1, z1));
                        newCloop.Append(l1);
                        newCloop.Append(l2);
                        newCloop.Append(l3);
                        newCloop.Append(l4);
                        infs[inf].cloop = new List<CurveLoop> { newCloop };
                        infs[inf].crvs = newCloop.ToList();
                        // IsWarning marks that this entry was built by merging.
                        infs[inf].IsWarning = true;
                        infs.RemoveAt(i2);
                        // Stepping the index back cancels the increment at the end of the loop, so
                        // the entry that moves into the removed slot is checked next.
                        i2 = i2 - 1;
                    }

                }

                i2 = i2 + 1;
            }
        }
    }


    return infs;
}

/// <summary>
/// Получает торцевую грань главной по одной из ссылок, являющихся торцевыми
/// </summary>
/// <param name="mInf"></param>
/// <param name="W"></param>
/// <param name="WNext"></param>
/// <returns></returns>
// ------------------------------------------------------------------------------------------------------
public ClFaceInfo GetTorcFace(List<ClFaceInfo> mInf, clWall W, clWall WNext)
{
    // Stays null if no face matches, and callers receive that null.
    ClFaceInfo CorrectInf = default(ClFaceInfo);
    int n = mInf.Count - 1;
    for (int i = 0; i <= n; i++)
    {
        // Faces without a reference are skipped, and the first matching face ends the scan.
        if (!Information.IsNothing(mInf[i].Ref))
        {
            int rez = this.IsTorcReference(this.doc, mInf[i], W, WNext);
            if (rez != -1)
            {
                // Selecting the end face replaces this wall's CurrentReference, which was set when
                // the wall was constructed.
                this.CurrentReference = mInf[i].Ref;
                Curve crvU = mInf[i].HorCurve;
                double accuracy = 0.1;
                iCurve iCrvU = crvU.NiC().iCurveUp(0d, "");
                iCurve iCrvW = W.CR.CorrectCurveReference.NiC().iCurveUp(0d, "");
                iCurve iCrvWNext = WNext.CR.CorrectCurveReference.NiC().iCurveUp(0d, "");
                // The face's horizontal curve becomes this wall's CR curve. It is reversed when,
                // in plan and within 0.1, its end point lies near W's end point or its start point
                // lies near W's start point. Both checks assign the same reversed curve, so
                // meeting both conditions does not undo the reversal.
                this.CR.CorrectCurveReference = crvU;
                if (iCrvW.EndPoint().DistanceTo(iCrvU.EndPoint()) < accuracy) this.CR.CorrectCurveReference = crvU.CreateReversed();
                if (iCrvW.StartPoint().DistanceTo(iCrvU.StartPoint()) < accuracy) this.CR.CorrectCurveReference = crvU.CreateReversed();
                CorrectInf = mInf[i];
                break;
            }
        }
    }
    return CorrectInf;
}
    #endregion
}
}
