using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace SnapSketchPlan.Common
{
    /// <summary>
    /// The elevation bases the panel offers for a document: loaded before each snap, then read.
    /// </summary>
    internal interface IElevationItemProvider
    {
        void Load(Document doc);

        IEnumerable<ElevationOption> Get();
    }
}
