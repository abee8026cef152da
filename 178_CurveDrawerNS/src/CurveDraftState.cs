/*
 * Holds one draft of a curve being drawn: a base point, its settings, the curves built so far and
 * up to four lines. Clone2 gives a copy whose settings, curves and lines can change without
 * touching the source.
 */
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.Data;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveDraftState
{
    public XYZ basePoint = null;

    public CurveSettings settings = new CurveSettings();

    public IList<Curve> curves = new List<Curve>();

    public Line firstLine = null;
    public Line secondLine = null;
    public Line thirdLine = null;
    public Line fourthLine = null;

    public CurveDraftState()
    {
    }

    /// <summary>
    /// The base point is shared by reference, while the settings, each curve and each line are
    /// cloned; a null field stays null in the copy.
    /// </summary>
    public CurveDraftState Clone2()
    {
        CurveDraftState copy = new CurveDraftState
        {
            basePoint = this.basePoint,
            settings = this.settings?.Clone(),
            curves = this.curves?.Select(curve => curve.Clone()).ToList(),
            firstLine = this.firstLine?.Clone() as Line,
            secondLine = this.secondLine?.Clone() as Line,
            thirdLine = this.thirdLine?.Clone() as Line,
            fourthLine = this.fourthLine?.Clone() as Line
        };
        return copy;
    }
}
