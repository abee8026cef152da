/*
 * Element placer holding an id provider, a curve provider, a list of sketch view ids and four
 * fixed unit directions in the XY plane.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using DBUI = Autodesk.Revit.UI;
using DB = Autodesk.Revit.DB;

internal sealed class DirectionSketchTool : IElementPlacer
{
    private readonly IElementIdProvider elementIdProvider;
    private readonly CurveProvider curveProvider;
    private IList<DB.ElementId> sketchViewIds;
    /// <summary>
    /// X, Y and the two diagonals; (1, 1, 0) normalizes to about (0.707, 0.707, 0).
    /// </summary>
    private IList<DB.XYZ> directions = new List<DB.XYZ>()
    {
        DB.XYZ.BasisX,
        DB.XYZ.BasisY,
        new DB.XYZ(1d, 1d, 0d).Normalize(),
        new DB.XYZ(1d, -1d, 0d).Normalize()
    };

    public DirectionSketchTool(IElementIdProvider elementIdProvider, CurveProvider curveProvider)
    {
        this.elementIdProvider = elementIdProvider;
        this.curveProvider = curveProvider;
        sketchViewIds = new List<DB.ElementId>();
    }
}
