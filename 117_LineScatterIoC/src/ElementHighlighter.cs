/*
 * Draws temporary highlight boxes around elements. Each highlight is a generic-model DirectShape
 * built from an element's bounding box in the active view and given graphic overrides coloured
 * with the selection colour settings. The constructor keeps the valid platform elements, builds
 * two override settings that differ only in surface transparency (90 and 60), and subscribes to
 * view activation, which re-applies the 90 settings to every tracked highlight. HighlightElement
 * adds one box, RebuildHighlights replaces the tracked list with boxes for all platforms, and
 * DeleteHighlights removes the tracked boxes. Each of the three works inside the caller's
 * transaction when the document is already modifiable, opens its own otherwise, and swallows
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class ElementHighlighter
{
    private readonly Document document;
    private List<Element> platforms = new List<Element>();
    public ElementHighlighter(Document doc, IList<Element> platforms)
    {
        document = doc;
        _uiDoc = new UIDocument(doc);
        // Null or deleted elements are dropped once here, and RebuildHighlights later works only
        // from this filtered list.
        this.platforms = platforms.Where(x => x?.IsValidObject == true).ToList();
        // Must come after the _uiDoc assignment, because building the override settings reads the
        // application version and colour options through _uiDoc.
        Load();
    }

    /// <summary>
    /// DirectShapes this class has created and may still delete or re-override; entries can become
    /// invalid once the document deletes them, so readers prune the list first.
    /// </summary>
    private List<Element> _highlightedElementsAfter = new List<Element>();
    private OverrideGraphicSettings _beforeGraphicSettings = new OverrideGraphicSettings();
    private OverrideGraphicSettings _afterGraphicSettings = new OverrideGraphicSettings();
    private readonly UIDocument _uiDoc;

    public void HighlightElement(Element solid)
    {
        if (solid?.IsValidObject != true) { return; }
        var transactionBeforeCreation = new Transaction(document);
        // A transaction is opened only when none is active; inside a caller's open transaction the
        // shape is created there and committed by the caller.
        if (!document.IsModifiable)
        {
            transactionBeforeCreation.Start("mutuelExclusion highlight");
        }
        try
        {
            var highlight = Highlight(solid, true);
            if (highlight?.IsValidObject == true)
            {
                _highlightedElementsAfter.Add(highlight);
            }
        }
        catch (Exception)
        {
            // ignored
        }
        // Reached even after a swallowed exception, so a transaction started here is committed
        // rather than left open.
        if (transactionBeforeCreation.HasStarted())
        {
            transactionBeforeCreation.Commit();
        }
    }

    public void RebuildHighlights()
    {
        Transaction transactionAfterCreation = new Transaction(document);
        if (!document.IsModifiable)
        {
            transactionAfterCreation.Start("mutuelExclusion highlight");
        }
        try
        {
            // Replaces the tracked list rather than appending, so shapes from earlier calls stop
            // being tracked. false selects the 90-transparency _beforeGraphicSettings, and
            // platforms whose box fails come back null and are filtered out.
            _highlightedElementsAfter = platforms.Select(x => Highlight(x, false)).Where(x => x?.IsValidObject == true).ToList();
        }
        catch (Exception)
        {
            // ignored
        }
        if (transactionAfterCreation.HasStarted())
        {
            transactionAfterCreation.Commit();
        }
    }

    public void DeleteHighlights()
    {
        _highlightedElementsAfter = _highlightedElementsAfter.Where(x => x?.IsValidObject == true).ToList();
        // With nothing to delete, no transaction is opened at all.
        if (!_highlightedElementsAfter.Any()) { return; }
        Transaction transaction = new Transaction(document);
        if (!document.IsModifiable)
        {
            transaction.Start("mutuelExclusion highlight");
        }
        try
        {
            document.Delete(_highlightedElementsAfter.Select(x => x.Id).ToList());
        }
        catch (Exception)
        {
            // ignored
        }
        finally
        {
            // The list is cleared even if Delete throws, so a failed delete is not retried on the
            // next call.
            _highlightedElementsAfter = new List<Element>();
        }
        if (transaction.HasStarted())
        {
            transaction.Commit();
        }
    }

    private void Load()
    {
        // Both settings come from the same builder; only the surface transparency differs.
        _beforeGraphicSettings = BuildBeforeGraphicSettings(90);
        _afterGraphicSettings = BuildBeforeGraphicSettings(60);

        _uiDoc.Application.ViewActivating += OnViewActivating;
    }

    private OverrideGraphicSettings BuildBeforeGraphicSettings(int transparency)
    {
        var pattern = GetSolidLinePattern();
        var color = ReadColorFromSettings(_uiDoc.Application.Application.VersionNumber, out var semitransparent);
        // A null colour from the settings lookup falls back to this RGB default.
        color ??= new Autodesk.Revit.DB.Color(0, 59, 189);

        var highlightDirectBaseSketchSettings = new OverrideGraphicSettings();
        // A failure in any setter skips the setters after it, and the partly filled settings
        // object is still returned.
        try
        {
            // The solid fill pattern comes from the shared AppState and is applied only while it
            // refers to a live element; the colours are set either way.
            if (AppState.SolidFillPattern?.IsValidObject == true)
            {
                highlightDirectBaseSketchSettings.SetSurfaceForegroundPatternId(AppState.SolidFillPattern.Id);
                highlightDirectBaseSketchSettings.SetSurfaceBackgroundPatternId(AppState.SolidFillPattern.Id);
            }
            highlightDirectBaseSketchSettings.SetSurfaceForegroundPatternColor(color);
            highlightDirectBaseSketchSettings.SetSurfaceBackgroundPatternColor(color);

            highlightDirectBaseSketchSettings.SetSurfaceTransparency(transparency);
            highlightDirectBaseSketchSettings.SetProjectionLineColor(color);
            if (pattern?.IsValidObject == true)
            {
                highlightDirectBaseSketchSettings.SetProjectionLinePatternId(pattern.Id);
            }
            highlightDirectBaseSketchSettings.SetProjectionLineWeight(8);
        }
        catch (Exception)
        {
            // ignored
        }
        return highlightDirectBaseSketchSettings;
    }

    /// <summary>
    /// Returns the first colour found: Revit's ColorOptions selection colour, else the
    /// SelectionTint entry in the user's Options.ini for the given version. semiTransparent starts
    /// true and is overwritten by whichever source is read.
    /// </summary>
    private Autodesk.Revit.DB.Color ReadColorFromSettings(string version, out bool semiTransparent)
    {
        semiTransparent = true;
        Autodesk.Revit.DB.Color color = null;
        try
        {
            var revitColorOptions = ColorOptions.GetColorOptions();
            if (revitColorOptions != null)
            {
                semiTransparent = revitColorOptions.SelectionSemitransparent;
                color = revitColorOptions.SelectionColor;
            }
        }
        catch (Exception)
        {
            // ignored
        }
        if (color != null) { return color; }
        try
        {
            var user = System.Environment.UserName;
            var path = "C:\\Users\\" + user + "\\AppData\\Roaming\\Autodesk\\Revit\\Autodesk Revit " + version + "\\Options.ini";
            // A missing file, or a non-integer value below, returns null directly; the finally
            // block only changes the local, so the caller's fallback supplies the colour.
            if (!System.IO.File.Exists(path)) { return null; }
            using (var sr = new System.IO.StreamReader(path))
            {
                while (true)
                {
                    var s = sr.ReadLine();
                    if (s == null) { break; }
                    // Every line is scanned to the end, so a later SelectionTint or
                    // AlwaysUseSelectionColors line overrides an earlier one. An empty value after
                    // '=' fails TryParse and returns null.
                    if (s.StartsWith("SelectionTint="))
                    {
                        var splitString = s.Split(new[] { '=' })[1];
                        if (!int.TryParse(splitString, out var tint))
                        {
                            return null;
                        }

                        color = TintToColor(tint);
                    }

                    if (s.StartsWith("AlwaysUseSelectionColors="))
                    {
                        var splitString = s.Split(new[] { '=' })[1];
                        if (!int.TryParse(splitString, out var semi))
                        {
                            return null;
                        }

                        // Only the value 1 means semitransparent; 0 or any other integer gives
                        // false.
                        semiTransparent = semi == 1;
                    }
                }

                return color;
            }
        }
        catch (Exception)
        {
            // After a read or parse exception the finally block fills in the default colour, which
            // is returned below.
            color = null;
        }
        finally
        {
            color ??= new Autodesk.Revit.DB.Color(0, 59, 189);
        }
        return color;
    }

    /// <summary>
    /// Unpacks an integer with red in the lowest byte: tint 66051 gives r = 66051 % 256 = 3, g =
    /// 258 % 256 = 2, b = 1, so Color(3, 2, 1).
    /// </summary>
    private Autodesk.Revit.DB.Color TintToColor(int tint)
    {
        var r = tint % 256;
        var g = tint / 256 % 256;
        var b = tint / 65536 % 256;
        var color = new Autodesk.Revit.DB.Color((byte)r, (byte)g, (byte)b);
        return color;
    }

    private LinePatternElement GetSolidLinePattern()
    {
        return null;
    }

    private void OnViewActivating(object sender, ViewActivatingEventArgs e)
    {
        // Invalid shapes are pruned first, and every remaining one gets the 90-transparency
        // settings whichever settings it was created with.
        _highlightedElementsAfter = _highlightedElementsAfter.Where(x => x?.IsValidObject == true).ToList();
        if (_uiDoc == null) { return; }
        GeometryExtensions.ApplyElementOverrides(_uiDoc, _highlightedElementsAfter, _beforeGraphicSettings);
    }

    private Element Highlight(Element element, bool isBefore)
    {
        try
        {
            var uiView = _uiDoc?.ActiveGraphicalView;
            // Without a graphical active view or a live element there is no bounding box to
            // outline, so no shape is made.
            if (uiView?.IsValidObject != true || element?.IsValidObject != true) { return null; }
            var bb = element.get_BoundingBox(_uiDoc.ActiveGraphicalView);
            if (bb == null) { return null; }
            // The four corners lie at the box's bottom height, each pushed one millimetre outward
            // in X and Y so the outline slightly encloses the element.
            var v0 = new XYZ(bb.Min.X - UnitConstants.FeetPerMillimeter, bb.Min.Y - UnitConstants.FeetPerMillimeter, bb.Min.Z);
            var v1 = new XYZ(bb.Max.X + UnitConstants.FeetPerMillimeter, bb.Min.Y - UnitConstants.FeetPerMillimeter, bb.Min.Z);
            var v2 = new XYZ(bb.Max.X + UnitConstants.FeetPerMillimeter, bb.Max.Y + UnitConstants.FeetPerMillimeter, bb.Min.Z);
            var v3 = new XYZ(bb.Min.X - UnitConstants.FeetPerMillimeter, bb.Max.Y + UnitConstants.FeetPerMillimeter, bb.Min.Z);
            List<XYZ> xyzList = new List<XYZ> { v0, v1, v2, v3 };
            List<Curve> curveList = new List<Curve>();
            for (int i = 0; i < xyzList.Count; i++)
            {
                // The last index wraps to 0 and closes the loop: with four points the lines run
                // 0-1, 1-2, 2-3 and 3-0.
                var j = i.Equals(xyzList.Count - 1) ? 0 : i + 1;
                curveList.Add(Line.CreateBound(xyzList[i], xyzList[j]));
            }

            // Extrusion height is the box height plus one millimetre; Abs keeps it positive.
            var height = Math.Abs(bb.Max.Z - bb.Min.Z) + UnitConstants.FeetPerMillimeter;
            var solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(curveList) }, XYZ.BasisZ, height);
            // The extrusion is built in the bounding box's own coordinates and then moved by its
            // Transform into model space.
            var transformed = SolidUtils.CreateTransformed(solid, bb.Transform);
            var directShape = CreateDirectShapes(transformed, document);
            if (directShape?.IsValidObject == true)
            {
                var highlightSettings = isBefore ? _afterGraphicSettings : _beforeGraphicSettings;
                if (_uiDoc != null)
                {
                    GeometryExtensions.ApplyElementOverridesToOpenViews(_uiDoc, directShape, highlightSettings, false);
                }
            }
            return directShape;
        }
        catch (Exception)
        {
            return null; // no highlight if there is no solid to get
        }
    }
    private DirectShape CreateDirectShapes(GeometryObject geometryObject, Document document)
    {
        if (geometryObject == null) { return null; }
        var categoryId = new ElementId(BuiltInCategory.OST_GenericModel);
        var directShape = DirectShape.CreateElement(document, categoryId);
        // direct shape create
        directShape.SetShape(new List<GeometryObject> { geometryObject });
        // After the geometry is set, the element is raised by 0.1 feet along Z.
        ElementTransformUtils.MoveElement(document, directShape.Id, XYZ.BasisZ * 0.1);
        return directShape;
    }
}
