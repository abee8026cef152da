/*
 * Reads Revit's application-wide color options once, at construction, and serves the selection and
 * preselection colors from that copy. Changes made to the options later are not seen by an
 * existing instance.
 */
using Autodesk.Revit.DB;

internal sealed class ColorOptionsSnapshot
{
    private (Color SelectionColor, Color BackgroundColor, Color PreselectionColor, bool SelectionSemitransparent) _colorOptions;
    public ColorOptionsSnapshot()
    {
        _colorOptions = GetColorOptions();
    }
    private (Color SelectionColor, Color BackgroundColor, Color PreselectionColor, bool SelectionSemitransparent) GetColorOptions()
    {
        var colorOptions = ColorOptions.GetColorOptions();
        var result = (colorOptions.SelectionColor,
            colorOptions.BackgroundColor,
            colorOptions.PreselectionColor,
            colorOptions.SelectionSemitransparent);
        return result;
    }
    public Color GetSelectionColor() => _colorOptions.SelectionColor;
    public Color GetPreselectionColor() => _colorOptions.PreselectionColor;
}
