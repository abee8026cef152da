/*
 * Prepares the open views of the active document to show highlight wireframes, and creates or
 * deletes those wireframes as direct shapes. SetViewsVisibility must run first. It stores the
 * application, the document, a Lines subcategory and a graphics style in fields. Then, in one
 * transaction, it detaches view templates and adjusts category visibility in each open
 * non-template view. Finally it turns thin lines off and remembers the old setting for
 * ResetThinLines. The static CreateDirShape and Delete methods rely on the static document and
 * graphics style set by that call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PasteCurb.Common;
using PasteCurb.Common.DTOClasses;
using Element = Autodesk.Revit.DB.Element;

namespace PasteCurb.Entities.InterfaceMangerNS;

public class InterfaceManager : IInterfaceManager
{
    private UIDocument _uidoc;

    private static Document _doc;
    private Category _cat;
    private UIApplication _uiapp;
    private bool _wasThinLine;
    private static Element _graphicStyle;

    #region Revit Hi-lite-Interface

    public void SetViewsVisibility(UIApplication uiapp)
    {
        SetDocVariables(uiapp);
        var views = GetViews();
        using (var trans = new Transaction(_doc))
        {
            trans.Start("Interface variable");
            // Read inside the transaction because creating the subcategory modifies the document.
            _cat = GetCategory();
            _graphicStyle = FindOrCreateLineStyle();
            foreach (var view in views)
            {
                SetViewTemplateIsEmpty(view);
                HideCategoryAndSubCategories(view);
            }

            trans.Commit();
        }

        DisableThinLines();
    }

    /// <summary>
    /// Only searches, and returns null when no graphics style has the configured line style name.
    /// </summary>
    private Element FindOrCreateLineStyle() 
        => new FilteredElementCollector(_doc).OfClass(typeof(GraphicsStyle))
           .FirstOrDefault(x => x.Name == Data.LineStyleName);

    private void SetDocVariables(UIApplication uiapp)
    {
        _uiapp = uiapp;
        _uidoc = uiapp.ActiveUIDocument;
        _doc = _uidoc.Document;
    }

    /// <summary>
    /// Each open UI view is resolved to a View, and templates and views without a category are
    /// excluded.
    /// </summary>
    private List<View> GetViews()
    {
        var views = _uidoc.GetOpenUIViews().Select(x => x.ViewId)
            .Select(_doc.GetElement)
            .Cast<View>()
            .Where(x => !x.IsTemplate)
            .Where(x => x.Category != null)
            .ToList();
        return views;
    }

    /// <summary>
    /// Reuses a Lines subcategory with the configured name if one exists. Otherwise it creates one
    /// with the user's selection colour, or the fallback (0, 59, 186), a solid projection pattern
    /// and projection weight 8, then regenerates the document.
    /// </summary>
    private Category GetCategory()
    {
        var patId = LinePatternElement.GetSolidPatternId();
        var cats = _doc.Settings.Categories;
        var rcat = cats[BuiltInCategory.OST_Lines];
        var foundCat = rcat.SubCategories.Cast<Category>().FirstOrDefault(x => x.Name == Data.LineStyleName);
        if (foundCat != null)
            return foundCat;
        var cat = cats.NewSubcategory(rcat, Data.LineStyleName);
        cat.LineColor = GetSelectionColor(_uiapp.Application.VersionNumber) ?? new Color(0, 59, 186);

        cat.SetLinePatternId(patId, GraphicsStyleType.Projection);
        cat.SetLineWeight(8, GraphicsStyleType.Projection);
        _doc.Regenerate();
        return cat;
    }

    /// <summary>
    /// Builds a relative path from the user name and the Revit version number. Returns null if the
    /// file is missing or a matching value is not an integer. Every "Selection Color=" line is
    /// parsed and the last one wins, but the first unparsable one returns null at once.
    /// Split('=')[1] takes the text between the first and second '='.
    /// </summary>
    public static Color GetSelectionColor(string version)
    {
        var user = System.Environment.UserName;
        Color clr = null;
        var path = "USERS\\" + user + "\\PasteCurb\\" + version + "\\" + "Settings.txt";

        if (!File.Exists(path))
            return null;

        using (var sr = new StreamReader(path))
        {
            var line = "";
            while ((line = sr.ReadLine()) != null)
            {
                if (line.StartsWith("Selection Color" + "="))
                {
                    var me = line.Split('=')[1];
                    if (!int.TryParse(me, out var colorVal))
                        return null;
                    clr = ColorFromInt(colorVal);
                }
            }
        }

        return clr;
    }

    /// <summary>
    /// The low byte becomes the first Color argument. For example, 197121 = 3*65536 + 2*256 + 1
    /// gives (1, 2, 3).
    /// </summary>
    private static Color ColorFromInt(int colorVal)
    {
        var val = colorVal % 256;
        var met = colorVal / 256 % 256;
        var bv = colorVal / 65536 % 256;
        var clr = new Color((byte) val, (byte) met, (byte) bv);

        return clr;
    }

    /// <summary>
    /// Clearing the template makes the view's own category visibility apply. If Lines is hidden, it
    /// is unhidden and each hideable subcategory is hidden, so only the highlight subcategory,
    /// unhidden last, shows. If Lines was already visible, the other subcategories keep their
    /// state.
    /// </summary>
    private void SetViewTemplateIsEmpty(View v)
    {
        v.ViewTemplateId = ElementId.InvalidElementId;
        var rcat = _doc.Settings.Categories[BuiltInCategory.OST_Lines];
        if (v.GetCategoryHidden(rcat.Id))
        {
            v.SetCategoryHidden(rcat.Id, false);
            foreach (Category cat in rcat.SubCategories)
                if (v.CanCategoryBeHidden(cat.Id))
                    v.SetCategoryHidden(cat.Id, true);
        }

        v.SetCategoryHidden(_cat.Id, false);
    }

    /// <summary>
    /// The previous value is saved before switching off so ResetThinLines can restore it.
    /// </summary>
    private void DisableThinLines()
    {
        _wasThinLine = ThinLinesOptions.AreThinLinesEnabled;
        ThinLinesOptions.AreThinLinesEnabled = false;
    }

    /// <summary>
    /// Makes the configured direct-shape category visible in the view.
    /// </summary>
    private void HideCategoryAndSubCategories(View view)
    {
        var cat = _doc.Settings.Categories[Data.DirectShapeCategory];
        view.SetCategoryHidden(cat.Id, false);
    }

    /// <summary>
    /// Wraps the subcategory set by SetViewsVisibility, which is null if that method has not run.
    /// </summary>
    public HighliteOptions GetOptions(UIApplication uiapp)
        => new HighliteOptions(_cat);

    public void ResetThinLines()
    {
        ThinLinesOptions.AreThinLinesEnabled = _wasThinLine;
    }

    /// <summary>
    /// A null curve returns InvalidElementId without touching the document.
    /// </summary>
    public static ElementId CreateDirShape(Curve curve)
    {
        if (curve == null)
            return ElementId.InvalidElementId;

        return CreateDirShape(new List<Curve>() { curve });
    }

    /// <summary>
    /// Every curve gets the highlight graphics style and goes into one wireframe, so each list
    /// yields one detail-component direct shape. Inside an open transaction the shape is created
    /// directly, otherwise in its own committed transaction. Any exception gives InvalidElementId.
    /// </summary>
    public static ElementId CreateDirShape(IList<Curve> curves)
    {
        if (curves == null || !curves.Any())
            return ElementId.InvalidElementId;
        try
        {
            var wfb = new WireframeBuilder();
            var cat = new ElementId(BuiltInCategory.OST_DetailComponents);
            foreach (var curve in curves)
            {
                curve.SetGraphicsStyleId(_graphicStyle.Id);
                wfb.AddCurve(curve);
            }
            if (_doc.IsModifiable)
            {
                var diRShp = DirectShape.CreateElement(_doc, cat);
                diRShp.SetShape(wfb);
                return diRShp.Id;
            }
            else
            {
                using (var trans = new Transaction(_doc))
                {
                    trans.Start("Create DirectShape");
                    var diRShp = DirectShape.CreateElement(_doc, cat);
                    diRShp.SetShape(wfb);
                    trans.Commit();
                    return diRShp.Id;
                }
            }
        }
        catch
        {
            return ElementId.InvalidElementId;
        }
    }

    /// <summary>
    /// Null ids are dropped, and an empty result returns before any transaction starts. Unlike
    /// CreateDirShape, this always opens its own transaction, so none may be active.
    /// </summary>
    public static void Delete(IList<ElementId> ids)
    {
        var filteredIds = ids.Where(x => x!=null).ToList();
        if (!filteredIds.Any())
            return;

        using (var trans = new Transaction(_doc))
        {
            trans.Start("Curb: hi-lites");
            _doc.Delete(filteredIds);
            trans.Commit();
        }
    }

    #endregion
}
