/*
 * Preview state for a single point: its origin, billboard panel, placed and visible flags, vertex
 * list and curve settings. The constructor passes the point and then the optional curve to
 * Initialize. A new state starts unplaced, visible, and with an empty vertex list.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;

internal sealed partial class PreviewState
{
    private CurveSettings curveSettings;
    private Curve curve;

    public BillboardPanel Panel { get; set; }

    public XYZ Origin { get; set; }

    public bool IsPlaced { get; set; } = false;

    public bool IsVisible { get; set; } = true;

    public List<VertexPoint> Vertices { get; set; } = new List<VertexPoint>();

    public PreviewState(XYZ point, Curve curve = null)
    {
        Initialize(point);
        Initialize(curve);
    }

    public CurveSettings CurveSettings
    {
        get
        {
            // The settings are created on first read and recreated if null was assigned, so the
            // getter never returns null.
            if (curveSettings == null)
            {
                curveSettings = new CurveSettings();
            }
            return curveSettings;
        }
        set
        {
            curveSettings = value;
        }
    }
}
