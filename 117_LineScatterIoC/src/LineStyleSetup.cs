/*
 * Prepares a document's views and line styles as a visitor. VisitApplication opens one transaction
 * that collects open non-template 3D and floor-plan views, finds the solid fill pattern, and reads
 * a line color from a per-version add-in text file. In the same transaction it creates a dash line
 * pattern and a uniquely named Lines subcategory, then finds that subcategory's graphics style. It
 * must run before VisitElement, VisitCurves and VisitModelCurve, which read the fields it sets.
 * Later visits restyle curves, strip view templates and filters, unhide categories, and
 * VisitDocument deletes the subcategory VisitModelCurve assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names


internal sealed partial class LineStyleSetup : IElementVisitor
{
    private ElementId m_schemaID;
    private Color m_curvColor;
    private LinePatternElement m_onlyLinePattern;
    private string m_subcategoryName;
    /// <summary>
    /// Id of the graphics style named m_subcategoryName, or InvalidElementId when no such style is
    /// found.
    /// </summary>
    private ElementId patternID;
    private List<View> m_validViewList;
    
    private Document m_doc;
    
    private UIDocument m_uidoc;

    /// <summary>
    /// Cached style, looked up again whenever it is null or has been deleted.
    /// </summary>
    private GraphicsStyle m_tmpGraphicStyle;
    /// <summary>
    /// Subcategory assigned to model curves and deleted later by VisitDocument.
    /// </summary>
    private Category m_tmpCategory;

    public LineStyleSetup() { }
    public void VisitApplication(UIApplication application)
    {
        m_doc = application.ActiveUIDocument.Document;
        m_uidoc = application.ActiveUIDocument;

        using Transaction ts1 = new(m_doc);
        
        ts1.Start("Set Hatch Category");
        
        m_validViewList = ValidViewList();

        m_schemaID = ImportFillPattern();
        // Falls back to a fixed blue when the file is missing, has no LineColor_code line, or
        // holds a non-integer value.
        m_curvColor = ImportLinePattern(application.Application.VersionNumber) ?? new Color(0, 59, 186);
        m_onlyLinePattern = CreateLinePattern();
        CreateNewCategory();
        // Must follow CreateNewCategory, which sets m_subcategoryName and creates the subcategory
        // whose graphics style this lookup finds by name.
        patternID = ImportPattern();

        ts1.Commit();
    }

    private ElementId ImportPattern()
    {
        var element = new FilteredElementCollector(m_doc)
            .OfClass(typeof(GraphicsStyle))
            .FirstOrDefault(NameEquals);

        var id = element?.Id ?? ElementId.InvalidElementId;
        return id;
        
    }

    public void VisitCurves(IList<Curve> curveList)
    {
        // Curves receive InvalidElementId when ImportPattern found no matching style.
        foreach (var item in curveList) item.SetGraphicsStyleId(patternID);
    }
    /// <summary>
    /// For each view gathered in VisitApplication, removes the view's filters and then hands it to
    /// VisitView, which detaches the template and removes filters again before unhiding categories.
    /// </summary>
    public void VisitElement(Element firstElement)
    {
        m_validViewList.ForEach(item =>
        {
            if (firstElement?.IsValidObject == false || item.ViewType == ViewType.ThreeD || item.ViewType == ViewType.FloorPlan)
            {
                SetValidView(item);

                VisitView(item);
            }
        });
    }
    private ElementId ImportFillPattern()
    {
        var fillPattern = new FilteredElementCollector(m_doc)
            .OfClass(typeof(FillPatternElement))
            .Cast<FillPatternElement>()
            .FirstOrDefault(x => x.GetFillPattern().IsSolidFill);

        var id = fillPattern?.Id ?? ElementId.InvalidElementId;
        return id;
    }
    /// <summary>
    /// Reads ColorData.txt from the current user's Revit Addins folder for this version and takes
    /// the text after the first '=' on each line starting with LineColor_code. A later matching
    /// line overrides an earlier one, but a non-integer value stops the scan and returns null.
    /// </summary>
    Color ImportLinePattern(string version)
    {
        var username = System.Environment.UserName;
        Color result = null;
        var filePath = $@"C:\\Users\\{username}\\AppData\\Roaming\\Autodesk\\Revit\\Addins\\{version}\\ColorData.txt";
        if (!File.Exists(filePath)) return null;
                    
        using StreamReader sr = new(filePath);
        {
            while (sr.ReadLine() is { } data)
            {
                if (data.StartsWith("LineColor_code"))
                {
                    string item = data.Split('=')[1];
                    if (!int.TryParse(item, out int intValue))
                    {
                        result = null;
                        break;
                    }
                    result = CreateColor(intValue);
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Takes red from the lowest byte, green from the next and blue from the third. For example,
    /// 197121 (0x030201) gives red 1, green 2 and blue 3.
    /// </summary>
    private Color CreateColor(int code)
    {
        int red = code % 0x100;
        int green = (code / 0x100) % 0x100;
        int buleu = (code / 0x10000) % 0x100;
        Color color = new((byte)red, (byte)green, (byte)buleu);

        return color;
    }
    LinePatternElement CreateLinePattern()
    {
        var allNameList = new FilteredElementCollector(m_doc)
            .OfClass(typeof(LinePatternElement))
            .Select(item => item.Name)
            .ToList();

        var newName = ImportNameString("OnlyHatchInModelHideElement", allNameList);
        var linePattern = new LinePattern(newName);
        // Lengths are in Revit's internal length unit (feet); the segments repeat as short dash,
        // gap, longer dash, gap.
        linePattern.SetSegments((new[] {
            new LinePatternSegment(LinePatternSegmentType.Dash       , 1d  / 48   ), //線
            new LinePatternSegment(LinePatternSegmentType.Space      , 1d  / 38.4 ), // 空白
            new LinePatternSegment(LinePatternSegmentType.Dash       , 1d  / 19.2 ), //線
            new LinePatternSegment(LinePatternSegmentType.Space      , 1d  / 38.4)
        }).ToList());

        LinePatternElement result = null;

        // Any exception from Create leaves the result null.
        try
        {
            result = LinePatternElement.Create(m_doc, linePattern);
        }
        catch { }

        return result;
    }

    /// <summary>
    /// Returns name unchanged when it is unused. Otherwise it appends _n, using the smallest n from
    /// 0 whose result is not in nameList; for example, with "X" and "X_0" taken, "X" becomes "X_1".
    /// </summary>
    string ImportNameString(string name, IList<string> nameList)
    {
        var result = (nameList.Any(NameItem => NameItem.Equals(name)))
            ? CreateNameString(name, Enumerable.Range(0, int.MaxValue)
            .FirstOrDefault(item => !nameList.Any(NameItem => NameItem.Equals(CreateNameString(name, item)))))
            : name;

        return result;
    }
    string CreateNameString(string name, int stringValue) => name + "_" + stringValue.ToString();
    
    /// <summary>
    /// Adds a Lines subcategory named AppSettingParam, or a numbered variant when that name is
    /// taken. The subcategory gets the imported color, the solid pattern and projection weight 8,
    /// and its name is kept for ImportPattern.
    /// </summary>
    void CreateNewCategory()
    {
        var categories = m_doc.Settings.Categories;
        var curvCategory = categories[BuiltInCategory.OST_Lines];

        var curvesubCategoryList = curvCategory.SubCategories.Cast<Category>().Select(NameItem => NameItem.Name).ToList();

        m_subcategoryName = ImportNameString("AppSettingParam", curvesubCategoryList);
        var patternID = LinePatternElement.GetSolidPatternId();
        
        var tmpCategory = categories.NewSubcategory(curvCategory, m_subcategoryName);
        tmpCategory.LineColor = m_curvColor;
        tmpCategory.SetLinePatternId(patternID, GraphicsStyleType.Projection);
        tmpCategory.SetLineWeight(8, GraphicsStyleType.Projection);
    }
    
    /// <summary>
    /// Keeps only views open in the UI that are not templates and are 3D views or floor plans.
    /// </summary>
    private List<View> ValidViewList() 
        => m_uidoc.GetOpenUIViews()
        .Select(item => item.ViewId)
        .Select(item => m_doc.GetElement(item))
        .Where(item => item is View)
        .Cast<View>()
        .Where(item => !item.IsTemplate)
        .Where(item => item.ViewType == ViewType.ThreeD || item.ViewType == ViewType.FloorPlan)
        .ToList();

    void SetValidView(Autodesk.Revit.DB.View viewItem)
        => viewItem.GetFilters().ToList().ForEach(item => viewItem.RemoveFilter(item));

    /// <summary>
    /// Gathers the ids of every top-level category and of each one's direct subcategories. It
    /// detaches the view template and removes the view's filters, then unhides each id the view
    /// allows to be hidden.
    /// </summary>
    public void VisitView(View item)
    {
        var categories = item.Document.Settings.Categories.Cast<Category>().ToList();
        var idList = categories
            .Select(subCategoryItem => subCategoryItem.Id)
            .ToList();

        var subIdList = categories
            .SelectMany(subCategoryItem => subCategoryItem.SubCategories.Cast<Category>()
        .Select(isubCategoryItem => isubCategoryItem.Id))
            .ToList();

        var idHashSet = idList.Concat(subIdList).ToList();
        
        item.ViewTemplateId = ElementId.InvalidElementId;

        item.GetFilters().ToList().ForEach(ifilterItem => item.RemoveFilter(ifilterItem));
        
        idHashSet
            .ForEach(icategoryItem => {

                if (item.CanCategoryBeHidden(icategoryItem))
                {
                    item.SetCategoryHidden(icategoryItem, false);
                }
            });
    }
    /// <summary>
    /// Returns the first graphics style whose integer id equals the integer value of
    /// FillType.Solid, or null when none matches.
    /// </summary>
    GraphicsStyle ExternalTempGraphicStyle()
    {
        var element = new FilteredElementCollector(m_doc)
            .OfClass(typeof(GraphicsStyle))
            .Cast<GraphicsStyle>()
            .FirstOrDefault(x => x.Id.IntegerValue == (int)FillType.Solid);
        return element;
    }

    /// <summary>
    /// Leaves the curve unchanged when no style can be found. Otherwise the curve takes the
    /// projection style of the subcategory from ImportGraphicStyleCategory, which is remembered for
    /// VisitDocument.
    /// </summary>
    public void VisitModelCurve(ModelCurve modelCurv)
    {
        if (m_tmpGraphicStyle == null || !m_tmpGraphicStyle.IsValidObject) m_tmpGraphicStyle = ExternalTempGraphicStyle();
        if (m_tmpGraphicStyle == null || !m_tmpGraphicStyle.IsValidObject) return;

        m_tmpCategory = ImportGraphicStyleCategory(m_tmpGraphicStyle.GraphicsStyleCategory);
        modelCurv.LineStyle = m_tmpCategory.GetGraphicsStyle(GraphicsStyleType.Projection);
    }

    /// <summary>
    /// Deletes the subcategory last set by VisitModelCurve. If none was set, m_tmpCategory is null
    /// and the resulting exception is swallowed, as is any deletion failure.
    /// </summary>
    public void VisitDocument(Document document)
    {
        try
        {
            document.Delete(m_tmpCategory.Id);
        }
        catch (Exception) { }
    }


    /// <summary>
    /// Reuses the Lines subcategory named DimensionCategoryName when one exists. Otherwise it
    /// creates a new subcategory copying firstCategory's line color and, when set, its projection
    /// line pattern.
    /// </summary>
    Category ImportGraphicStyleCategory(Category firstCategory)
    {
        var categories = m_doc.Settings.Categories;
        var originalCategory = categories[BuiltInCategory.OST_Lines];
        var existingCategory = originalCategory.SubCategories.Cast<Category>()
            .FirstOrDefault(iSubCatItem => iSubCatItem.Name.Equals(DimensionCategoryName));
        if (existingCategory != null) return existingCategory;

        Category subcategory = categories.NewSubcategory(originalCategory, "");
        subcategory.LineColor = firstCategory.LineColor;
        var id = firstCategory.GetLinePatternId(GraphicsStyleType.Projection);

        if (!id.Equals(ElementId.InvalidElementId)) subcategory.SetLinePatternId(id, GraphicsStyleType.Projection);

        return subcategory;
    }

    /// <summary>
    /// Used by ImportPattern to compare against the name CreateNewCategory chose.
    /// </summary>
    bool NameEquals(Element item) => item.Name.Equals(m_subcategoryName);

}
