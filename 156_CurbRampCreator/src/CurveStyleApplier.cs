/*
 * Reads per-user color settings from a text file whose path is built from the user name and the
 * Revit version number, looks up the graphics style for drawn curves, and passes the surviving
 * style ids to the override applier for the active graphical view. Apply must run first, because
 * it fills the document, color settings and style map that the other methods read. Until Apply
 * runs, SetLineStyle does nothing. After that, other services style curves and elements through
 * the public methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

internal sealed partial class CurveStyleApplier : IFilterService
{
    private readonly IOverrideApplier overrideApplier;
    private UIDocument uiDocument;
    private Document document;
    private UIApplication application;
    /// <summary>
    /// Holds the first color, the second color and the enabled flag from ReadColorSettings; of
    /// these, only the second color is used here, as the projection line color in
    /// ApplyTransparency.
    /// </summary>
    private (Color, Color, bool) colorSettings;
    private Dictionary<StyleKind, ElementId> styles;

    public CurveStyleApplier(IOverrideApplier overrideApplier)
    {
        this.overrideApplier = overrideApplier;
    }

    public void Apply(UIApplication application)
    {
        StoreApplication(application);
        colorSettings = ReadColorSettings(application);
        // Built after StoreApplication because the style lookup collects from the stored document.
        styles = CreateStyles();
        overrideApplier.ApplyToViews(document,
                                       new List<View> { application.ActiveUIDocument.ActiveGraphicalView },
                                       GetStyleIds());
    }

    private IList<ElementId> GetStyleIds()
    {
        // Maps each stored style id back to its element; elements that fail IsElementFilter are
        // dropped before the cast, so the cast only sees what that filter lets through.
        return styles.Select(SelectStyleId)
                     .Select(id => document.GetElement(id))
                     .Where(IsElementFilter)
                     .Cast<GraphicsStyle>()
                     .Select(SelectGraphicsStyleId)
                     .ToList();
    }

    private Dictionary<StyleKind, ElementId> CreateStyles()
    {
        // Only StyleKind.Default is stored, so calling SetLineStyle with any other kind throws
        // KeyNotFoundException from the dictionary indexer.
        return new Dictionary<StyleKind, ElementId>
        {
            { StyleKind.Default, GetStyleId(new ElementId(-2000045)) }
        };
    }

    public void SetLineStyle(IList<Curve> curves, StyleKind kind)
    {
        if (styles != null)
        {
            ElementId styleId = styles[kind];
            foreach (Curve curve in curves)
            {
                try
                {
                    // A curve that rejects the style is passed over by the empty catch, so one
                    // failure does not stop the remaining curves.
                    curve.SetGraphicsStyleId(styleId);
                }
                catch
                {
                }
            }
        }
    }

    public void SetCurveStyle(Curve curve, StyleKind kind)
    {
        SetLineStyle(new List<Curve> { curve }, kind);
    }

    private void StoreApplication(UIApplication application)
    {
        uiDocument = application.ActiveUIDocument;
        document = application.ActiveUIDocument.Document;
        this.application = application;
    }

    private ElementId GetStyleId(ElementId styleId)
    {
        GraphicsStyle style = new FilteredElementCollector(document).OfClass(typeof(GraphicsStyle))
                                                                    .Cast<GraphicsStyle>()
                                                                    .FirstOrDefault(candidate => MatchesStyle(candidate, styleId));
        // Returns InvalidElementId when no graphics style matches, and CreateStyles stores that id
        // under Default as is.
        return style?.Id ?? ElementId.InvalidElementId;
    }

    public (Color, Color, bool) ReadColorSettings(UIApplication application)
    {
        string userName = System.Environment.UserName;
        Color firstColor = null;
        Color secondColor = null;
        bool? isEnabled = null;
        string path = StringPool.Get(-70375001) + userName + StringPool.Get(-70375081) +
                      application.Application.VersionNumber + StringPool.Get(-70375139);
        // A missing file yields the defaults: RGB 0, 59, 186 for the first color, white for the
        // second, and enabled.
        if (!File.Exists(path))
        {
            return (new Color(0, 59, 186), new Color(255, 255, 255), true);
        }
        using (StreamReader reader = new StreamReader(path))
        {
            // Stops reading as soon as all three values are found, so later lines are never read
            // and a repeated key after that point has no effect.
            while (firstColor == null || !isEnabled.HasValue || secondColor == null)
            {
                string line = reader.ReadLine();
                if (line == null)
                {
                    // The file ended early, so each value still missing falls back to the same
                    // default used when there is no file.
                    return (firstColor ?? new Color(0, 59, 186),
                            secondColor ?? new Color(255, 255, 255),
                            isEnabled ?? true);
                }
                if (line.StartsWith(StringPool.Get(-70375156)))
                {
                    if (!int.TryParse(line.Split('=')[1], out int firstValue))
                    {
                        // An unparsable value skips the remaining prefix checks for this line and
                        // leaves that setting unset, so a later line can still supply it.
                        continue;
                    }
                    firstColor = ToColor(firstValue);
                }
                if (line.StartsWith(StringPool.Get(-70375106)))
                {
                    if (!int.TryParse(line.Split('=')[1], out int secondValue))
                    {
                        continue;
                    }
                    secondColor = ToColor(secondValue);
                }
                if (line.StartsWith(StringPool.Get(-70375132)))
                {
                    if (!int.TryParse(line.Split('=')[1], out int enabledValue))
                    {
                        continue;
                    }
                    // Only exactly 1 enables; 0 or any other number disables.
                    isEnabled = enabledValue == 1;
                }
            }
        }
        return (firstColor, secondColor, isEnabled.Value);
    }

    private Color ToColor(int value)
    {
        // Unpacks a packed integer with red in the lowest byte, green next and blue above: 1193046
        // gives red 86, green 52 and blue 18.
        byte red = (byte)(value % 256);
        int green = value / 256 % 256;
        int blue = value / 65536 % 256;
        return new Color(red, (byte)green, (byte)blue);
    }

    public void ApplyTransparency(ElementId elementId, View view)
    {
        // Views that do not allow graphics overrides are left unchanged.
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }
        OverrideGraphicSettings overrides = view.GetElementOverrides(elementId);
        // 100 is the top of Revit's 0 to 100 transparency range, so surfaces become fully
        // transparent while projection lines take the second color.
        overrides.SetSurfaceTransparency(100);
        overrides.SetProjectionLineColor(colorSettings.Item2);
        view.SetElementOverrides(elementId, overrides);
    }
}
