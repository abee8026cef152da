/*
 * Prepares a dotted line style in the document and turns tessellated faces into Revit geometry
 * drawn with it. Build must run before ToGeometry. It reads the localized style and pattern names,
 * finds or creates the matching Lines subcategory and its line pattern, and keeps the projection
 * graphics style id. Creating either one modifies the document, which Revit allows only inside an
 * open transaction. ToGeometry splits the faces into batches and builds each batch with
 * TessellatedShapeBuilder in that style, returning one entry per batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;

internal sealed class LineStyleManager : IGeometryBuilder
{
    private readonly IMultilangProvider _multilangManager;
    private Document _document;
    private ElementId _escapeStyleId;

    public LineStyleManager(IMultilangProvider multilangManager)
    {
        _multilangManager = multilangManager;
    }
    public void Build(Document document)
    {
        _document = document;
        var lineStyleName = _multilangManager.GetText(MultiLangKey.LineStyleName);
        var linePatternName = _multilangManager.GetText(MultiLangKey.LinePatternName);
        _escapeStyleId = GetGraphicsStyle(lineStyleName, linePatternName).Id;
    }

    private GraphicsStyle GetGraphicsStyle(string styleName, string patternName)
    {
        Categories categories = _document.Settings.Categories;
        Category categoryRoot = categories.get_Item(BuiltInCategory.OST_Lines);
        // The subcategory is matched by exact, case-sensitive name.
        var category = categoryRoot.SubCategories.Cast<Category>().FirstOrDefault(x => x.Name.Equals(styleName));
        if (category != null)
        {
            return category.GetGraphicsStyle(GraphicsStyleType.Projection);
        }
        return CreateGraphicsStyle(styleName, patternName, categories, categoryRoot);
    }

    private GraphicsStyle CreateGraphicsStyle(
        string styleName,
        string patternName,
        Categories categories,
        Category categoryRoot)
    {
        var linePattern = GetLinePattern(patternName);
        var generalSub = categories.NewSubcategory(categoryRoot, styleName);
        generalSub.SetLinePatternId(linePattern.Id, GraphicsStyleType.Projection);

        // The document is regenerated before the new subcategory's graphics style is read.
        _document.Regenerate();
        return generalSub.GetGraphicsStyle(GraphicsStyleType.Projection);
    }
    private LinePatternElement GetLinePattern(string name)
    {
        var lp = new FilteredElementCollector(_document)
            .OfClass(typeof(LinePatternElement))
            .Cast<LinePatternElement>()
            .FirstOrDefault(x => x.Name.Equals(name));

        if (lp != null)
        {
            return lp;
        }

        // The new pattern repeats a dot followed by a 2 mm gap, converted to internal units.
        var pattern = new LinePattern(name);
        List<LinePatternSegment> ls = new List<LinePatternSegment>()
        {
            new LinePatternSegment(LinePatternSegmentType.Dot, 0),
            new LinePatternSegment(LinePatternSegmentType.Space, UnitUtils.ConvertToInternalUnits(2.0, DisplayUnitType.DUT_MILLIMETERS))
        };
        pattern.SetSegments(ls);

        return LinePatternElement.Create(_document, pattern);
    }

    public IList<GeometryObject> ToGeometry(List<TessellatedFace> faces)
    {
        // Faces are cut into batches of at most 44000; for example, 100000 faces give batches of
        // 44000, 44000 and 12000. An empty list still gives one empty batch, because the loop body
        // runs once before index is compared with end.
        var facesGroups = new List<List<TessellatedFace>>();
        var index = 0;
        var end = faces.Count;
        do
        {
            var rest = end - index;
            const int maxLimit = 44000;

            var limit = Math.Min(rest, maxLimit);

            facesGroups.Add(faces.GetRange(index, limit));
            index += limit;
        }
        while (index != end);

        return facesGroups
            .Select(x => CreateGeometryObject(x))
            .ToList();
    }

    private GeometryObject CreateGeometryObject(List<TessellatedFace> faces, ElementId familyId)
    {
        var tsb = new TessellatedShapeBuilder();

        // Faces with fewer than three vertices are dropped before building.
        faces = faces.Where(x => x.GetVertices().Count > 2).ToList();

        tsb.OpenConnectedFaceSet(true);
        faces.ForEach(x => tsb.AddFace(x));
        tsb.CloseConnectedFaceSet();

        // AnyGeometry with the Salvage fallback lets the builder return a mesh or partial result
        // instead of failing on faces that do not close into a solid.
        tsb.Target = TessellatedShapeBuilderTarget.AnyGeometry;
        tsb.Fallback = TessellatedShapeBuilderFallback.Salvage;

        // An invalid style id leaves the builder's default graphics style.
        if (!familyId.Equals(ElementId.InvalidElementId))
        {
            tsb.GraphicsStyleId = familyId;
        }

        tsb.Build();
        var result = tsb.GetBuildResult();
        // A batch that yields no objects becomes a null entry in the list ToGeometry returns.
        if (!result.AreObjectsAvailable)
        {
            return null;
        }
        // Only the first geometric object of the build result is kept.
        return result
            .GetGeometricalObjects()
            .First();
    }

    private GeometryObject CreateGeometryObject(List<TessellatedFace> faces)
    {
        return CreateGeometryObject(faces, _escapeStyleId);
    }
}
