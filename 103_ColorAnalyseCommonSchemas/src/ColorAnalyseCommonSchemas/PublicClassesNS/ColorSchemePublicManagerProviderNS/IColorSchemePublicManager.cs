using System.Collections.Generic;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;

namespace ColorAnalyseCommonSchemas.PublicClassesNS.ColorSchemePublicManagerProviderNS
{
    /// <summary>
    /// The colour schemes a document stores, for other tools.
    /// </summary>
    public interface IColorSchemePublicManager
    {
        void Dispose();

        IList<EnvRangeSchema> GetSchemas(Document doc);

        void Init(Document doc);
    }
}
