/*
 * Groups the selections by the Reference that KeySelectors.SelectReference returns for each, with
 * keys compared by ReferenceEqualityComparer. It then turns each group into one
 * LinkedElementGeometry through GroupContext.CreateGeometry, which sees the document passed in.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ReferenceGrouper2 : IZoneBuilder
{
    public IList<LinkedElementGeometry> BuildZones(Document document, IList<SelectionContext> selections)
    {
        var context = new GroupContext();
        context.document = document;
        // The selector delegate is built on the first call and kept in a static field for later
        // calls.
        return selections
            .GroupBy(KeySelectors.ReferenceSelector ?? (KeySelectors.ReferenceSelector = KeySelectors.Instance.SelectReference),
                new ReferenceEqualityComparer())
            .ToList()
            .Select(context.CreateGeometry)
            .ToList();
    }

    [Serializable]
    private sealed partial class KeySelectors
    {
        public static Func<SelectionContext, Reference> ReferenceSelector;
        public static readonly KeySelectors Instance = new KeySelectors();
    }

    private sealed partial class GroupContext
    {
        public Document document;
    }
}
