/*
 * Prepares the active view for showing ramp edges and restyles curves. ApplyHighlight must run
 * first: it captures the document, reads highlight and background colors from the user's
 * Revit.ini, and maps EdgePosition values to graphics styles. It then passes those styles'
 * categories to the injected IViewElementHider for the active graphical view. SetCurvesStyle and
 * ApplyEdgeStyle use that map, and HideElementInView uses the background color read here.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal class HighlightLineStyleManager : IRampEdgeVisualizer
{
    private readonly IViewElementHider _viewElementHider;
    private UIDocument _activeUIDocument;
    private Document _document;
    private UIApplication _uiApplication;
    private ( Color viewerFrameColor, Color maskColor, bool exteriorTransparent ) _shapeColors;
    private const string lineStyleName = "LorriRenHighlightLineStyle";
    /// <summary>
    /// Built by GetModelCurvesByColor; null until ApplyHighlight runs, then holding one entry, for
    /// EdgePosition.Start.
    /// </summary>
    private Dictionary<EdgePosition, ElementId> _modelCurvesLineStyles;

    public HighlightLineStyleManager(IViewElementHider viewElementHider)
    {
        _viewElementHider = viewElementHider;
    }

    public void ApplyHighlight(UIApplication uiApplication)
    {
        SetUiDocument(uiApplication);
        _shapeColors = ReadColorSettings(uiApplication);
        _modelCurvesLineStyles = GetModelCurvesByColor();
        _viewElementHider.HideInViews(_document, new List<View> { uiApplication.ActiveUIDocument.ActiveGraphicalView },
            GetCategoriesToHide());
    }

    private IList<ElementId> GetCategoriesToHide()
    {
        // A style id of InvalidElementId resolves to null and drops out at the GraphicsStyle test,
        // so an unmatched style yields an empty list.
        return _modelCurvesLineStyles
            .Select(pair => pair.Value)
            .Select(el => _document.GetElement(el))
            .Where(el => el is GraphicsStyle)
            .Cast<GraphicsStyle>()
            .Select(el => el.GraphicsStyleCategory.Id)
            .ToList();
    }


    public void SetCurvesStyle(IList<Curve> curves, EdgePosition lineStyle)
    {
        // Before ApplyHighlight there is no map and the call does nothing.
        if (_modelCurvesLineStyles == null)
            return;

        // The map holds only EdgePosition.Start, so any other position makes the indexer throw
        // KeyNotFoundException.
        ElementId styleId = _modelCurvesLineStyles[lineStyle];

        foreach (Curve curve in curves)
        {
            // Each curve is styled in its own try, so a curve that rejects the style does not stop
            // the rest.
            try
            {
                curve.SetGraphicsStyleId(styleId);
            }
            catch
            {
                // ignored
            }
        }
    }

    public void ApplyEdgeStyle(Curve curve, EdgePosition lineStyle)
    {
        SetCurvesStyle(new List<Curve> { curve }, lineStyle);
    }

    private void SetUiDocument(UIApplication uiApplication)
    {
        _activeUIDocument = uiApplication.ActiveUIDocument;
        _document = uiApplication.ActiveUIDocument.Document;
        _uiApplication = uiApplication;
    }

    private ElementId GetModelCurveByColor(ElementId color)
    {
        // Returns the first GraphicsStyle whose style category id equals the argument, or
        // InvalidElementId if none does.
        GraphicsStyle? prLine = new FilteredElementCollector(_document).OfClass(typeof(GraphicsStyle))
            .Cast<GraphicsStyle>()
            .FirstOrDefault(el => el.GraphicsStyleCategory?.Id.Equals(color) == true);
        ElementId res = prLine?.Id ?? ElementId.InvalidElementId;
        return res;
    }

    public ( Color viewerFrameColor, Color maskColor, bool exteriorTransparent ) ReadColorSettings(
        UIApplication uiApplication)
    {
        string? userName = Environment.UserName;

        Color? backgroundColor = null;
        Color? hiliteColor = null;
        bool? isExteriorTransparentEnabled = null;

        string filePath =
            $@"C:\Users\{userName}\AppData\Roaming\Autodesk\Revit\Autodesk Revit {uiApplication.Application.VersionNumber}\Revit.ini";

        // Without the file the defaults are used: highlight (0, 59, 186), a white background and
        // semi-transparency on.
        if (!File.Exists(filePath))
            return (new Color(0, 59, 186), new Color(255, 255, 255), true);

        using StreamReader streamReader = new(filePath);

        // Lines are read until all three settings are found or the file ends. A key matches by
        // prefix, its value is the integer after '=', and an unparsable value is skipped by
        // continuing to the loop test.
        do
        {
            string? line = streamReader.ReadLine();
            if (line == null)
                break;
            if (line.StartsWith("HiliteColor"))
            {
                if (!int.TryParse(line.Split('=')[1], out int hiliteColorValue))
                    continue;
                hiliteColor = ConvertIntegerToColor(hiliteColorValue);
            }

            if (line.StartsWith("BackgroundColor"))
            {
                if (!int.TryParse(line.Split('=')[1], out int backgroundColorValue))
                    continue;
                backgroundColor = ConvertIntegerToColor(backgroundColorValue);
            }

            if (line.StartsWith("SemiTransparent"))
            {
                if (!int.TryParse(line.Split('=')[1], out int isEnabledTransparent))
                    continue;
                isExteriorTransparentEnabled = isEnabledTransparent == 1;
            }
        } while (hiliteColor == null || isExteriorTransparentEnabled == null || backgroundColor == null);

        // HiliteColor becomes viewerFrameColor and BackgroundColor becomes maskColor; any setting
        // not found falls back to its default.
        return (hiliteColor ?? new Color(0, 59, 186), backgroundColor ?? new Color(255, 255, 255),
            isExteriorTransparentEnabled ?? true);
    }

    private Color ConvertIntegerToColor(int colorCode)
    {
        // Red is the lowest byte, then green, then blue: 12204800 gives R 0, G 59 (12204800 / 256
        // = 47675, % 256 = 59) and B 186 (12204800 / 65536 = 186).
        byte R = (byte)(colorCode % 256);
        int colorCodeAdjusted1 = colorCode / 256;
        int G = colorCodeAdjusted1 % 256;
        int colorCodeAdjusted2 = colorCode / 65536;
        int B = colorCodeAdjusted2 % 256;
        return new Color(R, (byte)G, (byte)B);
    }

    public void HideElementInView(ElementId id, View view)
    {
        if (!view.AreGraphicsOverridesAllowed())
            return;
        // Starts from the element's existing overrides so their other settings are kept, then
        // makes surfaces fully transparent and draws projection lines in the background color from
        // ReadColorSettings.
        OverrideGraphicSettings? overrideGraphicSettings = view.GetElementOverrides(id);
        overrideGraphicSettings.SetSurfaceTransparency(100);
        overrideGraphicSettings.SetProjectionLineColor(_shapeColors.maskColor);
        view.SetElementOverrides(id, overrideGraphicSettings);
    }

    private Dictionary<EdgePosition, ElementId> GetModelCurvesByColor()
    {
        Dictionary<EdgePosition, ElementId> res = new()
        {
            {
                EdgePosition.Start, GetModelCurveByColor(new ElementId((int)BuiltInCategory.OST_SketchLines))
            }
        };
        return res;
    }
}
