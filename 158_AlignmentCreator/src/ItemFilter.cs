/*
 * Holds one filter's settings, which are a numeric limit, invert, strict and enabled flags, and a
 * list of shapes, each read and written through a Get/Set pair with no checks or logic.
 */
using Shape = PolylineBuilder; // 068's PolylineBuilder (outline, holes, breaklines, markers), the same shape
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using BralaVik;
using System.Diagnostics;

sealed class ItemFilter
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double limit = Double.MaxValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool invert = false;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool strict = false;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool enabled = true;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<Shape> items = new List<Shape>();
    public ItemFilter() { } //empty class constructor
    public double GetLimit()
    {
        return limit;
    }
    public void SetLimit(double a)
    {
        limit = a;
    }
    public bool GetInvert()
    {
        return invert;
    }
    public void SetInvert(bool a)
    {
        invert = a;
    }
    public bool GetStrict()
    {
        return strict;
    }
    public void SetStrict(bool a)
    {
        strict = a;
    }
    public bool GetEnabled()
    {
        return enabled;
    }
    public void SetEnabled(bool a)
    {
        enabled = a;
    }
    /// <summary>
    /// Returns the stored list itself, so changes made by the caller alter this filter's items.
    /// </summary>
    public List<Shape> GetItems()
    {
        return items;
    }
    /// <summary>
    /// Keeps the given reference unchecked, so passing null makes GetItems return null.
    /// </summary>
    public void SetItems(List<Shape> a)
    {
        items = a;
    }
}
