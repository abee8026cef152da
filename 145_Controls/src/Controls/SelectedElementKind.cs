/*
 * Six selected element kinds valued 0 to 5, with Invalid at 2.
 */
namespace Controls;

internal enum SelectedElementKind
{
    Point = 0,
    Line = 1,
    Invalid = 2,
    DirshapeElement = 3,
    GeometryHighlightElement = 4,
    OverridableElement = 5,
}
