/*
 * Marks host elements in the model by wrapping each one's bounding box in a semi-transparent
 * DirectShape box with graphic overrides, and removes those boxes again. The constructor keeps the
 * still-valid hosts, builds two override settings and subscribes to view activation, so the boxes
 * get their overrides again when another view becomes active. RefreshScatteredElements boxes every
 * stored host, and AddIfValid boxes one extra element in the second style. Both append the created
 * shapes to one tracked list, which DeleteScatteredElements deletes and then empties. Each of
 * these three opens and commits its own transaction only when the document is not already
 * modifiable, and each swallows its exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DisperseElementsNew.Common;
using Color = Autodesk.Revit.DB.Color;

/// <summary>
/// Обеспечивает подсветку, прошедшего выбор хоста
/// </summary>
internal sealed class ScatterElementManager
{
    private readonly Document _document;


    private readonly List<Element> _hosts = new List<Element>();//добавленные хосты
    /// <summary>
    /// Tracks the DirectShapes this manager created, not the hosts; DeleteScatteredElements removes
    /// these, and view activation restyles them.
    /// </summary>
    private List<Element> _deletingElements = new List<Element>();
    private readonly UIDocument _uiDocument;
    private OverrideGraphicSettings _hostsOverrideGraphicSettings = new OverrideGraphicSettings();
    private OverrideGraphicSettings _deletingElementsOverrideGraphicSettings = new OverrideGraphicSettings();


    public ScatterElementManager(Document document, IList<Element> hosts)
    {
        _document = document;
        _uiDocument = new UIDocument(document);
        // Elements already invalid at construction are dropped; elements passed later to
        // AddIfValid are not added here, so a refresh boxes only these hosts.
        _hosts = hosts.Where(a => a.IsValidObject).ToList();

        Initialize();
    }

    public void AddIfValid(Element host)
    {
        // A null or deleted element is ignored without opening a transaction.
        if (host?.IsValidObject != true) return;

        // A transaction starts only when no outer one is open; HasStarted below then commits only
        // a transaction started here.
        Transaction ts = new Transaction(_document);
        if (!_document.IsModifiable)
            ts.Start("gr17");
        try
        {
            // The flag true selects the transparency-60 style instead of the transparency-90 host
            // style.
            var cs = AddHostGeometry(host, true);
            if (cs?.IsValidObject == true) _deletingElements.Add(cs);
        }
        catch (Exception e)
        {
        }

        if (ts.HasStarted())
            ts.Commit();
    }
    

    public void RefreshScatteredElements()
    {
        Transaction ts = new Transaction(_document);
        if (!_document.IsModifiable)
            ts.Start("gr17");
        try
        {
            // This adds to the tracked list rather than replacing it. Shapes created by earlier
            // calls stay tracked, so DeleteScatteredElements can still remove them.
            _deletingElements.AddRange(_hosts.Select(AddHostGeometry).Where(a => a?.IsValidObject == true).ToList());
        }
        catch (Exception e)
        {
        }

        if (ts.HasStarted())
            ts.Commit();
    }

    public void DeleteScatteredElements()
    {
        Transaction ts = new Transaction(_document);
        if (!_document.IsModifiable)
            ts.Start("Remove geometry");
        try
        {
            // Invalid shapes are dropped first, so only live ids go to Delete.
            _deletingElements = _deletingElements.Where(e => e.IsValidObject).ToList();
            _document.Delete(_deletingElements.Select(e => e.Id).ToList());
        }
        catch (Exception e)
        {
        }
        finally
        {
            // The list is cleared even when Delete throws, so shapes that survive a failed delete
            // are no longer tracked.
            _deletingElements = new List<Element>();
        }

        if (ts.HasStarted())
            ts.Commit();
    }

    private void Initialize()
    {
        // цвет
        _hostsOverrideGraphicSettings = CreateOverrideSettings(90, null);
        // Deleting boxes use transparency 60 and hosts 90; both take their color from the lookup
        // inside CreateOverrideSettings.
        _deletingElementsOverrideGraphicSettings = CreateOverrideSettings(60, null);

        // The handler restyles the tracked boxes whenever the user switches views, so they keep
        // their look in the new view.
        _uiDocument.Application.ViewActivating += UiDocumentApplicationOnViewActivating;
    }

    public OverrideGraphicSettings CreateOverrideSettings(int transparency, Color? color)
    {
        // The lookup returns null when its file is missing or unparsable, because a return value
        // is fixed before its finally block assigns the fallback to the local; the fixed RGB below
        // then applies.
        if (color == null)
        {
            color = GetHostsGraphicsOverrideColor(_uiDocument.Application.Application.VersionNumber, out _);
            if (color is null)
                color = new Color(0, 59, 189);
        }

        var overrideGraphicSettings = new OverrideGraphicSettings();
        // A failure partway leaves the settings partly filled, and they are returned as they are.
        try
        {
            var ls = GetLinePatternElement();
            // Fill patterns are set only for a valid shared pattern; colors, transparency, line
            // color and line weight 8 are set either way.
            if (ScatterState.FillPattern?.IsValidObject == true)
            {
                overrideGraphicSettings.SetSurfaceForegroundPatternId(ScatterState.FillPattern.Id);
                overrideGraphicSettings.SetSurfaceBackgroundPatternId(ScatterState.FillPattern.Id);
            }

            overrideGraphicSettings.SetSurfaceForegroundPatternColor(color);
            overrideGraphicSettings.SetSurfaceBackgroundPatternColor(color);
            overrideGraphicSettings.SetSurfaceTransparency(transparency);
            overrideGraphicSettings.SetProjectionLineColor(color);
            if (ls?.IsValidObject == true)
                overrideGraphicSettings.SetProjectionLinePatternId(ls.Id);
            overrideGraphicSettings.SetProjectionLineWeight(8);
        }
        catch
        {
            // ignore
        }

        return overrideGraphicSettings;
    }

    /// <summary>
    /// Get color from file or revit settings
    /// </summary>
    private Color GetHostsGraphicsOverrideColor(string revitVersion, out bool showSemitransparent)
    {
        showSemitransparent = true;
        Color? color = null;
        try
        {
            // get from options
            ColorOptions? colorOptions = ColorOptions.GetColorOptions();
            // Revit's own selection color options are tried first; a non-null selection color is
            // returned without reading any file.
            if (colorOptions is not null)
            {
                showSemitransparent = colorOptions.SelectionSemitransparent;
                color = colorOptions.SelectionColor;
            }
        }
        catch
        {
            // ignore
        }

        // Если из настроек ревита получить цвет выбранных элементов не вышло, 
        // то берем цвет из сохраненного файла
        if (color is not null)
            return color;
        // Otherwise a settings file named after the user name and the Revit version number is
        // read; a missing file makes the method return null.
        try
        {
            var user = System.Environment.UserName;
            var path = "C:\\LanleTro\\Revit\\Settings\\" + user + "\\ColorSelect_" + revitVersion +
                       ".ini";
            if (!File.Exists(path))
            {
                color = null;
                return default;
            }

            using (var fileStream = new StreamReader(path))
            {
                string? line;
                while ((line = fileStream.ReadLine()) != null)
                {
                    // For a line such as ColorRGB=197121, the text after the first '=' is parsed;
                    // a line with no '=' throws, and the catch turns that into the fixed fallback
                    // color.
                    if (line.StartsWith("ColorRGB"))
                    {
                        var strRgb = line.Split('=')[1];
                        // With several ColorRGB lines, the last one wins; a non-numeric value
                        // makes the whole method return null.
                        if (int.TryParse(strRgb, out var intRgb))
                            color = GetColorFromInteger(intRgb);
                        else
                        {
                            color = null;
                            return default;
                        }
                    }

                    // Every line that is not the Semitransparent flag is skipped here; in the
                    // block below, only the value 1 means semitransparent.
                    if (!line.StartsWith("Semitransparent")) continue;
                    {
                        var strInt = line.Split('=')[1];
                        if (int.TryParse(strInt, out var intSemitransparent))
                            showSemitransparent = intSemitransparent == 1;
                        else
                        {
                            color = null;
                            return default;
                        }
                    }
                }

                // Returns the last parsed color, or null when the file held no ColorRGB line.
                return color;
            }
        }
        catch (Exception)
        {
            color = null;
        }
        finally
        {
            if (color is null) color = new Color(0, 59, 189);
        }

        return color;
    }

    /// <summary>
    /// Red is the lowest byte, then green, then blue: 197121 = 1 + 2*256 + 3*65536 gives red 1,
    /// green 2, blue 3.
    /// </summary>
    private Color GetColorFromInteger(int intColor)
    {
        int intr = intColor % 256;
        int intg = (intColor / 256) % 256;
        int intb = (intColor / (256 * 256)) % 256;
        var color = new Color((byte)intr, (byte)intg, (byte)intb);
        return color;
    }



    private LinePatternElement? GetLinePatternElement()
    {
        return null;
    }

    /// <summary>
    /// Every tracked shape gets the host-style settings here, including those AddIfValid created in
    /// the deleting style.
    /// </summary>
    private void UiDocumentApplicationOnViewActivating(object sender, Autodesk.Revit.UI.Events.ViewActivatingEventArgs e)
    {
        // reSet Directshapes to current View
        _deletingElements = _deletingElements.Where(d => d.IsValidObject).ToList();
        if (_uiDocument != null)
            RevitExtensions.ApplyOverridesToElements(_uiDocument, _deletingElements, _hostsOverrideGraphicSettings);
    }

    /// <summary>
    /// Returns null without an active graphical view, for an invalid host, when the view yields no
    /// bounding box, or when any step throws.
    /// </summary>
    private Element? AddHostGeometry(Element host, bool red)
    {
        try
        {
            if (_uiDocument?.ActiveGraphicalView?.IsValidObject != true ||
                host?.IsValidObject != true) return null;

            var boundingBox = host.get_BoundingBox(_uiDocument.ActiveGraphicalView); // glob box

            if (boundingBox is null) return null;


            // Corners run min/min, max/min, max/max, min/max at Min.Z, each pushed out one
            // millimetre in X and Y; a box spanning X 0 to 10 feet gives a base from about -0.0033
            // to 10.0033 feet.
            var cornerPt1 = new XYZ(boundingBox.Min.X - UnitConstants.FeetPerMillimeter, boundingBox.Min.Y - UnitConstants.FeetPerMillimeter,
                boundingBox.Min.Z);
            var cornerPt2 = new XYZ(boundingBox.Max.X + UnitConstants.FeetPerMillimeter, boundingBox.Min.Y - UnitConstants.FeetPerMillimeter,
                boundingBox.Min.Z);
            var cornerPt3 = new XYZ(boundingBox.Max.X + UnitConstants.FeetPerMillimeter, boundingBox.Max.Y + UnitConstants.FeetPerMillimeter,
                boundingBox.Min.Z);
            var cornerPt4 = new XYZ(boundingBox.Min.X - UnitConstants.FeetPerMillimeter, boundingBox.Max.Y + UnitConstants.FeetPerMillimeter,
                boundingBox.Min.Z);
            var pts = new List<XYZ> { cornerPt1, cornerPt2, cornerPt3, cornerPt4 };

            var curves = new List<Curve>();
            for (var i = 0; i < pts.Count; i++)
            {
                // The last edge joins the fourth corner back to the first, closing the loop that
                // CurveLoop.Create receives.
                var isLast = i.Equals(pts.Count - 1);
                var nextIndex = isLast ? 0 : i + 1;
                curves.Add(Line.CreateBound(pts[i], pts[nextIndex]));
            }

            var profile = new List<CurveLoop> { CurveLoop.Create(curves) };


            // Height is the Z span plus one millimetre: Min.Z 0 and Max.Z 3 give about 3.0033
            // feet.
            var height = Math.Abs(boundingBox.Max.Z - boundingBox.Min.Z) + UnitConstants.FeetPerMillimeter;
            var solidVolume = GeometryCreationUtilities.CreateExtrusionGeometry(profile, XYZ.BasisZ, height);
            // Bounding box coordinates are in the space of its Transform, so the solid is carried
            // by that transform into model coordinates.
            var transformVolume = SolidUtils.CreateTransformed(solidVolume, boundingBox.Transform);
            var cs = CreateDirectShape(transformVolume, _document);
            if (cs?.IsValidObject == true)
            {
                RevitExtensions.ApplyOverridesToViews(_uiDocument, cs, red ? _deletingElementsOverrideGraphicSettings : _hostsOverrideGraphicSettings, false);
            }

            return cs;
        }
        catch
        {
        }

        return null;
    }

    private DirectShape? CreateDirectShape(GeometryObject? geomObject, Document doc)
    {
        if (geomObject is null) return null;

        var directShapeType = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
        directShapeType.SetShape(new List<GeometryObject> { geomObject });
        // The lift is 0.1 feet, about 30 millimetres, along Z.
        ElementTransformUtils.MoveElement(doc, directShapeType.Id, XYZ.BasisZ * 0.1);// For hide faces of solid

        return directShapeType;
    }

    /// <summary>
    /// Serves as the method group in RefreshScatteredElements, so refreshed boxes get the host
    /// style.
    /// </summary>
    private Element? AddHostGeometry(Element host)
    {
        return AddHostGeometry(host, false);
    }
}
