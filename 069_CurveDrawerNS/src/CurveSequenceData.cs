/*
 * Holds a sequence of curve elements and the segments, vertices and trajectory curves derived from
 * them. The list constructor stores the elements, sets the elevation, fills trajectories from
 * clones of each element, then rebuilds lines and vertices.
 */
using System.Collections.Generic;
using System.Linq;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;

internal sealed partial class CurveSequenceData
{
    double m_elevation;
    public IList<EnvCurveElement> curveElements = new List<EnvCurveElement>();
    public List<CurveSegment> segments = new List<CurveSegment>();
    public List<VertexPoint> vertices = new List<VertexPoint>();
    public List<TrajectoryCurve> trajectories = new List<TrajectoryCurve>();

    public CurveSequenceData()
    { }

    public CurveSequenceData(IList<EnvCurveElement> curveEls)
    {
        this.curveElements = curveEls;
        // Expects a non-empty list: the elevation is the Z of the first element's original curve
        // start point.
        setElevation(curveEls.FirstOrDefault().OriginalCurve.GetEndPoint(0).Z);
        trajectories = curveEls.Select(c => c.clone()).ToList();
        updateLines();
        updateVertexPoints();
    }
}
