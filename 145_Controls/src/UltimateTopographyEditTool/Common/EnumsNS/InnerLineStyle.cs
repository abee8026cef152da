/*
 * Six inner line styles valued 0 to 5, Sketch through HiddenLine.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS;

public enum InnerLineStyle
{
    Sketch = 0,
    Move = 1,
    Highlight = 2,
    Crease = 3,
    PrehighlightCrease = 4,
    HiddenLine = 5,
}
