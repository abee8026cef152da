/*
 * Posts Revit failure messages into a document. SurfaceFailurePoster chooses one of two failure
 * definition ids from the placement kind and posts a message with no resolution.
 * WallTypeDeleteFailure first duplicates the document's first wall type under an unused name. It
 * then posts a failure that marks the given ids as failing and whose DeleteElements resolution
 * removes that duplicate. Duplicating a type changes the document, so the caller must already have
 * a transaction open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed class SurfaceFailurePoster : IPlacementHandler
{
    private Guid _guidToposolid = new Guid("hV3IMCYBSEyiQqe4ZrO7WQ");
    private Guid _guidTopography = new Guid("VSQYsM8TRESxZlch5rRIUw");

    public void CreateResolutionFailureForTerrain(Document doc, PlacementOptions floorType)
    {
        switch (floorType)
        {
            case PlacementOptions.TopographySurface:
                TroubleShootFailure(doc, _guidTopography);
                return;
            case PlacementOptions.Toposolid:
                TroubleShootFailure(doc, _guidToposolid);
                return;
            // Invalid posts nothing; any value other than the three listed throws instead.
            case PlacementOptions.Invalid:
                return;
            default: throw new ArgumentOutOfRangeException(nameof(floorType), floorType, null);
        }
    }

    private void TroubleShootFailure(Document doc, Guid guid)
    {
        var failureMessage = new FailureMessage(new FailureDefinitionId(guid));

        doc.PostFailure(failureMessage);
    }
}

internal sealed class WallTypeDeleteFailure : IElementRemover
{
    Guid _guid = new Guid("8kZEkTCLQ0mLSXHfj2t9Ug");
    public void CreateOntoDesignSpaceResolutionFailure(Document doc, IList<ElementId> elId)
    {
        Element dummyEl = GenerateObjectForOntoDesignSpaceFailure(doc);

        FailureMessage failureMessage = new FailureMessage(new FailureDefinitionId(_guid));

        // Resolving the failure deletes the wall type duplicated just above, so the document gets
        // back only the element made for this message.
        failureMessage.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, dummyEl.Id));

        failureMessage.SetFailingElements(elId);

        doc.PostFailure(failureMessage);
    }

    Element GenerateObjectForOntoDesignSpaceFailure(Document doc)
    {
        IList<Element> res = new FilteredElementCollector(doc)
            .OfClass(typeof(WallType))
            .ToElements();

        // The document must contain at least one wall type, because the first one collected is the
        // template for the duplicate.
        WallType dummyObject = (WallType) res.FirstOrDefault();

        List<string> oldNames = res.Select(e => e.Name).ToList();

        string dummyName = GenerateNewUniqueNameFromMask("dummyObject", oldNames);

        return dummyObject.Duplicate(dummyName);
    }

    /// <summary>
    /// Возвращает уникальное имя составленное из маски и индекса по возрастанию + 1
    /// </summary>
    /// <param name="mask"></param>
    /// <param name="usedNames"></param>
    /// <returns></returns>
    private string GenerateNewUniqueNameFromMask(string mask, List<string> usedNames)
    {
        // Returns the bare mask when no existing name equals it exactly; string == here is a
        // case-sensitive ordinal comparison.
        if (!usedNames.Any(e => e == mask))
        {
            return mask;
        }

        // Example: with "dummyObject" and "dummyObject(1)" taken, the lazy sequence tries
        // "dummyObject(1)", then "dummyObject(2)", and returns the second, stopping at the first
        // free suffix.
        return Enumerable.Range(0, int.MaxValue)
            .Select(e => mask + "(" + (e + 1).ToString() + ")")
            .FirstOrDefault(e => !usedNames.Any(u => u == e));
    }
}
