/*
 * Builds dotted line styles in the active document. Each style is a line pattern of a zero-length
 * dot followed by a space, plus a new subcategory under Lines that uses it. The subcategory is
 * grey, with weight 1. Process(UIApplication) must run first, because it sets the document and the
 * density-keyed dictionary the other members read. Process() deletes the ids held in that
 * dictionary. Names for new elements are found by numbering a cached base name until it is unused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class LinePatternManager : IElementProcessor
{
    private UIApplication _uiApplication;
    private Document _doc;
    /// <summary>
    /// Keyed by density; Process() deletes whatever ids it holds, and FindLineStyle looks them up.
    /// </summary>
    private Dictionary<int, Autodesk.Revit.DB.ElementId> _linePatternDic;

    public void Process(UIApplication uiApplication)
    {
        this._uiApplication = uiApplication;
        this._doc = uiApplication.ActiveUIDocument.Document;
        this._linePatternDic = new Dictionary<int, Autodesk.Revit.DB.ElementId>();
    }

    public void Process()
    {
        IEnumerable<Autodesk.Revit.DB.ElementId> values = this._linePatternDic.Values;
        List<Autodesk.Revit.DB.ElementId> list = values.ToList();
        // Deletion runs only when ListHelper.bjd returns true for the id list.
        bool flag = !ListHelper.bjd(list);
        if (flag)
        {
            return;
        }
        var collection = list;

        this._doc.Delete(collection);
    }

    public ElementId Process(int density)
    {
        // Every call creates a fresh pattern and subcategory and returns the subcategory's
        // projection graphics style id; nothing is reused between calls.
        ElementId elementId = this.CreateLineStyle(density);
        return elementId;
    }

    private ElementId CreateLineStyle(int density)
    {
        Autodesk.Revit.DB.LinePatternElement lpe = this.CreateLinePattern(density);
        Autodesk.Revit.DB.Category gs = this.CreateSubcategory(lpe);
        var syc = gs.GetGraphicsStyle(Autodesk.Revit.DB.GraphicsStyleType.Projection);
        ElementId id = syc.Id;
        return id;
    }

    /*通过线样式控制gs的设置*/
    private Autodesk.Revit.DB.Category CreateSubcategory
        (Autodesk.Revit.DB.LinePatternElement lpe)
    {
        // New subcategories always go under the built-in Lines category.
        Categories categories = this._doc.Settings.Categories;
        Autodesk.Revit.DB.Category gs = categories[Autodesk.Revit.DB.BuiltInCategory.OST_Lines];
        string name = this.GetSubcategoryName(gs);
        var gscc = categories.NewSubcategory(gs, name);
        gscc.LineColor 
            = new Autodesk.Revit.DB.Color(192, 192, 192);
        gscc.SetLinePatternId(lpe.Id, Autodesk.Revit.DB.GraphicsStyleType.Projection);
        gscc.SetLineWeight(1, Autodesk.Revit.DB.GraphicsStyleType.Projection);
        var ng = gscc;
        return ng;
    }

    private string GetSubcategoryName(Autodesk.Revit.DB.Category gs)
    {
        var gscc = gs.SubCategories.Cast<Autodesk.Revit.DB.Category>().ToList();

        var ss = gscc.Select(s => s.Name).ToList();

        // Tries numbers 0, 1, 2 and so on, returning the first formatted name not already used by
        // a Lines subcategory. If the names for 0 and 1 exist, it returns the one for 2. The
        // comparison is exact, case-sensitive string equality.
        for (int i = 0; i < int.MaxValue; i++)
        {
            string result = this.FormatName(StringCache.cwc(1629213504), i);
            if (!ss.Contains(result))
            {
                return result;
            }
        }

        return StringCache.cwc(1629213504);
    }

    private Autodesk.Revit.DB.LinePatternElement CreateLinePattern(double density)
    {
        string linePatternNameSet = this.GetLinePatternName();
        Autodesk.Revit.DB.LinePattern linePattern = new Autodesk.Revit.DB.LinePattern(linePatternNameSet);
        
        // The space length is 150 divided by density, so a density of 50 gives spaces of 3.0 and a
        // larger density gives denser dots.
        linePattern.SetSegments(new List<Autodesk.Revit.DB.LinePatternSegment>
        {
            new Autodesk.Revit.DB.LinePatternSegment(Autodesk.Revit.DB.LinePatternSegmentType.Dot, 0.0),
            new Autodesk.Revit.DB.LinePatternSegment(Autodesk.Revit.DB.LinePatternSegmentType.Space, 150.0 / density)
        });
        LinePatternElement lpe = LinePatternElement.Create(this._doc, linePattern);
        return lpe;
    }

    private string GetLinePatternName()
    {
        // Uses the same numbering scheme, checked against the names of every line pattern element
        // in the document.
        IEnumerable<Element> collector = new FilteredElementCollector(this._doc)
            .OfClass(typeof(Autodesk.Revit.DB.LinePatternElement));
        var ss = collector.Select(linePatternElement => linePatternElement.Name).ToList();
        
        for (int num = 0; num < int.MaxValue; num++)
        {
            string text = this.FormatName(StringCache.cwc(1629213529), num);
            if (!ss.Contains(text))
            {
                return text;
            }
        }

        return StringCache.cwc(1629213529);
    }

    private string FormatName(string name, int cleverNum)
    {
        // The cached format string receives the name as argument 0 and the number as argument 1.
        string text = string.Format(StringCache.cwc(1629213554), name, cleverNum);
        return text;
    }

    private Autodesk.Revit.DB.ElementId FindLineStyle(int density)
    {
        // Returns null when no id is stored for that density.
        return this._linePatternDic.ContainsKey(density) ? this._linePatternDic[density] : null;
    }
}
