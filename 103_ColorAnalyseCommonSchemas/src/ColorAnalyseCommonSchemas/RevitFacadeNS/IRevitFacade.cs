using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Misc;

namespace ColorAnalyseCommonSchemas.RevitFacadeNS
{
    /// <summary>
    /// The colour analysis's entry: its start-up work, an analysis of a picked surface, and the editing of schemes.
    /// </summary>
    public interface IRevitFacade
    {
        void OnStartUp(UIControlledApplication app);

        void Start(UIApplication uiapp, AnalysType analysType);

        void StartEditScheme(UIApplication uiapp);
    }
}
