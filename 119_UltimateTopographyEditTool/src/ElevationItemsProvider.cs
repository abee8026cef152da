using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Lists elevation references: one per ElevationType value except NoElevation and Level, followed by one per
/// Level in the document.
/// </summary>
internal sealed class ElevationItemsProvider : IElementListProvider
{
    private IList<ElevationReference> _items;

    public ElevationItemsProvider()
    {
    }

    public void Initialize(Autodesk.Revit.DB.Document document)
    {
        _items = CollectItems(document);
    }
    /// <summary>
    /// Returns an empty list before Initialize has been called, never null.
    /// </summary>
    public IList<ElevationReference> GetItems()
    {
        if (_items == null)
        {
            return new List<ElevationReference>();
        }

        return _items;
    }

    private IList<ElevationReference> CollectItems(Document document)
    {
        var h = GetElevationTypeItems(document);
        var h2 = GetLevelItems(document);

        // Elevation-type items always come before level items.
        return h.Concat(h2).ToList();
    }

    private IList<ElevationReference> GetElevationTypeItems(Document document)
    {
        return Enum
            .GetValues(typeof(UltimateTopographyEditTool.Common.EnumsNS.ElevationType))
            .Cast<UltimateTopographyEditTool.Common.EnumsNS.ElevationType>()
            .Where(_eltype => _eltype != UltimateTopographyEditTool.Common.EnumsNS.ElevationType.NoElevation
                && _eltype != UltimateTopographyEditTool.Common.EnumsNS.ElevationType.Level)
            .Select(_eltype => new ElevationReference(_eltype, document))
            .ToList();
    }

    private IList<ElevationReference> GetLevelItems(Document document)
    {
        return new FilteredElementCollector(document)
            .OfClass(typeof(Level))
            .Cast<Level>()
            .Select(_elem => new ElevationReference(_elem))
            .ToList();
    }
}
