using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Misc;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Draws preview and model output in several forms and resolves line styles.
/// </summary>
internal interface ILineDrawer
{
    void Draw(UIApplication uiApplication);
    void Draw(ElementId elementId, View view);
    /// <summary>
    /// Draws into the SharpDX preview scene rather than into the Revit model.
    /// </summary>
    void Draw(HelixToolkit.Wpf.SharpDX.LineGeometryModel3D model, LineStyle lineStyle);
    void Draw(HelixToolkit.Wpf.SharpDX.BillboardSingleText3D text);
    void Draw(System.Windows.Controls.TextBox textBox);
    void Draw(IList<Curve> curves, LineStyle lineStyle);
    /// <summary>
    /// Returns the id of the element it creates for the given style.
    /// </summary>
    ElementId Draw(LineStyle lineStyle);
    void Draw(DirectShape directShape);
    /// <summary>
    /// Maps a style to an element id; the overload without arguments returns a color instead.
    /// </summary>
    ElementId ResolveStyle(LineStyle lineStyle);
    Color ResolveStyle();
}
