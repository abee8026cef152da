using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Misc;
using HelixToolkit.Wpf.SharpDX;
using Color = Autodesk.Revit.DB.Color;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The drawer's line styles: the colour and width of each preview line model, the graphics style
/// (a Lines subcategory named after the style) of the curves it draws into the document, and the
/// removal of its temporary shapes.
/// </summary>
internal sealed class LineDrawer : ILineDrawer
{
    private static readonly Dictionary<LineStyle, Color> Colours = new Dictionary<LineStyle, Color>
    {
        { LineStyle.Preview, new Color(0, 120, 215) },
        { LineStyle.Dimension, new Color(64, 64, 64) },
        { LineStyle.AdditionalGeometry, new Color(0, 160, 0) },
        { LineStyle.BackgroundLine, new Color(192, 192, 192) },
    };

    private Document _document;

    public void Draw(UIApplication uiApplication)
    {
        _document = uiApplication.ActiveUIDocument?.Document;
    }

    /// <summary>
    /// Hides an element in a view (the shapes the drawer replaces by its preview).
    /// </summary>
    public void Draw(ElementId elementId, View view)
    {
        view.HideElements(new List<ElementId> { elementId });
    }

    public void Draw(LineGeometryModel3D model, LineStyle lineStyle)
    {
        var colour = Colours[lineStyle];
        model.Color = System.Windows.Media.Color.FromRgb(colour.Red, colour.Green, colour.Blue);
        model.Thickness = lineStyle == LineStyle.Preview ? 2 : 1;
    }

    public void Draw(BillboardSingleText3D text)
    {
        text.FontFamily = "Arial";
        text.FontSize = 12;
    }

    public void Draw(System.Windows.Controls.TextBox textBox)
    {
        var colour = Colours[LineStyle.Dimension];
        textBox.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(colour.Red, colour.Green, colour.Blue));
    }

    /// <summary>
    /// Draws the curves as the view's preview (through the drawer's DirectContext visualiser).
    /// </summary>
    public void Draw(IList<Curve> curves, LineStyle lineStyle)
    {
        ServiceLocator.Get<IDirectContextVisualiser>().Visualise(curves);
    }

    public ElementId Draw(LineStyle lineStyle) => ResolveStyle(lineStyle);

    /// <summary>
    /// Deletes one of the drawer's temporary shapes.
    /// </summary>
    public void Draw(DirectShape directShape)
    {
        if (directShape?.IsValidObject ?? false) directShape.Document.Delete(directShape.Id);
    }

    /// <summary>
    /// The projection style of the Lines subcategory named after the line style; none when the
    /// document has no such subcategory.
    /// </summary>
    public ElementId ResolveStyle(LineStyle lineStyle)
    {
        var lines = _document?.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);
        if (lines is null) return ElementId.InvalidElementId;
        var name = lineStyle.ToString();
        foreach (Category subcategory in lines.SubCategories)
        {
            if (subcategory.Name == name) return subcategory.GetGraphicsStyle(GraphicsStyleType.Projection)?.Id ?? ElementId.InvalidElementId;
        }
        return ElementId.InvalidElementId;
    }

    /// <summary>
    /// The colour of the preview lines.
    /// </summary>
    public Color ResolveStyle() => Colours[LineStyle.Preview];
}
