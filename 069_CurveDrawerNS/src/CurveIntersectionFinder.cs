/*
 * Implements ICurveFilter around an injected index source and point comparer, both fixed at
 * construction; the Revit document field starts null and can be assigned later.
 */
using System.Windows;
using DB = Autodesk.Revit.DB;
using UI = Autodesk.Revit.UI;

using CurveDrawerNS.Entities.Common.XYZComparerNS;

internal sealed class CurveIntersectionFinder : ICurveFilter
{
    private readonly IndexSource indexSource;
    private readonly IRTreeXYZComparer rTreeXYZComparer;
    private DB.Document revitDocument;

    public CurveIntersectionFinder(IndexSource indexSource, IRTreeXYZComparer rTreeXYZComparer)
    {
        this.indexSource = indexSource;
        this.rTreeXYZComparer = rTreeXYZComparer;
    }
}
