/*
 * Gathers highlight settings once, in the constructor. It records the views open in the UI
 * document, a color and a semi-transparency flag read from an optional per-version settings file,
 * and the ids of a solid fill pattern and the solid line pattern. It also derives a mode from the
 * display styles of the open views. ViewList must be set before HighlightMode, because
 * getHighliteMode reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlignToSurface.Entities.Common;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace AlignToSurface.Entities.SelectedElement;

using View = Autodesk.Revit.DB.View;

public class HighliteOptions
{
    private readonly IList<DisplayStyle> standardDisplayStyles = new List<DisplayStyle>
    {
        DisplayStyle.FlatColors,
        DisplayStyle.HLR,
        DisplayStyle.Shading,
        DisplayStyle.ShadingWithEdges,
        DisplayStyle.Undefined,
        DisplayStyle.Wireframe
    };
    private readonly IList<DisplayStyle> realisticDisplayStyles = new List<DisplayStyle>
    {
        DisplayStyle.Realistic,
        DisplayStyle.RealisticWithEdges
    };
    private UIDocument mUidoc;
    public HighliteOptions(UIDocument uidoc)
    {
        mUidoc = uidoc;
        ViewList = getViewList();
        // A missing file, a file without an HL_Color line, or an unparsable value yields null, and
        // the color falls back to (0, 59, 186).
        Color = getAcceptableColor(mUidoc.Application.Application.VersionNumber, out var isSemiTransparent) ?? new Color(0, 59, 186);
        IsSemiTransparent = isSemiTransparent;
        SolidFillPaternId = getSolidFillPaternId();
        SolidLinePatternId = getSolidLinePatternId();
        HighlightMode = getHighliteMode();
    }
    public Color Color { get; }
    public bool IsSemiTransparent { get; }
    public List<View> ViewList { get; }
    public ElementId SolidFillPaternId { get; }
    public ElementId SolidLinePatternId { get; }
    public HighliteMode HighlightMode { get; }

    private List<View> getViewList()
    {
        return mUidoc.GetOpenUIViews().Select(x => x.ViewId)
            .Select(mUidoc.Document.GetElement).Where(x => x != null)
            .Cast<View>().Where(x => x != null).ToList();
    }

    private Color getAcceptableColor(string years, out bool isSemiTransparent)
    {
        // Stays true unless an HL_SemiTransparent line is read; only the value 1 keeps it true
        // once such a line appears.
        isSemiTransparent = true;
        string line;
        Color color = null;
        // The path is the parent of APPDATA plus Roaming, the Revit add-ins folder, and the
        // running Revit version number.
        string install_Path = Path.GetDirectoryName(System.Environment.GetEnvironmentVariable("APPDATA")) + @"\Roaming\Autodesk\Revit\Addins\" + years + @"\ArchiNovaSetup\HighliteOptions.ini";

        if (!File.Exists(install_Path)) return null;
        using (var reader = new StreamReader(install_Path))
        {
            while ((line = reader.ReadLine()) != null)
            {
                if (line.StartsWith("HL_Color"))
                {
                    // Values follow the first '='. A non-integer value aborts the whole read with
                    // null, even if a valid color was already found.
                    if (!int.TryParse(line.Split('=')[1], out int tempHeadColorString))
                        return null;
                    color = getColorFromInteger(tempHeadColorString);
                }
                if (line.StartsWith("HL_SemiTransparent"))
                {
                    if (!int.TryParse(line.Split('=')[1], out int tempHeadSemiTrans))
                        return null;
                    isSemiTransparent = tempHeadSemiTrans == 1;
                }
            }
        }
        return color;
    }

    private Color getColorFromInteger(int colorCode)
    {
        // The lowest byte becomes the Color's first component. For example, 65535 gives the locals
        // blue 255, green 255 and red 0, and so builds new Color(255, 255, 0).
        int blue = colorCode % 256;
        int green = colorCode / 256 % 256;
        int red = colorCode / 65536 % 256;
        return new Color((byte)blue, (byte)green, (byte)red);
    }


    private Color getDefaultColor()
    {
        return new Color(0, 59, 186);
    }

    private ElementId getSolidFillPaternId()
    {
        var solidFillPattern = new FilteredElementCollector(mUidoc.Document).OfClass(typeof(FillPatternElement))
            .Cast<FillPatternElement>().FirstOrDefault(x => x.GetFillPattern().IsSolidFill);
        // Takes the first solid fill pattern found, or InvalidElementId when the document has
        // none.
        return solidFillPattern?.Id ?? ElementId.InvalidElementId;
    }

    private ElementId getSolidLinePatternId()
    {
        return LinePatternElement.GetSolidPatternId();
    }

    private HighliteMode getHighliteMode()
    {
        bool res = ViewList.Any(hasStandardDislpay);
        if (ViewList.Any(hasRealisticDisplay) && res)
        {
            return HighliteMode.StandardAndRealistic;
        }
        // Both kinds present gives StandardAndRealistic. No standard-style view gives
        // RealisticOnly, including when ViewList is empty.
        return !res ? HighliteMode.RealisticOnly : HighliteMode.StandardOnly;
    }

    private bool hasStandardDislpay(View view) => standardDisplayStyles.Any(x => view.DisplayStyle.Equals(x));

    private bool hasRealisticDisplay(View view) => realisticDisplayStyles.Any(x => view.DisplayStyle.Equals(x));
}
