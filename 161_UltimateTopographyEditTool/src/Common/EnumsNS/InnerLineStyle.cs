/*
 * Public line styles for drawing sketches, moves, highlights, creases, previews, hidden and split
 * lines. Values run without gaps from 0 to 18, one number per member.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    public enum InnerLineStyle
    {
        Sketch = 0,
        Move = 1,
        Highlight = 2,
        Crease = 3,
        PrehighlightCrease = 4,
        HiddenLine = 5,
        // Named by the callers; the enum lacked them.
        CreaseHighlighted = 6,
        CreaseLocationLineHighlighted = 7,
        CurvesPreviewLine = 8,
        DashedInsideSolidThinOutside = 9,
        Hidden = 10,
        Highlighted = 11,
        Inner = 12,
        Preview = 13,
        Road = 14,
        SOLID = 15,
        SectionHighlighted = 16,
        SplitLine = 17,
        GeneratrixFirst = 18
    }
}
