/*
 * Pairs a fixed point and an index with a separate, adjustable elevation. The height can be raised
 * step by step while the point's own Z stays available for comparison, and ToPlanar combines the
 * point's X and Y with the current elevation.
 */
using System;
using System.Windows.Media;
using Autodesk.Revit.DB;

using System.Windows.Forms;

using Autodesk.Revit.ApplicationServices;
using Application = Autodesk.Revit.ApplicationServices.Application;
using RevitApplication = Autodesk.Revit.ApplicationServices.Application;

using System.Runtime.Versioning;

using System.Security.Cryptography;
using System.Diagnostics;
using Debug = System.Diagnostics.Debug;


using View = Autodesk.Revit.DB.View;

using Line = Autodesk.Revit.DB.Line;
using ListBox = System.Windows.Controls.ListBox;
using Transform = Autodesk.Revit.DB.Transform;
using PolyLine = Autodesk.Revit.DB.PolyLine;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
#pragma warning disable CS0219
#pragma warning disable CS0414

internal sealed class ElevatedPoint
{
    readonly XYZ _point;
    readonly int _index;
    double _elevation;

    public ElevatedPoint(int id, XYZ xyz, double elevation)
    {
        _index = id;
        SetElevation(elevation);
        _point = xyz;
    }

    public XYZ GetPoint()
    {
        return _point;
    }

    public int GetIndex()
    {
        return _index;
    }

    public double GetElevation()
    {
        return _elevation;
    }

    void SetElevation(double d)
    {
        _elevation = d;
    }

    /// <summary>
    /// Adds to the current elevation; a negative amount lowers it.
    /// </summary>
    public void Raise(double d)
    {
        SetElevation(GetElevation() + d);
    }

    public bool IsOffGround()
    {
        // True once the elevation differs from the point's own Z by more than 1e-05. For example,
        // Z 10 with elevation 10.00002 counts as off ground.
        return Math.Abs(GetPoint().Z - GetElevation()) > 1e-05;
    }

    public XYZ ToPlanar()
    {
        return new XYZ(GetPoint().X, GetPoint().Y, GetElevation());
    }
}
