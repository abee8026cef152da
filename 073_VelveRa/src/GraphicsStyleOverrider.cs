/*
 * Overrides graphics in the active view using a line graphics style, and supplies helpers that
 * stamp that style onto curves or make an element's surfaces transparent. ApplyOverrides must run
 * first. It captures the active document, reads two colors and a flag from a per-user settings
 * file, and resolves style ids by category into _graphicsStyles. It then hands the resolved ids
 * and the active graphical view to ViewOverrideApplier. ApplyStyleToCurves does nothing until that
 * dictionary has been filled. SetElementTransparency reads the second color stored by
 * ReadColorSettings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class GraphicsStyleOverrider : GraphicsOverrideBase
{
    private readonly ViewOverrideApplier viewOverrideApplier;

    private UIDocument _uiDoc;
    private Document _doc;
    private UIApplication _uiApp;
    /// <summary>
    /// Holds first color, second color and flag as ReadColorSettings returns them. Only the second
    /// color is read in this class.
    /// </summary>
    private (Color, Color, bool) _colorSettings;
    private Dictionary<OverrideCategory, ElementId> _graphicsStyles;

    public GraphicsStyleOverrider(ViewOverrideApplier viewOverrideApplier)
    {
        this.viewOverrideApplier = viewOverrideApplier;
    }

    public void ApplyOverrides(UIApplication app)
    {
        InitFields(app);
        _colorSettings = ReadColorSettings(app);
        _graphicsStyles = CreateGraphicsStyles();

        viewOverrideApplier.Apply(
            _doc,
            new List<View>() { app.ActiveUIDocument.ActiveGraphicalView },
            GetGraphicsStyleIds());
    }

    private IList<ElementId> GetGraphicsStyleIds()
    {
        // Drops ids that do not resolve to a GraphicsStyle. This includes InvalidElementId, which
        // FindGraphicsStyle returns when no style matches.
        IList<ElementId> result = _graphicsStyles
            .Select(pair => pair.Value)
            .Select(_doc.GetElement)
            .Where(e => e is GraphicsStyle)
            .Cast<GraphicsStyle>()
            .Select(style => style.Id)
            .ToList();

        return result;
    }

    private Dictionary<OverrideCategory, ElementId> CreateGraphicsStyles()
    {
        // Only OverrideCategory.Lines gets an entry. ApplyStyleToCurves therefore works only with
        // that category, because the dictionary indexer throws for any other key.
        var result = new Dictionary<OverrideCategory, ElementId>()
        {
            { OverrideCategory.Lines, FindGraphicsStyle(new ElementId(-2000045)) }
        };

        return result;
    }

    public void ApplyStyleToCurves(IList<Curve> curves, OverrideCategory category)
    {
        if (_graphicsStyles != null)
        {
            // The id may be InvalidElementId. A curve that rejects it is skipped silently, so the
            // remaining curves are still styled.
            ElementId styleId = _graphicsStyles[category];

            foreach (Curve curve in curves)
            {
                try
                {
                    curve.SetGraphicsStyleId(styleId);
                }
                catch
                {
                }
            }
        }
    }

    public void SetCurveGraphicsStyle(Curve curve, OverrideCategory category)
    {
        ApplyStyleToCurves(new List<Curve>() { curve }, category);
    }

    private void InitFields(UIApplication app)
    {
        _uiDoc = app.ActiveUIDocument;
        _doc = app.ActiveUIDocument.Document;
        _uiApp = app;
    }

    private ElementId FindGraphicsStyle(ElementId categoryId)
    {
        // Takes the first GraphicsStyle whose category id equals the requested one. The
        // null-conditional lets styles without a category be compared without throwing.
        GraphicsStyle style = new FilteredElementCollector(_doc)
            .OfClass(typeof(GraphicsStyle))
            .Cast<GraphicsStyle>()
            .FirstOrDefault(e => categoryId.Equals(e.GraphicsStyleCategory?.Id));

        ElementId result = style?.Id ?? ElementId.InvalidElementId;

        return result;
    }

    public (Color, Color, bool) ReadColorSettings(UIApplication app)
    {
        string userName = Environment.UserName;
        Color firstColor = null;
        Color secondColor = null;
        bool? flag = null;

        // The settings path is built from cached string pieces around the current user name and
        // the Revit version number.
        string path = StringCache.Get(1134914673) + userName + StringCache.Get(1134914561)
            + app.Application.VersionNumber + StringCache.Get(1134914615);

        if (!File.Exists(path))
        {
            // With no settings file, the defaults are RGB (0, 59, 186), white, and true.
            return (new Color(0, 59, 186), new Color(255, 255, 255), true);
        }

        using (var reader = new StreamReader(path))
        {
            string line;

            // Reads line by line until all three values have been found. At end of file, any value
            // still missing falls back to the same defaults as the no-file case. A non-numeric
            // value makes continue jump straight to the loop condition, so that value stays unset.
            do
            {
                line = reader.ReadLine();

                if (line == null)
                {
                    return (firstColor ?? new Color(0, 59, 186),
                        secondColor ?? new Color(255, 255, 255),
                        flag.GetValueOrDefault(true));
                }

                if (line.StartsWith(StringCache.Get(1134915544)))
                {
                    if (!int.TryParse(line.Split('=')[1], out int value))
                        continue;

                    firstColor = ToColor(value);
                }

                if (line.StartsWith(StringCache.Get(1134915562)))
                {
                    if (!int.TryParse(line.Split('=')[1], out int value))
                        continue;

                    secondColor = ToColor(value);
                }

                if (line.StartsWith(StringCache.Get(1134915568)))
                {
                    if (!int.TryParse(line.Split('=')[1], out int value))
                        continue;

                    flag = value == 1;
                }
            }
            while (firstColor == null || !flag.HasValue || secondColor == null);

            return (firstColor, secondColor, flag.Value);
        }
    }

    /// <summary>
    /// Unpacks an integer with red in the low byte, then green, then blue. For example, 12204800 =
    /// 186·65536 + 59·256 + 0 gives (0, 59, 186).
    /// </summary>
    private Color ToColor(int value)
    {
        byte red = (byte)(value % 256);
        int green = value / 256 % 256;
        int blue = value / 65536 % 256;

        return new Color(red, (byte)green, (byte)blue);
    }

    public void SetElementTransparency(ElementId elementId, View view)
    {
        // Views that do not allow graphic overrides are left untouched.
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }

        // Starts from the element's existing overrides, so settings already on it are kept. Only
        // surface transparency and projection line color change.
        OverrideGraphicSettings settings = view.GetElementOverrides(elementId);
        settings.SetSurfaceTransparency(100);

        try
        {
            settings.SetProjectionLineColor(_colorSettings.Item2);
        }
        catch
        {
            // If setting the stored color throws, the projection line color falls back to white.
            settings.SetProjectionLineColor(new Color(255, 255, 255));
        }

        view.SetElementOverrides(elementId, settings);
    }
}
