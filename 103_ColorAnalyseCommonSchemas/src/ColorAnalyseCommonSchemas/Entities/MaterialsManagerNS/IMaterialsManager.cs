using System.Collections.Generic;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Misc;

namespace ColorAnalyseCommonSchemas.Entities.MaterialsManagerNS
{
    /// <summary>
    /// The coloured materials of the analyses: one per range and colour, tied to the analysis element.
    /// </summary>
    public interface IMaterialsManager
    {
        void DeleteUnusedMaterials();

        void Dispose();

        ElementId GetBimAnalysisMaterial(EnvRangeElementNew rangeElement, AnalysType legendAnalysType, ElementId colorAnalysisElementId);

        IList<Element> GetConnectedMaterials(Element analysElement);

        void Init(Document doc);

        void SetMaterialsAppearanceColorToMaterialsInUse();
    }
}
