/*
 * Carries the state of one curve being drawn: its origin, settings, curve, marker tool, vertex
 * points, and flip and visibility flags. Setting a Line as the curve also rewrites the settings.
 * Duplicate copies the origin, flags, settings and curve, but the copy starts with no marker tool
 * and an empty vertex list. GetLookupKey builds a lowercase text key from the origin and settings.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Entities.PreviewNS;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveDrawingState
{
    private XYZ origin;
    private CurveSettings curveSettings;
    private Curve curve;
    private CurveMarkerTool markerTool;

    public CurveMarkerTool GetPlane()
    {
        return markerTool;
    }

    public void SetPlane(CurveMarkerTool value)
    {
        markerTool = value;
    }

    public XYZ GetOrigin()
    {
        return origin;
    }

    public void SetOrigin(XYZ value)
    {
        origin = value;
    }
    private bool flipped = false;
    public bool GetFlipped()
    {
        return flipped;
    }

    public void SetFlipped(bool value)
    {
        flipped = value;
    }
    private bool visible = true;
    public bool GetVisible()
    {
        return visible;
    }

    public void SetVisible(bool value)
    {
        visible = value;
    }

    /// <summary>
    /// Never returns null: a missing settings object is replaced by a new default one on first
    /// read, so setting null only puts off that creation.
    /// </summary>
    public CurveDrawerNS.Entities.Data.CurveSettings CurveSettings
    {
        get
        {
            bool isMissing = this.curveSettings == null;
            if (isMissing)
            {
                this.curveSettings = new CurveSettings();
            }
            CurveDrawerNS.Entities.Data.CurveSettings settings = this.curveSettings;
            return settings;
        }
        set
        {
            this.curveSettings = value;
        }
    }

    public Curve GetCurve()
    {
        Curve value = this.curve;
        return value;
    }
    public void SetCurve(Curve value)
    {
        this.curve = value;
        // Only a Line changes the settings, turning the type to arc with a zero inscribed radius;
        // null, which the constructor passes by default, and other curve types leave the settings
        // alone.
        switch (value)
        {
            case Line _:
                this.CurveSettings.CurveType = AssociatedSpiralType.Arc;
                this.CurveSettings.InscribedCreationOptions.Radius = 0;
                break;
        }
    }
    private List<VertexPoint> vertexPoints = new List<VertexPoint>();
    public List<VertexPoint> GetVertexPoints()
    {
        return vertexPoints;
    }

    public void SetVertexPoints(List<VertexPoint> value)
    {
        vertexPoints = value;
    }

    public CurveDrawingState(XYZ origin, Curve curve = null)
    {
        SetOrigin(origin);
        SetCurve(curve);
    }

    public CurveDrawingState Duplicate()
    {
        CurveDrawingState copy = new CurveDrawingState(GetOrigin());
        copy.SetFlipped(GetFlipped());
        copy.SetVisible(GetVisible());
        // The settings are assigned before SetCurve, so a cloned Line curve then resets the copy's
        // curve type and radius again.
        copy.CurveSettings = this.CurveSettings?.Clone() ?? new CurveSettings();
        copy.SetCurve(GetCurve()?.Clone());
        return copy;
    }
    
    public string GetLookupKey()
    {
        // Reads through the CurveSettings getter, so null settings give a default object's text;
        // states with equal origin and settings text give the same key whatever their case.
        string key = (GetOrigin().ToString() +
                      CurveSettings.ToString()).ToLower();
        return key;
    }
}
