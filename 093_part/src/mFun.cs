/*
 * Turns lists of Revit curves into text, one CurveWatching string per line, each ending in "\r\n";
 * plain curves and lines are first wrapped as iCurve through NiC.
 */
using System.Collections.Generic;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

[StandardModule]
public sealed class mFun
{
    /// <summary>
    /// An empty list gives "", since the loop runs while i &lt;= Count - 1 = -1.
    /// </summary>
    public static string ListCurveWatching(List<Autodesk.Revit.DB.Curve> lst)
    {
        checked
        {
            var text = "";
            var num = lst.Count - 1;
            for (var i = 0; i <= num; i++)
            {
                text = text + mFun.NiC(lst[i]).CurveWatching() + "\r\n";
            }

            return text;
        }
    }

    /// <summary>
    /// A List&lt;Line&gt; does not convert to List&lt;Curve&gt;, hence this overload; each Line
    /// still goes through NiC as a Curve.
    /// </summary>
    public static string ListCurveWatching(List<Line> lst)
    {
        checked
        {
            var text = "";
            var num = lst.Count - 1;
            for (var i = 0; i <= num; i++)
            {
                text = text + mFun.NiC(lst[i]).CurveWatching() + "\r\n";
            }

            return text;
        }
    }

    /// <summary>
    /// These items are already iCurve, so no wrapping is needed.
    /// </summary>
    public static string ListCurveWatching(List<iCurve> lst)
    {
        checked
        {
            var text = "";
            var num = lst.Count - 1;
            for (var i = 0; i <= num; i++)
            {
                text = text + lst[i].CurveWatching() + "\r\n";
            }

            return text;
        }
    }

    public static iCurve NiC(Autodesk.Revit.DB.Curve c)
    {
        // Wraps the curve with no Document attached.
        return new iCurve(c, (Document)null);
    }

    public static Autodesk.Revit.DB.XYZ NewXYZ(double x, double y, double z)
    {
        return new Autodesk.Revit.DB.XYZ(x, y, z);
    }
}
