/*
 * Partial clWall members that compute and draw the earth lines of a wall in a Revit section view.
 * SetEarthLine samples points along a curve offset from the wall line WLC and hands them to
 * clEllipseEarth, which fills ForwardEarth or BackwardEarth. GetForwardBackwardDirection decides
 * which offset side counts as forward. DrawEarth2 draws both lists as pinned splines through
 * DrawEarthCurves, and draws ExistingEarth as plain detail curves, each with its own line style.
 * MagicSpline and DelExcessContur edit a CurveLoop list in place through ref. Members that create
 * or change elements need an open Revit transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Cls_Axis;
using MatInform;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using prjUE;
using System;
using System.Collections.Generic;
using System.Linq;
using FenriTro.Refactoring;
using FenriTro.Refactoring.Earth;
using FenriTro.Refactoring.Links;
using FenriTro.Refactoring.LineStyle;
using FenriTro.Refactoring.SmallFunction;
using static FenriTro.Refactoring.UESettings;

namespace prjUE
{
  public partial class clWall
  {
    /// <summary>
    /// Returns the filled region type named "Underground_Hidden_Wall". If myPatterns holds one, the
    /// first match is reused. Otherwise regType is duplicated under that name and given a white
    /// solid-fill foreground. The First call throws when the document has no solid fill pattern.
    /// </summary>
    public FilledRegionType GetWhiteFilledRegionType(
      IEnumerable<FilledRegionType> myPatterns,
      FilledRegionType regType)
    {
      IEnumerable<FilledRegionType> filledRegionTypes = myPatterns.Where<FilledRegionType>((Func<FilledRegionType, bool>) (f => f.Name == "Underground_Hidden_Wall"));
      if (filledRegionTypes.Any<FilledRegionType>())
        return filledRegionTypes.ElementAtOrDefault<FilledRegionType>(0);
      FilledRegionType filledRegionType = (FilledRegionType) regType.Duplicate("Underground_Hidden_Wall");
      FillPatternElement fillPatternElement = new FilteredElementCollector(this.doc).OfClass(typeof (FillPatternElement)).Cast<FillPatternElement>().First<FillPatternElement>((Func<FillPatternElement, bool>) (a => a.GetFillPattern().IsSolidFill));
      filledRegionType.ForegroundPatternId = fillPatternElement.Id;
      filledRegionType.ForegroundPatternColor = new Autodesk.Revit.DB.Color(255, 255, 255);
      return filledRegionType;
    }

    /// <summary>
    /// For each loop, finds every run of two or more consecutive curves that match an Earth curve.
    /// Each such run is collapsed into one curve built by DrobSplinePoints, and the loop in LoCL is
    /// replaced. The return value is always null; the result is the modified LoCL.
    /// </summary>
    public object MagicSpline(ref List<CurveLoop> LoCL)
    {
      object obj = (object) null;
      int num1 = LoCL.Count - 1;
      for (int index1 = 0; index1 <= num1; ++index1)
      {
        List<Curve> list = LoCL[index1].ToList<Curve>();
        bool flag = false;
        List<int> intList = new List<int>();
        int num2 = list.Count - 1;
        for (int index2 = 0; index2 <= num2; ++index2)
        {
          Curve curve = list[index2];
          foreach (Curve c in this.Earth)
          {
            // A curve matches when its NiC form equals the Earth curve's NiC form in either
            // direction. A curve matching several Earth curves is added more than once.
            if (Conversions.ToBoolean(Operators.OrObject((object) mGeometricG.NiC(curve).IsEqual(mGeometricG.NiC(c)), NewLateBinding.LateGet((object) mGeometricG.NiC(curve), (System.Type) null, "IsEqual", new object[1]
            {
              (object) mGeometricG.NiC(c).CreateReversed()
            }, null, null, null))))
              intList.Add(index2);
          }
        }
        // Walks intList from the back so that replacing a run leaves the indices of earlier runs
        // valid. Example: intList [1,2,5,6,7] reaches the break at 5 with rangeCount 3, so curves
        // 5..7 become one curve. The list then shrinks to [1,2].
        int index3 = intList.Count - 1;
        int rangeCount = 0;
        for (; index3 > 0; index3 += -1)
        {
          ++rangeCount;
          // A gap before intList[index3] means the current run starts at intList[index3] and
          // covers rangeCount entries. A run of one is only dropped from intList.
          if (intList[index3] - 1 != intList[index3 - 1])
          {
            if (rangeCount > 1)
            {
              List<Curve> range = list.GetRange(intList[index3], rangeCount);
              // Spline points are the start point of each curve in the run plus the end point of
              // the last curve.
              List<XYZ> list1 = range.Select<Curve, XYZ>((Func<Curve, XYZ>) (f => f.GetEndPoint(0))).ToList<XYZ>();
              list1.Add(range[range.Count - 1].GetEndPoint(1));
              Curve curve = mGeometricG.DrobSplinePoints(list1);
              list.RemoveRange(intList[index3], rangeCount);
              list.Insert(intList[index3], curve);
              flag = true;
            }
            intList.RemoveRange(index3, rangeCount);
            rangeCount = 0;
          }
        }
        // After the backward walk only the leading run is left, unbroken; index3 is 0 here. In the
        // [1,2] example rangeCount is 1, so curves 1 and 2 (rangeCount + 1) are merged.
        if (intList.Count > 1)
        {
          List<Curve> list2 = list.GetRange(intList[0], rangeCount + 1);
          List<XYZ> list3 = list2.Select<Curve, XYZ>((Func<Curve, XYZ>) (f => f.GetEndPoint(0))).ToList<XYZ>();
          list3.Add(list2[list2.Count - 1].GetEndPoint(1));
          Curve curve = mGeometricG.DrobSplinePoints(list3);
          list.RemoveRange(intList[index3], rangeCount + 1);
          list.Insert(intList[index3], curve);
          flag = true;
        }
        // Only loops that actually changed are rebuilt, which keeps untouched loops unchanged.
        if (flag)
          LoCL[index1] = mFunction.ListOfCurvToCurveLoop(list);
      }
      return obj;
    }

    /// <summary>
    /// Uses only the first loop. It takes its curves 0..GetIteratorNumber inclusive;
    /// ElementAtOrDefault yields null past the end. It then adds an iCurve from the end of curve 3
    /// back to the start of curve 0 and returns a single rebuilt loop.
    /// </summary>
    public List<CurveLoop> testChange(List<CurveLoop> loc)
    {
      List<CurveLoop> curveLoopList = new List<CurveLoop>();
      List<Curve> curves = new List<Curve>();
      int iteratorNumber = mGeometricG.GetIteratorNumber();
      for (int index = 0; index <= iteratorNumber; ++index)
        curves.Add(loc[0].ElementAtOrDefault(index));
      iCurve iCurve = new iCurve(loc[0].ElementAtOrDefault(3).GetEndPoint(1), loc[0].ElementAtOrDefault(0).GetEndPoint(0));
      curves.Add(iCurve.C);
      curveLoopList.Add(mFunction.ListOfCurvToCurveLoop(curves));
      return curveLoopList;
    }

    /// <summary>
    /// Removes every loop that has any curve for which IsLineInContur against BaseFrame is false.
    /// The return value is always null.
    /// </summary>
    public object DelExcessContur(ref List<CurveLoop> Contur)
    {
      object obj = (object) null;
      for (int index1 = 0; index1 <= Contur.Count - 1; ++index1)
      {
        int num = Enumerable.ToList<Curve>((IEnumerable<Curve>) Contur[index1]).Count - 1;
        for (int index2 = 0; index2 <= num; ++index2)
        {
          if (!IsLineInContur(Enumerable.ToList<Curve>((IEnumerable<Curve>) Contur[index1])[index2], this.BaseFrame))
          {
            Contur.RemoveAt(index1);
            // Stepping back after RemoveAt makes the loop that shifted into this slot get checked
            // too.
            --index1;
            break;
          }
        }
      }
      return obj;
    }

    /// <summary>
    /// Finds or creates three localized line styles: red solid for forward, black dashed for
    /// backward and green dash-dot for existing earth. Forward and backward lists go through
    /// DrawEarthCurves as splines. Existing curves are drawn one by one, with X and Y swapped via
    /// CurveXYChange when isXYChange is set.
    /// </summary>
    public void DrawEarth2(ViewSection ew, bool isXYChange, bool bExceptionSet)
    {
      Autodesk.Revit.DB.Color color1 = new Autodesk.Revit.DB.Color(255, 0, 0);
      Autodesk.Revit.DB.GraphicsStyle lineStyle1 = LineStyleService.FindOrCreateLineStyle(this.doc, color1, MultiLangController.GetStringValueByVariableName("textBehindFrontLineName"), "Solid");
      Autodesk.Revit.DB.Color color2 = new Autodesk.Revit.DB.Color(0, 0, 0);
      Autodesk.Revit.DB.GraphicsStyle lineStyle2 = LineStyleService.FindOrCreateLineStyle(this.doc, color2, MultiLangController.GetStringValueByVariableName("textBehindBackLineName"), MultiLangController.GetStringValueByVariableName("textBehindDashPatternName"));
      Autodesk.Revit.DB.Color color3 = new Autodesk.Revit.DB.Color(0, 255, 0);
      Autodesk.Revit.DB.GraphicsStyle lineStyle3 = LineStyleService.FindOrCreateLineStyle(this.doc, color3, MultiLangController.GetStringValueByVariableName("textBehindExistingLineName"), MultiLangController.GetStringValueByVariableName("textBehindDashDotPatternName"));
      this.DrawEarthCurves(this.ForwardEarth, (View) ew, lineStyle1, isXYChange, "ForwardEarth");
      this.DrawEarthCurves(this.BackwardEarth, (View) ew, lineStyle2, isXYChange, "BackwardEarth");
      int num = this.ExistingEarth.Count - 1;
      for (int index = 0; index <= num; ++index)
      {
        try
        {
          DetailCurve detailCurve;
          if (isXYChange)
            detailCurve = this.doc.Create.NewDetailCurve((View) ew, mFunction.CurveXYChange(this.ExistingEarth[index]));
          else
            detailCurve = this.doc.Create.NewDetailCurve((View) ew, this.ExistingEarth[index]);
          detailCurve.LineStyle = (Autodesk.Revit.DB.Element) lineStyle3;
        }
        catch (Exception ex) when (bExceptionSet)
        {
          ProjectData.SetProjectError(ex);
          ProjectData.ClearProjectError();
        }
      }
    }

    /// <summary>
    /// Redraws the curves as smooth splines. Each curve is first split into straight segments, and
    /// the segments are grouped into connected chains. Each chain becomes one pinned HermiteSpline
    /// detail curve with newGraphicsStyle.
    /// </summary>
    public void DrawEarthCurves(
      List<Curve> Earth,
      View ew,
      Autodesk.Revit.DB.GraphicsStyle newGraphicsStyle,
      bool isXYChange,
      string GroupName)
    {
      if (Earth.Count == 0)
        return;
      List<Curve> curveList1 = new List<Curve>();
      foreach (Curve curve in (List<Curve>) Earth)
      {
        List<XYZ> xyzList = new List<XYZ>();
        xyzList.Add(curve.GetEndPoint(0));
        // Intermediate points come from tessellatePoints with spacing argument 0.164042, between
        // the curve's own end points.
        xyzList.AddRange((IEnumerable<XYZ>) mGeometricG.tessellatePoints(curve, 0.164042));
        xyzList.Add(curve.GetEndPoint(1));
        int num = xyzList.Count - 2;
        for (int index = 0; index <= num; ++index)
          curveList1.Add((Curve) Autodesk.Revit.DB.Line.CreateBound(xyzList[index], xyzList[index + 1]));
      }
      // Rebinding the parameter affects only this method; the caller's list is unchanged.
      Earth = curveList1;
      List<List<XYZ>> xyzListList = new List<List<XYZ>>();
      List<XYZ> collection = new List<XYZ>();
      if (isXYChange)
        collection.Add(mFunction.CurveXYChange(Earth[0]).GetEndPoint(0));
      else
        collection.Add(Earth[0].GetEndPoint(0));
      int num1 = Earth.Count - 1;
      for (int index = 0; index <= num1; ++index)
      {
        if (isXYChange)
        {
          // A chain breaks when a segment's end differs from the next segment's start by
          // XYZCompare precision 10. Example: segments 0→1, 1→2 and 5→6 give chains [0,1,2] and
          // [5,6].
          if (index != Earth.Count - 1 && !mFunction.XYZCompare(Earth[index].GetEndPoint(1), Earth[index + 1].GetEndPoint(0), 10))
          {
            collection.Add(mFunction.CurveXYChange(Earth[index]).GetEndPoint(1));
            List<XYZ> xyzList = new List<XYZ>();
            xyzList.AddRange((IEnumerable<XYZ>) collection);
            xyzListList.Add(xyzList);
            collection = new List<XYZ>();
            collection.Add(mFunction.CurveXYChange(Earth[index + 1]).GetEndPoint(0));
          }
          else
            collection.Add(mFunction.CurveXYChange(Earth[index]).GetEndPoint(1));
        }
        else if (index != Earth.Count - 1 && !mFunction.XYZCompare(Earth[index].GetEndPoint(1), Earth[index + 1].GetEndPoint(0), 10))
        {
          collection.Add(Earth[index].GetEndPoint(1));
          List<XYZ> xyzList = new List<XYZ>();
          xyzList.AddRange((IEnumerable<XYZ>) collection);
          xyzListList.Add(xyzList);
          collection = new List<XYZ>();
          collection.Add(Earth[index + 1].GetEndPoint(0));
        }
        else
          collection.Add(Earth[index].GetEndPoint(1));
      }
      // The last chain is never closed inside the loop, so it is added here.
      xyzListList.Add(collection);
      List<ElementId> elementIdList = new List<ElementId>();
      try
      {
        foreach (List<XYZ> xyzList in xyzListList)
        {
          // Chains with fewer than two points cannot form a spline and are skipped.
          if (xyzList.Count >= 2)
          {
            HermiteSpline hermiteSpline = HermiteSpline.Create((IList<XYZ>) xyzList, false);
            DetailCurve element = this.doc.Create.NewDetailCurve(ew, (Curve) hermiteSpline);
            // When NewDetailCurve returns null, the view's curve elements are searched instead.
            // Any whose geometry compareTwoGeometry matches to the spline get the style and are
            // pinned.
            if (!Information.IsNothing((object) element))
            {
              element.LineStyle = (Autodesk.Revit.DB.Element) newGraphicsStyle;
              element.Pinned = true;
              elementIdList.Add(element.Id);
            }
            else
            {
              ElementOwnerViewFilter filter = new ElementOwnerViewFilter(ew.Id);
              FilteredElementCollector elementCollector = new FilteredElementCollector(this.doc);
              List<Autodesk.Revit.DB.Element> list = elementCollector.WherePasses((ElementFilter) filter).OfClass(typeof (CurveElement)).ToElements().ToList<Autodesk.Revit.DB.Element>();
              foreach (CurveElement curveElement in list)
              {
                if (mGeometricG.compareTwoGeometry(curveElement.GeometryCurve, hermiteSpline, isXYChange))
                {
                  curveElement.LineStyle = (Autodesk.Revit.DB.Element) newGraphicsStyle;
                  curveElement.Pinned = true;
                  elementIdList.Add(curveElement.Id);
                }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        ProjectData.ClearProjectError();
      }
    }

    /// <summary>
    /// Does nothing when lRailing is null. Otherwise each railing draws its own detail component,
    /// named after its Revit element, and may update Virgins through ref.
    /// </summary>
    public void CreateRailingTypeWithGeometry(
      ViewSection ew,
      bool isXYChange,
      bool bExceptionSet,
      ref List<clRailingV> Virgins)
    {
      if (Information.IsNothing((object) this.lRailing))
        return;
      int num = this.lRailing.Count - 1;
      for (int index = 0; index <= num; ++index)
      {
        string name = this.doc.GetElement(this.lRailing[index].id).Name;
        this.lRailing[index].CreateDetailComponent(ew, isXYChange, name, bExceptionSet, ref Virgins);
      }
    }

    /// <summary>
    /// Picks one of the wall's two face lines, its location curve offset by half the width to
    /// either side. A circle of radius width/4 around p0 after mFunction.Z0 is built from two arcs,
    /// 1°–10° and 10°–361°. The + side is returned if either arc touches it, otherwise the − side.
    /// </summary>
    private Curve GetReferenceLocationCurve(Document doc, Reference @ref, XYZ p0)
    {
      Wall wall = (Wall) doc.GetElement(@ref.ElementId);
      double num = wall.Width / 2.0;
      Curve curve1 = ((LocationCurve) wall.Location).Curve;
      Curve curve2 = curve1.CreateOffset(num, new XYZ(0.0, 0.0, 1.0));
      Curve curve3 = curve1.CreateOffset(-num, new XYZ(0.0, 0.0, 1.0));
      XYZ p = mFunction.Z0(p0);
      XYZ xyz1 = new XYZ(1.0, 0.0, 0.0);
      XYZ xyz2 = new XYZ(0.0, 1.0, 0.0);
      Arc arc1 = Autodesk.Revit.DB.Arc.Create(p, num / 2.0, mFunction.GradToRad(1.0), mFunction.GradToRad(10.0), xyz1, xyz2);
      Arc arc2 = Autodesk.Revit.DB.Arc.Create(p, num / 2.0, mFunction.GradToRad(10.0), mFunction.GradToRad(361.0), xyz1, xyz2);
      return !mFunction.IsIntersection(doc, curve2, (Curve) arc1) && !mFunction.IsIntersection(doc, curve2, (Curve) arc2) ? curve3 : curve2;
    }

    public void SetEarthLine(
      Document doc,
      double ValidationArea,
      List<ElementId> VisibleElementId,
      bool isForward,
      ref bool bShowMessage,
      XYZ pBefore,
      View V3D,
      List<ElementsInLink> linksExistingElements,
      VisibilitySettingsBySurfaceType visibilitySettings)
    {
      // Hosts and link instances are measured together; with neither there is nothing to sample.
      List<ElementId> elementIdList = VisibleElementId.Concat<ElementId>(linksExistingElements.Select<ElementsInLink, ElementId>((Func<ElementsInLink, ElementId>) (x => x.LinkId))).ToList<ElementId>();
      if (!elementIdList.Any<ElementId>())
        return;
      double HigherZ;
      double LowerZ;
      GetTopAndBottomZOfView.Run((View3D) V3D, (IList<ElementId>) elementIdList, out HigherZ, out LowerZ);
      Curve second;
      try
      {
        // ValidationArea is the offset distance from WLC; a failing offset aborts the method.
        second = this.WLC.CreateOffset(ValidationArea, new XYZ(0.0, 0.0, 1.0));
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        // bShowMessage is passed by ref and cleared, so repeated calls show the warning only once.
        if (bShowMessage)
        {
          bShowMessage = false;
          System.Windows.Forms.MessageBox.Show(MultiLangController.GetStringValueByVariableName("msgValidationAreaIsBig"), MultiLangController.GetStringValueByVariableName("msgCaptionMessage"));
        }
        ProjectData.ClearProjectError();
        return;
      }
      // Points along the offset curve at argument 0.08 become the probes for
      // GetPointsOnElementsNearWalls, searched from HigherZ.
      List<XYZ> Pnts = mGeometricG.NiC(second).MagicTessellate(0.08);
      clSwichVisibleTopoEdge visibleTopoEdge = new clSwichVisibleTopoEdge(doc, V3D);
      // Topo edges are switched on only while the points are collected, then switched off again.
      visibleTopoEdge.TOPOEdgeSwitchON();
      List<EarthPoint> pointsOnElementsNearWalls = FenriTro.Refactoring.Earth.GetPointsOnElementsNearWalls.Run(VisibleElementId, V3D, HigherZ, Pnts, linksExistingElements, new VisibilityForLinks(visibilitySettings.useTopo, visibilitySettings.useToposolid, visibilitySettings.useFloor, visibilitySettings.useRoof, visibilitySettings.useStairsRamp, visibilitySettings.useRoad, visibilitySettings.useHardscape));
      List<clXYZEarth> list2 = pointsOnElementsNearWalls.Select<EarthPoint, clXYZEarth>(f => new clXYZEarth(f.Point, f.OnEarth)).ToList<clXYZEarth>();
      visibleTopoEdge.TOPOEdgeSwitchOFF();
      // clEllipseEarth writes its result through ref into ForwardEarth or BackwardEarth, depending
      // on the side.
      if (isForward)
        new clEllipseEarth(doc, this.WLC, list2, this.CR.CorrectCurveReference, second, ref this.ForwardEarth, this.pStartX, pBefore);
      else
        new clEllipseEarth(doc, this.WLC, list2, this.CR.CorrectCurveReference, second, ref this.BackwardEarth, this.pStartX, pBefore);
    }

    /// <summary>
    /// Offsets WLC by 1.01 × WallWidth to both sides. Each side is measured from the start of the
    /// raised reference curve to that side's matching end, using end 1 when the offset is reversed
    /// against the reference. Example: distances 0.2 and 3.0 give Forward = 1 and Backward = -1. A
    /// tie makes Forward -1.
    /// </summary>
    public clFB GetForwardBackwardDirection()
    {
      Curve curve1 = mFunction.CurveUp(this.CR.CorrectCurveReference, 0.0, "GetForwardBackwardDirection");
      XYZ endPoint1 = curve1.GetEndPoint(0);
      Curve curve2 = this.WLC.CreateOffset(this.WallWidth * 1.01, new XYZ(0.0, 0.0, 1.0));
      Curve curve3 = this.WLC.CreateOffset(-this.WallWidth * 1.01, new XYZ(0.0, 0.0, 1.0));
      double num2 = !mGeometricG.IsReversed(curve2, curve1) ? endPoint1.DistanceTo(curve2.GetEndPoint(0)) : endPoint1.DistanceTo(curve2.GetEndPoint(1));
      double num3 = !mGeometricG.IsReversed(curve3, curve1) ? endPoint1.DistanceTo(curve3.GetEndPoint(0)) : endPoint1.DistanceTo(curve3.GetEndPoint(1));
      clFB clFb = new clFB();
      if (num2 < num3)
      {
        clFb.ForwardDirection = 1;
        clFb.BackwardDirection = -1;
      }
      else
      {
        clFb.ForwardDirection = -1;
        clFb.BackwardDirection = 1;
      }
      return clFb;
    }
  }
}
