/*
 * Aligns elements to references at a distance inside one transaction, opening its own only when
 * the document isn't already modifiable; it commits on success, rolls back otherwise, and leaves
 * an outer caller's transaction alone. IsMessagePostingNeeded reports a flag that each Align call
 * first resets to false.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DisperseElementsNew.FindMyHostManagerNS.SurfaceAlignerNS;

internal sealed partial class SurfaceAligner : ISurfaceAligner
{
    private Document _doc;
    private List<ElementId> _alignedIds;
    private bool _isMessagePostingNeeded;
    private double? _surfaceOffset;

    public void Align(Document doc, IEnumerable<Element> elements, IEnumerable<Reference> references, double distance)
    {
        _doc = doc;
        _isMessagePostingNeeded = false;
        // State is reset on every call, so the flag and aligned ids reflect only the latest Align.
        _alignedIds = new List<ElementId>();

        var transaction = new Transaction(_doc);
        if (!_doc.IsModifiable)
            transaction.Start(StringTable.Get(-364299072));

        ConfigureFailureHandling(transaction);
        bool isAligned = AlignElements(elements, references, distance);

        if (transaction.HasStarted())
        {
            if (isAligned)
                transaction.Commit();
            else
                transaction.RollBack();
        }
    }

    public bool IsMessagePostingNeeded()
    {
        return _isMessagePostingNeeded;
    }
}
