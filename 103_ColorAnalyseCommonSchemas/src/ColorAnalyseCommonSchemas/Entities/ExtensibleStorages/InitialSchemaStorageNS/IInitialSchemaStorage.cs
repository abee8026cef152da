using System.Collections.Generic;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Misc;

namespace ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS
{
    /// <summary>
    /// The first storage of the colour analysis: ranges, connected element and area kept on the
    /// analysis shapes, per analysis type, read to convert them and then erased.
    /// </summary>
    public interface IInitialSchemaStorage
    {
        IList<Element> CollectAllColorAnalysElements(Document doc);

        void EraseOldStorages(Document doc);

        ElementId GetConnectedElementId(Element element, AnalysType analysType);

        IList<RangeElement> GetRange(Element element, AnalysType analysType);

        double GetSavedArea(Element element, AnalysType analysType);
    }
}
