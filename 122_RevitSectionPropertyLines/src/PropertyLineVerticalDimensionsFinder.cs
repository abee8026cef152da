/*
 * Measures the vertical span of a document's grids. It temporarily maximizes one grid's 3D extents
 * inside a subtransaction that is then rolled back, so neither the change nor a grid created just
 * for the measurement is kept.
 */
using System.Linq;
using RevitSectionPropertyLines.Entities.Dimensions;
using RevitSectionPropertyLines.Entities.Transactions;
using Autodesk.Revit.DB;

internal sealed class PropertyLineVerticalDimensionsFinder : IPropertyLineVerticalDimensionsFactory
{
    private readonly ITransactionFactory _transactionFactory;

    public PropertyLineVerticalDimensionsFinder(ITransactionFactory transactionFactory)
    {
        _transactionFactory = transactionFactory;
    }

    /// <summary>
    /// Requires an open transaction on the document, because a subtransaction cannot start without
    /// one. The extents are padded by one internal unit each way, so a grid from Z -10 to 50 gives
    /// Range(-11, 51).
    /// </summary>
    public Range FindDimensions(View viewSection)
    {
        var doc = viewSection.Document;
        using (var subTransaction = new SubTransaction(doc))
        {
            subTransaction.Start();
            var grid = CreateDefaultGrid(viewSection.Document);

            grid.Maximize3DExtents();
            doc.Regenerate();

            var bbox = grid.GetExtents();

            var down = bbox.MinimumPoint.Z - 1;
            var up = bbox.MaximumPoint.Z + 1;

            subTransaction.RollBack();
            return new Range(down, up);
        }
    }

    private Grid CreateDefaultGrid(Document doc)
    {
        var grid = TryGetGrid(doc);
        if (grid != null) return grid;

        return CreateGrid(doc);
    }

    private Grid CreateGrid(Document doc)
    {
        return Grid.Create(doc, Line.CreateBound(XYZ.Zero, XYZ.BasisX));
    }

    private Grid TryGetGrid(Document doc)
    {
        return new FilteredElementCollector(doc).OfClass(typeof(Grid))
            .Cast<Grid>()
            .FirstOrDefault();
    }
}
