/*
 * Declares the host contract a tool works through: a settable main mode and document, an enabled
 * flag read and written through a ToolEnabled pair, and a family of ApplySetting overloads that
 * the compiler picks by argument type.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using System.Drawing;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IToolHost
{
    Controls.ToolCommand MainMode { get; set; }

    void ApplySetting(SelectionResult p0);
    void ApplySetting(aqo p0);
    void ApplySetting(HighlightAction p0);
    void ApplySetting(bool p0);
    void ApplySetting(awa p0);
    void ApplySetting(Direction p0);
    void ApplySetting(aal p0);
    void ApplySetting(BoundKind p0);
    /// <summary>
    /// Fully qualified because both System.Drawing and Autodesk.Revit.DB, imported here, define a
    /// Point type.
    /// </summary>
    void ApplySetting(System.Drawing.Point p0);
    void UpdateFlag(bool p0);
    bool ToolEnabled();
    void ToolEnabled(bool p0);
    Document Document { get; set; }
    void ApplySetting(IList<View> p0);
    void ApplySetting(Int32 p0);
    void UpdateFlag(Int32 p0);
    void ApplySetting(SurfaceMatchMode p0);
    void ApplySetting(SketchEditMode p0);
    void ApplySetting(agi p0);
    void ApplySetting(ElementId p0);
}
