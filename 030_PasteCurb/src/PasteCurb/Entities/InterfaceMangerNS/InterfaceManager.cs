/*
 * Prepares open plan views to show the add-in's guide lines and creates DirectShape wireframes
 * drawn in that line style. SetViewsVisibility must run first. It caches the document and the line
 * subcategory's graphics style in static fields that the static CreateDirShape and Delete rely on.
 * It also turns off thin lines, keeping the previous setting for ResetThinLines. An existing line
 * subcategory is reused; otherwise one is created with the user's Revit.ini selection colour,
 * falling back to a fixed blue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace PasteCurb.Entities.InterfaceMangerNS;

public class InterfaceManager : IInterfaceManager
{
    private Autodesk.Revit.UI.UIDocument uiDoc;
    private static Document _doc;
    private Category _category;
    private Autodesk.Revit.UI.UIApplication _uiApplication;
    private bool AreThinLinesEnabled;
    private static Element _elem;

    #region INTERFACE METHODS

    public void SetViewsVisibility(Autodesk.Revit.UI.UIApplication uiapp)
    {
        InitDocsData(uiapp);
        var openViews = GetOpenViews();
        // Category creation and the per-view changes share one transaction; the thin-lines switch
        // is applied after it commits.
        using (var t = new Transaction(_doc))
        {
            t.Start("Установить видимость категории WATER");
            _category = GetNewCategory();
            _elem = GetGraphicsStyle();

            foreach (var openView in openViews)
            {
                GetClearedView(openView);
                SetOtherVisibility(openView);
            }

            t.Commit();
        }

        SetThinLines();
    }

    private Element GetGraphicsStyle()
    {
        // The projection style of the add-in's line subcategory, the one the views are left showing.
        return _category.GetGraphicsStyle(GraphicsStyleType.Projection);
    }

    private void InitDocsData(Autodesk.Revit.UI.UIApplication uiapp)
    {
        _uiApplication = uiapp;
        uiDoc = uiapp.ActiveUIDocument;
        _doc = uiDoc.Document;
    }
    
    private List<Autodesk.Revit.DB.View> GetOpenViews()
    {
        // Only open floor plans and engineering plans are changed; other open views keep their
        // visibility.
        return uiDoc.GetOpenUIViews()
            .Select(e => e.ViewId)
            .Select(_doc.GetElement)
            .Where(e => e is Autodesk.Revit.DB.View)
            .Cast<Autodesk.Revit.DB.View>()
            .Where(e => e.ViewType is ViewType.FloorPlan or ViewType.EngineeringPlan)
            .ToList();
    }

    private Category GetNewCategory()
    {
        var cont = Autodesk.Revit.DB.LinePatternElement.GetSolidPatternId();
        var cats = _doc.Settings.Categories;
        var tempC = cats.get_Item(BuiltInCategory.OST_Lines);
        // Matched by exact name under Lines, so a second run reuses the subcategory and keeps
        // whatever colour it was given first.
        var waterCat = tempC.SubCategories.Cast<Category>().FirstOrDefault(e => e.Name == PasteCurb.Common.Data.LineStyleName);

        if (waterCat != null)
            return waterCat;

        var cat = cats.NewSubcategory(tempC, PasteCurb.Common.Data.LineStyleName);
        cat.LineColor = GetSelectionColor(_uiApplication.Application.VersionNumber) ?? new Color(0, 59, 186);
        cat.SetLinePatternId(cont, GraphicsStyleType.Projection);
        // Solid pattern and weight 8, both for the projection style that GetGraphicsStyle later
        // reads.
        cat.SetLineWeight(8, GraphicsStyleType.Projection);

        _doc.Regenerate();
        return cat;
    }

    public static Color GetSelectionColor(string version)
    {
        string computerUserName = Environment.UserName;

        Color color = null;

        // The path is built from the current Windows user name and the Revit version number passed
        // in.
        string path = $@"C:\Users\{computerUserName}\AppData\Roaming\Autodesk\Revit\Autodesk Revit {version}\Revit.ini";

        if (!File.Exists(path))
            return null;

        using StreamReader sr = new(path);
        string line;
        // Every line starting with SelectionColor is parsed, and the last one wins; a non-numeric
        // value returns null at once, so the caller falls back to blue.
        while ((line = sr.ReadLine()) != null)
        {
            if (!line.StartsWith("SelectionColor"))
                continue;

            int selColor;
            if (!int.TryParse(line.Split('=')[1], out selColor))
                return null;

            color = ConvertToColor(selColor);
        }

        return color;
    }

    private static Color ConvertToColor(int selColor)
    {
        // Splits the integer into its three low bytes, and the lowest byte is passed as the red
        // component. For 16711680 the bytes are 0, 0, 255, giving Color(0, 0, 255).
        int b = selColor % 256;
        int g = (selColor / 256) % 256;
        int r = (selColor / 65536) % 256;

        return new Color((byte)b, (byte)g, (byte)r);
    }

    private void GetClearedView(Autodesk.Revit.DB.View openView)
    {
        // Detaching the template lets the view's own category visibility be changed below.
        openView.ViewTemplateId = ElementId.InvalidElementId;

        var tempC = _doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);

        // When the whole Lines category was hidden, it is shown, but every hideable subcategory is
        // hidden, so only the add-in's subcategory, unhidden below, appears. If Lines was visible,
        // its subcategories stay as they were.
        if (openView.GetCategoryHidden(tempC.Id))
        {
            openView.SetCategoryHidden(tempC.Id, false);

            foreach (Category category in tempC.SubCategories)
            {
                if (openView.CanCategoryBeHidden(category.Id))
                    openView.SetCategoryHidden(category.Id, true);
            }
        }

        openView.SetCategoryHidden(_category.Id, false);
    }

    private void SetThinLines()
    {
        // The previous value is saved here; calling ResetThinLines before SetViewsVisibility would
        // set thin lines to false.
        AreThinLinesEnabled = Autodesk.Revit.UI.ThinLinesOptions.AreThinLinesEnabled;
        Autodesk.Revit.UI.ThinLinesOptions.AreThinLinesEnabled = false;
    }

    private void SetOtherVisibility(Autodesk.Revit.DB.View openView)
    {
        var newCat = _doc.Settings.Categories.get_Item(PasteCurb.Common.Data.DirectShapeCategory);
        openView.SetCategoryHidden(newCat.Id, false);
    }


    public PasteCurb.Common.DTOClasses.HighliteOptions GetOptions(Autodesk.Revit.UI.UIApplication uiapp)
    {
        // The category is null until SetViewsVisibility has run on this instance.
        return new PasteCurb.Common.DTOClasses.HighliteOptions(_category);
    }

    public void ResetThinLines()
    {
        Autodesk.Revit.UI.ThinLinesOptions.AreThinLinesEnabled = AreThinLinesEnabled;
    }

    public static ElementId CreateDirShape(Curve curve)
    {
        if (curve == null)
            return ElementId.InvalidElementId;
        
        return CreateDirShape(new List<Curve> { curve });
    }

    public static ElementId CreateDirShape(IList<Curve> curves)
    {
        if (curves == null || !curves.Any())
            return ElementId.InvalidElementId;

        ElementId id;

        try
        {
            var wireframeBuilder = new WireframeBuilder();

            var cat = new ElementId(BuiltInCategory.OST_GenericAnnotation);

            foreach (var curve in curves)
            {
                // Each curve takes the projection style cached by SetViewsVisibility, so the
                // wireframe draws in the add-in's line colour and weight.
                curve.SetGraphicsStyleId(_elem.Id);
                wireframeBuilder.AddCurve(curve);
            }

            // Inside an open transaction the shape is created directly; otherwise a transaction of
            // its own is started and committed.
            if (_doc.IsModifiable)
            {
                var elem = DirectShape.CreateElement(_doc, cat);
                elem.SetShape(wireframeBuilder);
                id = elem.Id;
            }
            else
            {
                using var t = new Transaction(_doc);
                t.Start("Создания направляющей формы для вырезания");
                var elem = DirectShape.CreateElement(_doc, cat);
                elem.SetShape(wireframeBuilder);
                t.Commit();
                id = elem.Id;
            }
        }
        catch
        {
            // Any failure in building or creating the shape yields InvalidElementId instead of an
            // exception.
            id = ElementId.InvalidElementId;
        }

        return id;
    }

    public static void Delete(IList<ElementId> ids)
    {
        // Ids with value -1, such as the InvalidElementId that CreateDirShape returns, are
        // skipped; when nothing is left, no transaction is opened.
        var del = ids.Where(e => e.Value != -1).ToList();

        if (!del.Any())
            return;
        
        using var t = new Transaction(_doc);
        t.Start("Удаление кривых линий");
        _doc.Delete(del);
        t.Commit();
    }

    #endregion
}
