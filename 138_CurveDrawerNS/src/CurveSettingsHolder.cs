/*
 * Public field container for an origin point, curve settings, a curve list and four side lines.
 * The origin and the lines start as null; the settings and the list start as new, empty instances.
 */
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.Data;
using System.Collections.Generic;

internal sealed class CurveSettingsHolder
{
    public XYZ origin = null;

    public CurveSettings settings = new CurveSettings();

    public IList<Curve> curves = new List<Curve>();

    public Line leftLine = null;

    public Line rightLine = null;

    public Line topLine = null;

    public Line bottomLine = null;
}
