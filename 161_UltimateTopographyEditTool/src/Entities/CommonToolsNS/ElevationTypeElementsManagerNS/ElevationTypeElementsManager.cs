/*
 * Builds, on Init, the list of elevation choices for a document: one element per ElevationType
 * value except CovrBottom, followed by one element per Level found in the document. GetElements
 * hands that list out, and it is only filled after Init runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ElevationTypeElementsManagerNS;
using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

internal class ElevationTypeElementsManager : IElevationTypeElementsManager
{
    private IList<ElevationTypeElement> _list;

    public void Init(Document doc)
    {
        _list = CreateList(doc);
    }

    public IList<ElevationTypeElement> GetElements()
    {
        // Before Init the field is null, so callers get a fresh empty list instead of null.
        return _list ?? new List<ElevationTypeElement>();
    }

    private IList<ElevationTypeElement> CreateList(Document doc)
    {
        var originValues = CollectOriginValues(doc);

        var levelValues = CollectLeveValues(doc);

        return originValues.Concat(levelValues).ToList();
    }

    private IList<ElevationTypeElement> CollectOriginValues(Document doc)
    {
        // Enum values come in order of their underlying numbers and sit ahead of the levels in the
        // combined list.
        return Enum.GetValues(typeof(ElevationType)).Cast<ElevationType>()
            .Where(x => !x.Equals(ElevationType.CovrBottom))
            .Select(s => new ElevationTypeElement(doc, s)).ToList();
    }

    private IList<ElevationTypeElement> CollectLeveValues(Document doc)
    {
        return new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().Select(s => new ElevationTypeElement(s)).ToList();
    }
}
