/*
 * Totals the length of the curve elements selected in Revit and shows the result in a message box.
 * Execute hands off to GetLength, which filters the selection, collects the bound location curves
 * and drops vertical ones. It then measures the union length through CurveJoiner and converts it
 * to the document's display units. A value read from the current user's registry chooses between
 * two result branches, and the selection helpers are shared by both. The offset, merge and flatten
 * helpers are private and are not called by the command path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
using MultiLan;
using CheckMulti;

namespace prjTotalLength
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for this command, so any model
    /// change here must start and commit its own Transaction.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class clTotalLength : IExternalCommand
    {
        /// <summary>
        /// Ignores the message and elements arguments and returns whatever GetLength returns.
        /// </summary>
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            return GetLength(revit);
        }

        /// <summary>
        /// Every exit returns Result.Succeeded, including when nothing usable is selected, which
        /// returns early after creating a clCheck.
        /// </summary>
        public Result GetLength(ExternalCommandData revit)
        {
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Menu(revit.Application, Assembly.GetExecutingAssembly().Location);
            var document = revit.Application.ActiveUIDocument.Document;
            List<Curve> list;
            List<Element> elements = new List<Element>();
            int i;
            Result functionReturnValue = default;
            RegistryKey currentUserReg;
            List<ElementId> list2;
            double total = 0;
            RegistryKey HKCU;
            string text;
            double? maxZ;
            string length;
            string LengthText;
            List<Curve> curveList;
            Curve curve;
            var reference = new List<Reference>();
            // The selection is mapped to elements and kept only when the runtime type exactly
            // equals one of the listed model or detail curve classes, so subclasses of those types
            // would not pass; the | operators evaluate every comparison.
            list = new List<Curve>();

            // Get elements (line only)
            elements = revit.Application.ActiveUIDocument.Selection.GetElementIds().Select((ElementId _obj) => document.GetElement(_obj)).Where((Element _asf) => (_asf.GetType() == typeof(ModelLine)) | (_asf.GetType() == typeof(ModelArc)) | (_asf.GetType() == typeof(ModelHermiteSpline)) | (_asf.GetType() == typeof(ModelNurbSpline)) | (_asf.GetType() == typeof(ModelEllipse)) | (_asf.GetType() == typeof(DetailLine)) | (_asf.GetType() == typeof(DetailArc)) | (_asf.GetType() == typeof(DetailNurbSpline)) | (_asf.GetType() == typeof(DetailEllipse))).ToList();

            // Open Registry
            HKCU = Registry.CurrentUser;
            // The key is opened writable, and the next step creates it when missing, so GetValue
            // below always runs on a real key.
            currentUserReg = HKCU.OpenSubKey(ArcGeometryUtils.SettingsKeyPath, true); // 읽기/쓰기 권한으로 레지스트리를 엽니다.
            if (Information.IsNothing(currentUserReg)) // 레지스트리가 없을 때
                currentUserReg = HKCU.CreateSubKey(ArcGeometryUtils.SettingsKeyPath);
            // This stored value picks the branch further down. Only an exact, case-sensitive match
            // with DBXClass.lanEnglish takes the English path.
            text = Conversions.ToString(currentUserReg.GetValue(DBXClass.RegPath));
            // Filters the element list in place with the Wall, FaceWall, Ramps, Lines and Stairs
            // test, before the emptiness check that follows.
            get_CurveLinesCount(document, reference, elements);
            if (elements.Count == 0)
            {
                // With no qualifying element, a clCheck is built from the assembly path plus
                // DBXClass.lanPath and the command ends.
                var check = new clCheck(revit.Application, Assembly.GetExecutingAssembly().Location + DBXClass.lanPath);
                functionReturnValue = Result.Succeeded;
                return functionReturnValue;
            }
            // Starting maxZ at 0 means the search below only raises it, so the highest Z it keeps
            // is never below 0.
            maxZ = 0d;
            if (Information.IsNothing(maxZ)) // Maxz가 정해지지 않았을때.
            {
                var check = new clCheck(revit.Application, Assembly.GetExecutingAssembly().Location + DBXClass.lanPath);
            }
            else
            {
                list2 = new List<ElementId>();
                // Get curveloop
                foreach (var curveLoop in elements)
                {
                    // Elements failing the same predicate contribute nothing; only those whose
                    // category name matches the Lines category add a curve.
                    if (get_CurveLinesCount(document, curveLoop))
                    {
                        curveList = new List<Curve>();

                        // if it is detail line
                        if (!Information.IsNothing(curveLoop.Category) && Operators.CompareString(curveLoop.Category.Name, Category.GetCategory(document, BuiltInCategory.OST_Lines).Name, false) == 0)
                        {
                            // A direct cast, so an element in the Lines category whose Location is
                            // not a LocationCurve would throw here.
                            var locationCurve = (LocationCurve)curveLoop.Location;
                            curveList.Add(locationCurve.Curve);
                        }

                        foreach (var index in curveList)
                        {
                            curve = index;
                            // Unbound curves are skipped because the GetEndPoint calls below
                            // require a bound curve.
                            if (curve.IsBound)
                                list.Add(curve);
                        }
                    }
                }

                // Find the highest z value
                for (i = list.Count - 1; i >= 0; i += -1)
                {
                    // Both endpoints are checked, so a curve running from Z 2 to Z 7 lifts maxZ to
                    // 7.
                    if (maxZ < list[i].GetEndPoint(0).Z)
                        maxZ = list[i].GetEndPoint(0).Z;
                    if (maxZ < list[i].GetEndPoint(1).Z)
                        maxZ = list[i].GetEndPoint(1).Z;
                }

                // Remove vertical curves
                for (i = list.Count - 1; i >= 0; i += -1)
                {
                    // The loop runs backwards so RemoveAt only shifts entries that were already
                    // checked.
                    var aa = new iCurve(list[i], null);
                    if (aa.IsVertical(5) == true)
                        list.RemoveAt(i);
                }

                // Show Result UI
                if (Operators.CompareString(text, DBXClass.lanEnglish, false) == 0)
                {
                    // Overlapping curves are merged before measuring, so shared segments are
                    // counted once. This branch also runs when the list is empty.
                    double total2 = CurveJoiner.GetUnionLength(list, 500, 0.00001);
                    var ooldConnector = new clOldConnector(document);
                    // GetUnionLength works in internal units, and that value is converted once
                    // here for display.
                    total = ooldConnector.ConvertFromInternalUnits(document, total2, InternalUnitType.Length);
                    // ToString follows the current culture, so a value such as 12,5 becomes 12.5
                    // before it is formatted in the document's units.
                    length = total.ToString().Replace(',', '.');
                    LengthText = ooldConnector.ChangeTextToExternalUnitFormat(length, document.GetUnits(), InternalUnitType.Length);
                    MessageBox.Show(DBXClass.GetTransLator().Translate("Length") + DBXClass.vbCrLf + LengthText, DBXClass.GetTransLator().Translate("RpjLength"));
                    functionReturnValue = Result.Succeeded;
                }
                else
                {
                    // Unlike the English branch, this one stops early with a clCheck when every
                    // curve was removed.
                    if (list.Count == 0)
                    {
                        var check = new clCheck(revit.Application, Assembly.GetExecutingAssembly().Location + DBXClass.lanPath);
                        functionReturnValue = Result.Succeeded;
                        return functionReturnValue;
                    }
                    else
                    {
                        // The merged length is in internal units and is converted once, below.
                        total = CurveJoiner.GetUnionLength(list, 500, 0.00001);
                        {
                            var ooldConnector = new clOldConnector(document);
                            total = ooldConnector.ConvertFromInternalUnits(document, total, InternalUnitType.Length);
                            length = total.ToString().Replace(',', '.');
                            LengthText = ooldConnector.ChangeTextToExternalUnitFormat(length, document.GetUnits(), InternalUnitType.Length);
                            // Options use the document's default text note type, right-aligned.
                            var options = new TextNoteOptions();
                            {
                                var withBlock = options;
                                ElementId typeId = document.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
                                withBlock.TypeId = typeId;
                                options.HorizontalAlignment = HorizontalTextAlignment.Right;
                            }

                            if (Operators.CompareString(text, DBXClass.lanEnglish, false) == 0)
                            {
                                MessageBox.Show(DBXClass.GetTransLator().Translate("Length") + DBXClass.vbCrLf + LengthText, DBXClass.GetTransLator().Translate("RpjLength"));
                            }
                            else
                            {
                                // Passes the Korean label key to the translator instead of the
                                // English "Length" key.
                                MessageBox.Show(DBXClass.GetTransLator().Translate("길이") + DBXClass.vbCrLf + LengthText, DBXClass.GetTransLator().Translate("RpjLength"));
                            }

                            // Each listed element that still exists is deleted inside its own
                            // short transaction, named by the translated TempGuide text; the
                            // manual transaction mode requires this.
                            for (int j = list2.Count - 1; j >= 0; j += -1)
                            {
                                if (!Information.IsNothing(document.GetElement(list2[j])))
                                {
                                    var obj = new Transaction(document, DBXClass.GetTransLator().Translate("TempGuide"));
                                    obj.Start();
                                    document.Delete(list2[j]);
                                    obj.Commit();
                                }
                            }

                            // Reached after the message box, whatever the deletion loop did.
                            functionReturnValue = Result.Succeeded;
                        }
                    }
                }
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Offsets in the XY plane, using +Z as the reference normal; if CreateOffset throws, the
        /// input curve is returned unchanged.
        /// </summary>
        private Curve OffSet(Curve curve, double Offset)
        {
            try
            {
                curve = curve.CreateOffset(Offset, new XYZ(0, 0, 1));
            }
            catch (Exception)
            {
            }

            return curve;
        }

        /// <summary>
        /// Builds a closed band around the curve from its +Offset copy and its −Offset copy. The
        /// negative side is reversed so the four pieces join head to tail: P0→P1, P1→P0status,
        /// P0status→P1status, P1status→P0.
        /// </summary>
        private CurveLoop OffSet1(Curve curve, double Offset)
        {
            Curve offsetedLine = OffSet(curve, Offset);
            CurveLoop List1;

            // Check bound sequence
            XYZ P0 = offsetedLine.GetEndPoint(0);
            XYZ P1 = offsetedLine.GetEndPoint(1);
            // The second tessellation point lies on the offset curve and serves as the
            // through-point when the side is rebuilt as an arc.
            XYZ offvert = offsetedLine.Tessellate()[1];
            Curve offset = OffSet(curve, -Offset).CreateReversed();
            XYZ P0status = offset.GetEndPoint(0);
            XYZ P1status = offset.GetEndPoint(1);
            XYZ minvert = offset.Tessellate()[1];
            List1 = new CurveLoop();
            // Cyclic curves get arc sides through the tessellated midpoints; other curves get
            // straight chords between the offset endpoints.
            if (curve.IsCyclic)
            {
                Arc arc1 = Arc.Create(P0, P1, offvert);
                Line line2 = Line.CreateBound(P1, P0status);
                Arc arc2 = Arc.Create(P0status, P1status, minvert);
                Line line4 = Line.CreateBound(P1status, P0);
                List1.Append(arc1);
                List1.Append(line2);
                List1.Append(arc2);
                List1.Append(line4);
            }
            else
            {
                Line line1 = Line.CreateBound(P0, P1);
                Line line2 = Line.CreateBound(P1, P0status);
                Line line3 = Line.CreateBound(P0status, P1status);
                Line line4 = Line.CreateBound(P1status, P0);
                List1.Append(line1);
                List1.Append(line2);
                List1.Append(line3);
                List1.Append(line4);
            }

            return List1;
        }

        /// <summary>
        /// Merges pairs of curves of the same class that overlap, then lifts each curve to one unit
        /// above its own start point.
        /// </summary>
        private List<Curve> CurveC(Document document, List<Curve> CurveLines)
        {
            int i;
            int j;
            // Both indices count down. The Count checks on i and j guard against indices left out
            // of range after RemoveAt shrinks the list in mid-loop.
            for (i = CurveLines.Count - 1; i >= 0; i += -1)
            {
                for (j = CurveLines.Count - 1; j >= 0; j += -1)
                {
                    // Compare line direction 
                    if (i != j & CurveLines.Count > j & CurveLines.Count > i)
                    {
                        // Works only with the same class e.g. Line, Arc, Ellipse.
                        if (CurveLines[i].GetType() == CurveLines[j].GetType())
                        {
                            // Only Line and Arc pairs are compared; other curve types sharing a
                            // class are left as they are.
                            XYZ aDir;
                            XYZ bDir;
                            if (CurveLines[i].GetType() == typeof(Line))
                            {
                                var aLine = (Line)CurveLines[i];
                                var bLine = (Line)CurveLines[j];
                                aDir = aLine.Direction.Normalize();
                                bDir = bLine.Direction.Normalize();
                                // Directions are compared on X and Y only, rounded to 5 places,
                                // and a reversed direction also matches. For example, (1,0,0) and
                                // (−1,0,0) give 1 == −(−1) and 0 == −0, so they count as parallel.
                                if ((Math.Round(aDir.X, 5) == Math.Round(bDir.X, 5) & Math.Round(aDir.Y, 5) == Math.Round(bDir.Y, 5)) | (Math.Round(aDir.X, 5) == -Math.Round(bDir.X, 5) & Math.Round(aDir.Y, 5) == Math.Round(-bDir.Y, 5)))
                                {
                                    if (IsSimilar(aLine, bLine))
                                    {
                                        // The joined line replaces j and i is removed, so the pair
                                        // becomes one entry; continue moves on to the next j.
                                        CurveLines[j] = (Curve)joinTwoCurve(aLine, bLine);
                                        CurveLines.RemoveAt(i);
                                        continue;
                                    }
                                }
                            }
                            else if (CurveLines[i].GetType() == typeof(Arc))
                            {
                                var Arc1 = (Arc)CurveLines[i];
                                var Arc2 = (Arc)CurveLines[j];
                                // Arcs qualify only with equal rounded radii and centers that
                                // match in XY.
                                if (Math.Round(Arc1.Radius, 5) == Math.Round(Arc2.Radius, 5) & ArcGeometryUtils.AreEqualXYRounded(Arc1.Center, Arc2.Center, 5))
                                {
                                    bool IsSimilarResult = false;
                                    try
                                    {
                                        IsSimilarResult = IsSimilar(Arc1, Arc2);
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    if (IsSimilarResult)
                                    {
                                        // Same replacement rule as for lines, but with no
                                        // continue; the Count guard absorbs the shorter list.
                                        CurveLines[j] = (Curve)ArcGeometryUtils.UnionArcs(Arc1, Arc2, document);
                                        CurveLines.RemoveAt(i);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            int loopTo = CurveLines.Count - 1;
            for (i = 0; i <= loopTo; i++)
                CurveLines[i] = TransLate(CurveLines[i], CurveLines[i].GetEndPoint(0).Z + 1d);
            return CurveLines;
        }

        /// <summary>
        /// True only when Curve.Intersect reports Equal or Overlap. Any failure leaves Disjoint, so
        /// an error counts as not similar.
        /// </summary>
        private bool IsSimilar(Curve aLine, Curve bLine)
        {
            var functionReturnValue = SetComparisonResult.Disjoint;
            try
            {
                // The overload taking a single Curve is looked up by reflection, and its result is
                // converted to an integer before being cast to the enum.
                var m = typeof(Curve).GetMethod("Intersect", new[] { typeof(Curve) });
                if (m is object)
                    functionReturnValue = (SetComparisonResult)Conversions.ToInteger(m.Invoke(aLine, new object[] { bLine }));
            }
            catch (Exception)
            {
            }

            return functionReturnValue == SetComparisonResult.Equal || functionReturnValue == SetComparisonResult.Overlap;
        }

        /// <summary>
        /// Returns the longest segment between any two of the four endpoints. For example,
        /// (0,0)-(2,0) and (1,0)-(5,0) give (0,0)-(5,0), length 5.
        /// </summary>
        private object joinTwoCurve(Line aLine, Line bLine)
        {
            var ptList = new List<XYZ>(); // Create
            ptList.Add(aLine.GetEndPoint(0));
            ptList.Add(aLine.GetEndPoint(1));
            ptList.Add(bLine.GetEndPoint(0));
            ptList.Add(bLine.GetEndPoint(1));
            XYZ p, q;
            XYZ longP = ptList[0];
            XYZ longQ = ptList[1];
            var longLength = 0d;
            foreach (XYZ p_loopVariable in ptList)
            {
                p = p_loopVariable;
                foreach (XYZ q_loopVariable in ptList)
                {
                    q = q_loopVariable;
                    // Pairs that coincide in XY to 5 places are skipped, so CreateBound is not
                    // asked for a degenerate line.
                    if (!ArcGeometryUtils.AreEqualXYRounded(p, q, 5))
                    {
                        var tryLine = Line.CreateBound(p, q);
                        if (longLength < tryLine.Length)
                        {
                            longLength = tryLine.Length;
                            longP = p;
                            longQ = q;
                        }
                    }
                }
            }

            // If every pair was skipped, this falls back to the first line's own endpoints.
            return Line.CreateBound(longP, longQ);
        }

        /// <summary>
        /// Indices that fail the element predicate are collected first and then removed from the
        /// highest index down, so earlier indices stay valid.
        /// </summary>
        private void get_CurveLinesCount(Document document, List<Reference> reference, List<Element> elements)
        {
            int i = 0;
            var list1 = new List<int>();
            foreach (var element in elements)
            {
                if (get_CurveLinesCount(document, elements[i]) == false)
                {
                    list1.Add(i);
                }

                // Checked arithmetic throws OverflowException instead of wrapping.
                i = checked(i + 1);
            }

            for (int j = checked(list1.Count - 1); j >= 0; j += -1)
            {
                elements.RemoveAt(list1[j]);
            }
        }

        private static List<T> CreateList<T>(IEnumerable list)
        {
            // Converts each item through Conversions.ToGenericParameter, so an item that cannot
            // become T throws; the second Select passes items through unchanged.
            return list.Cast<object>().Select((object ga) => Conversions.ToGenericParameter<T>(ga)).Select((T gb) => gb).ToList();
        }

        private bool get_CurveLinesCount(Document document, Element element)
        {
            // Type checks are exact. Categories are matched by name with a case-sensitive binary
            // comparison, and the && keeps a null Category from reaching the name comparisons.
            return (element.GetType() == typeof(Wall)) | (element.GetType() == typeof(FaceWall)) | (!Information.IsNothing(element.Category) && ((Operators.CompareString(element.Category.Name, Category.GetCategory(document, BuiltInCategory.OST_Ramps).Name, false) == 0) | (Operators.CompareString(element.Category.Name, Category.GetCategory(document, BuiltInCategory.OST_Lines).Name, false) == 0) | (Operators.CompareString(element.Category.Name, Category.GetCategory(document, BuiltInCategory.OST_Stairs).Name, false) == 0)));
        }

        /// <summary>
        /// Returns the same curve reference whether or not its endpoints share a Z value.
        /// </summary>
        private Curve get_GeometryCurveLine(Curve curve)
        {
            Curve getLines = curve;
            if (curve.GetEndPoint(0).Z == curve.GetEndPoint(1).Z)
            {
                getLines = curve;
            }

            return getLines;
        }

        /// <summary>
        /// Rebuilds the curve flat at height zVal. A cyclic curve that is neither an Ellipse nor an
        /// Arc yields null.
        /// </summary>
        private Curve TransLate(Curve curve, double zVal)
        {
            Curve newLine = null;
            if (curve.IsCyclic)
            {
                if (curve is Ellipse)
                {
                    var oldEllipse = (Ellipse)curve;
                    XYZ center = oldEllipse.Center;
                    double xRadius = oldEllipse.RadiusX;
                    double yRadius = oldEllipse.RadiusY;
                    XYZ xLocalDirection = oldEllipse.XDirection;
                    XYZ yLocalDirection = oldEllipse.YDirection;
                    // The original end parameters are kept, so a partial ellipse keeps its span.
                    double parameterOne = oldEllipse.GetEndParameter(0);
                    double parameterTwo = oldEllipse.GetEndParameter(1);
                    XYZ translationVector = new XYZ(center.X, center.Y, zVal);
                    newLine = Ellipse.CreateCurve(translationVector, xRadius, yRadius, xLocalDirection, yLocalDirection, parameterOne, parameterTwo);
                }
                else if (curve is Arc)
                {
                    // Uses the first, second and last tessellation points as start, through-point
                    // and end for Arc.Create.
                    XYZ P1 = new XYZ(curve.Tessellate()[1].X, curve.Tessellate()[1].Y, zVal);
                    XYZ P0 = new XYZ(curve.Tessellate()[0].X, curve.Tessellate()[0].Y, zVal);
                    XYZ P2 = new XYZ(curve.Tessellate()[curve.Tessellate().Count - 1].X, curve.Tessellate()[curve.Tessellate().Count - 1].Y, zVal);
                    newLine = Arc.Create(P0, P2, P1); // Now create the arc (a bonudary curve)
                }
            }
            else if (curve is NurbSpline myNurbSpline)
            {
                // Control points are flattened and every weight is set to 1.0, whatever the
                // original weights were.
                IList<XYZ> myCtrlPoints = myNurbSpline.CtrlPoints;
                var myPointList = new List<XYZ>();
                var myWeightList = new List<double>();
                foreach (XYZ pointIt in myCtrlPoints)
                {
                    XYZ aXYZ = pointIt;
                    myPointList.Add(new XYZ(aXYZ.X, aXYZ.Y, zVal));
                    myWeightList.Add(1.0d);
                }

                HermiteSpline.Create(myPointList, false);
                newLine = NurbSpline.CreateCurve(myPointList, myWeightList);
            }
            else // If curve is Open
            {
                // Any other open curve becomes a straight line between its first and last
                // tessellation points.
                XYZ P0 = new XYZ(curve.Tessellate()[0].X, curve.Tessellate()[0].Y, zVal);
                XYZ P1 = new XYZ(curve.Tessellate()[curve.Tessellate().Count - 1].X, curve.Tessellate()[curve.Tessellate().Count - 1].Y, zVal);
                newLine = Line.CreateBound(P0, P1);
            }

            return newLine;
        }
    }
}
