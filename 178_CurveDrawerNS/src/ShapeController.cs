using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.UI;
using HelixToolkit.Wpf.SharpDX;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The dimensions of one preview shape: the shape registers them, one of them (the default) gives
/// the value the user types, and they are shown, hidden and refreshed together.
/// </summary>
internal sealed class ShapeController
{
    private readonly IList<CurveDimensionGraphic> _graphics = new List<CurveDimensionGraphic>();
    private CurveDimensionGraphic _default;
    private bool _isVisible = true;

    public void Register(CurveDimensionGraphic graphic)
    {
        if (!_graphics.Contains(graphic)) _graphics.Add(graphic);
    }

    /// <summary>
    /// Registers the dimension and makes it the one whose typed value the shape reports.
    /// </summary>
    public void SetDefaultCamera(CurveDimensionGraphic graphic)
    {
        Register(graphic);
        _default = graphic;
    }

    public void Activate()
    {
        foreach (var graphic in _graphics) graphic.ShowTextModel3D();
    }

    public void Deactivate()
    {
        foreach (var graphic in _graphics) graphic.HideTextModel3D();
    }

    /// <summary>
    /// Gives the dimensions the units of the active document.
    /// </summary>
    public void ApplyToUi(UIApplication uiApp)
    {
        foreach (var graphic in _graphics) graphic.SetDataItems(uiApp);
    }

    /// <summary>
    /// The value typed at the default dimension and what it measures; no value without one.
    /// </summary>
    public (double?, CurveModifyOptions) GetViewState()
    {
        return _default is null ? (null, default) : (_default.GetTextDimAngle(), _default.GetData());
    }

    public void Refresh()
    {
        foreach (var graphic in _graphics) graphic.RepaintWholeText3D();
    }

    public void OnCameraChanged()
    {
        Refresh();
    }

    public IList<Element3D> GetElements()
    {
        return _graphics.Select(x => x.ToElement3D()).ToList();
    }

    public void SetVisible(bool isVisible)
    {
        _isVisible = isVisible;
        SetVisibility(isVisible ? Visibility.Visible : Visibility.Collapsed);
    }

    public void SetVisibility(Visibility visibility)
    {
        foreach (var graphic in _graphics) graphic.SetVisibility(visibility);
    }
}
