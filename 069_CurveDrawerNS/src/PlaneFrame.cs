/*
 * Stores two points, a transform and an optional offset; this constructor leaves the closing
 * vertex null.
 */
using System;
using Autodesk.Revit.DB;

internal sealed class PlaneFrame
{
    private readonly XYZ m_firstPoint;
    private readonly XYZ m_secondPoint;
    private readonly Transform m_transform;
    private readonly Nullable<double> m_offset;
    private readonly XYZ m_closingVertex;

    public PlaneFrame(XYZ x, XYZ y, Transform t, Nullable<double> d)
    {
        m_firstPoint = x;
        m_secondPoint = y;
        m_transform = t;
        m_offset = d;
    }
}
