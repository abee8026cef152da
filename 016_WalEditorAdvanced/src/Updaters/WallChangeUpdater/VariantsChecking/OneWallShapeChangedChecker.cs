/*
 * Marks single-wall groups whose curved wall changed length. For an arc or ellipse it rebuilds the
 * old curve from the stored tracker and compares its length with the current curve. A difference
 * over eps copies the group to trueSingles and makes Run return true.
 */
using System;
using Autodesk.Revit.DB;
using WalEditorAdvanced.Common;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.VariantsChecking;

internal class OneWallShapeChangedChecker
{
    private static double eps = 0.00001;

    internal static bool Run(CuttingManager trueGroups, out CuttingManager trueSingles)
    {
        var flag = false;
        trueSingles = new CuttingManager();
        for (var i = 0; i < trueGroups.listCutting.Count; i++)
        {
            var cutting = trueGroups.listCutting[i];
            // Groups with more than one wall are skipped, and the checks below read only the first
            // wall.
            if (cutting.wallAndFis.Count <= 1)
            {
                var wall = cutting.wallAndFis[0].Item1;
                var wt = wall.ReadWallTracker();
                var loc = wall.Location as LocationCurve;
                if (new iCurve(loc.Curve).isArc())
                {
                    //arc у старой кривой
                    var arcOld = Arc.Create(wt.pnts[0], wt.pnts[2], wt.pnts[1]);
                    //arc у новой кривой
                    var iCur = wall.ToiCurve();
                    var arcMedium = Arc.Create(iCur.StartPoint(), iCur.EndPoint(), iCur.MidPoint());
                    if (Math.Abs(arcOld.Length - arcMedium.Length) > eps)
                    {
                        trueSingles.Add(cutting);
                        flag = true;
                    }
                }

                // If building the stored ellipse or reading the current curve as an ellipse
                // throws, the exception is caught and the group is not added.
                if (new iCurve(loc.Curve).isEllipse())
                {
                    try
                    {
                        //Ellipse складывается из осевых кааактеристик кривой
                        var elipseOld = Autodesk.Revit.DB.Ellipse.CreateCurve(
                            wt.center, wt.xRadius, wt.yRadius, wt.xAxis, wt.yAxis,
                            wt.startParameter, wt.endParameter) as Autodesk.Revit.DB.Ellipse;
                        var elipseMedium = (wall.Location as LocationCurve).Curve as Autodesk.Revit.DB.Ellipse;

                        if (Math.Abs(elipseOld.Length - elipseMedium.Length) > eps)
                        {
                            trueSingles.Add(cutting);
                            flag = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Message.ToString();
                    }
                }
            }
        }

        return flag;
    }
}
