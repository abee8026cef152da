/*
 * Selection filter that previews curves while the user hovers during a pick. Each reported
 * reference point is combined with the stored first and second points to build curves of the
 * configured type, transform, radius and options. The non-null curves go to a change callback.
 * Whether elements are accepted depends only on a flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Misc;

internal sealed class CurveAlignSelectionFilter : ISelectionFilter
{
    private readonly XYZ m_firstPoint;
    private XYZ m_lastPickedPoint;
    private readonly XYZ m_secondPoint;
    private readonly EnvCurveType m_curveType;
    private readonly Transform m_transform;
    private readonly CurveProvider2 m_curveProvider;
    private bool m_allowElements;
    private Action<IList<Curve>, double?> m_onCurvesChanged;

    public bool AllowElement(Element elem)
    {
        return m_allowElements;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        XYZ point = reference.GlobalPoint;
        // A point this close to the last one returns true without rebuilding, so tiny cursor moves
        // do not trigger the callback.
        if (m_lastPickedPoint != null && m_lastPickedPoint.DistanceTo(point) < 0.0032808398950131233)
            return true;
        m_lastPickedPoint = point;
        double? radius = m_curveProvider.GetRadius();
        IList<Curve> curves = new CurvePointSet(
            new List<XYZ> { m_firstPoint, m_secondPoint, point }.Where(p => p != null).ToList(),
            m_curveType, m_transform, radius, m_curveProvider.GetOptions()).GetCurves();
        // Null curves are dropped before the callback, which also receives the radius used.
        List<Curve> validCurves = curves.Where(c => c != null).ToList();
        m_onCurvesChanged?.Invoke(validCurves, radius);
        return true;
    }
}
