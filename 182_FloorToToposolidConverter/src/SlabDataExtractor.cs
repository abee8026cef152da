/*
 * Turns picked elements into FloorData using the first element's document for all of them. The
 * reads run inside a transaction that is always rolled back. This matters because reading
 * slab-shape vertices can require enabling the shape editor and regenerating, which modifies the
 * model. Non-floor elements become empty FloorData entries, so the result keeps one entry per
 * input element.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

internal sealed class SlabDataExtractor : IElementGrouper
{
    private Document Doc;
    public IList<FloorData> ExtractSlabData(IList<Element> elements)
    {
        // An empty input returns at once, since the document is taken from the first element.
        if(!elements.Any()) return new List<FloorData>();
        SetDocument(elements);
        Transaction subWritePointsTransaction = new Transaction(Doc);
        try
        {
            subWritePointsTransaction.Start("Write Points");
            var result = elements.Select(ConvertFloorToMiddle).ToList();
            // The vertex lists and opening flags have already been captured, so rolling back
            // undoes the shape-editor changes while keeping the result.
            subWritePointsTransaction.RollBack();
            return result;
        }
        finally
        {
            subWritePointsTransaction.Dispose();
        }
    }

    private void SetDocument(IList<Element> elements)
    {
        Doc = elements[0].Document;
    }

    private FloorData ConvertFloorToMiddle(Element element)
    {
        if (element is Floor floor)
        {
            return ConvertFloorToMiddle(floor);
        }
        return FloorData.CreateEmpty();
    }

    private FloorData ConvertFloorToMiddle(Floor floor)
    {
        var outerVertices = GetVerticesFromSlabShape(floor);
        return new FloorData(Doc, outerVertices, ((Element) floor).Id);
    }

    private IList<XYZ> GetVerticesFromSlabShape(Floor floor)
    {
        var slabShape = floor.GetSlabShapeEditor();
        // Vertices are only available once the editor is enabled, and the regenerate makes them
        // reflect the enabled shape.
        if (!slabShape.IsEnabled)
        {
            slabShape.Enable();
            Doc.Regenerate();
        }

        return slabShape.SlabShapeVertices.Cast<SlabShapeVertex>().Select(s => s.Position).ToList();
    }
}
