using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Misc;

namespace ColorAnalyseCommonSchemas.Entities.ParametersManagerNS
{
    /// <summary>
    /// The shared parameters the analysis writes on its materials: the range, the host and the order.
    /// </summary>
    public interface IParametersManager
    {
        ElementId GetHostId(Element element);

        int GetOrder(Element element);

        void Init(UIApplication uIApplication);

        void SetParametersToMaterial(Material material, IList<string> valueStrings, AnalysType analysType);
    }
}
