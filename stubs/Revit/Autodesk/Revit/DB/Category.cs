// Stand-in for the host (Revit API): a category of elements.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Category
    {
        private readonly Dictionary<GraphicsStyleType, (int? Weight, ElementId PatternId)> _lineStyles = new Dictionary<GraphicsStyleType, (int?, ElementId)>();
        private readonly Dictionary<GraphicsStyleType, GraphicsStyle> _graphicsStyles = new Dictionary<GraphicsStyleType, GraphicsStyle>();

        public Category(BuiltInCategory builtInCategory)
        {
            BuiltInCategory = builtInCategory;
            Id = new ElementId(builtInCategory);
            Name = builtInCategory.ToString().Replace("OST_", string.Empty);
        }

        internal Category(Category parent, string name, GraphicsStyle projectionStyle, GraphicsStyle cutStyle)
        {
            Parent = parent;
            BuiltInCategory = BuiltInCategory.INVALID;
            Id = projectionStyle.Id;
            Name = name;
            _graphicsStyles[GraphicsStyleType.Projection] = projectionStyle;
            _graphicsStyles[GraphicsStyleType.Cut] = cutStyle;
        }

        /// <summary>Model categories take bound parameters; annotation categories do not.</summary>
        public bool AllowsBoundParameters => CategoryType == CategoryType.Model;

        /// <summary>Whether the view can hide the category.</summary>
        public bool get_AllowsVisibilityControl(View view) => view.CanCategoryBeHidden(Id);

        public BuiltInCategory BuiltInCategory { get; }

        public CategoryType CategoryType => BuiltInCategory.ToString().Contains("Tags") || BuiltInCategory.ToString().Contains("Dimensions") ? CategoryType.Annotation : CategoryType.Model;

        public static Category GetCategory(Document document, BuiltInCategory categoryId) => new Category(categoryId);

        public static Category GetCategory(Document document, ElementId categoryId) =>
            Enum.IsDefined(typeof(BuiltInCategory), (int)categoryId.Value) ? new Category((BuiltInCategory)(int)categoryId.Value) : null;

        public GraphicsStyle GetGraphicsStyle(GraphicsStyleType graphicsStyleType) => _graphicsStyles.TryGetValue(graphicsStyleType, out var style) ? style : null;

        public ElementId GetLinePatternId(GraphicsStyleType graphicsStyleType) => _lineStyles.TryGetValue(graphicsStyleType, out var style) ? style.PatternId : ElementId.InvalidElementId;

        public int? GetLineWeight(GraphicsStyleType graphicsStyleType) => _lineStyles.TryGetValue(graphicsStyleType, out var style) ? style.Weight : null;

        public ElementId Id { get; }

        public bool IsId(BuiltInCategory builtInCategory) => Id == new ElementId(builtInCategory);

        public bool IsVisibleInUI { get; set; } = true;

        public Color LineColor { get; set; } = new Color(0, 0, 0);

        /// <summary>The material the category's elements take when they have none of their own; none until set.</summary>
        public Material Material { get; set; }

        public string Name { get; set; }

        public Category Parent { get; }

        public void SetLinePatternId(ElementId linePatternId, GraphicsStyleType graphicsStyleType) => _lineStyles[graphicsStyleType] = (GetLineWeight(graphicsStyleType), linePatternId);

        public void SetLineWeight(int lineWeight, GraphicsStyleType graphicsStyleType) => _lineStyles[graphicsStyleType] = (lineWeight, GetLinePatternId(graphicsStyleType));

        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();

        public bool get_Visible(View view) => !view.GetCategoryHidden(Id);

        public void set_Visible(View view, bool visible) => view.SetCategoryHidden(Id, !visible);
    }
}
