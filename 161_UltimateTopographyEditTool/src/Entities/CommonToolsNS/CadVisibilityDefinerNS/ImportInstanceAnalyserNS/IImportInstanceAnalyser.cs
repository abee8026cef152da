/*
 * Declares Init with a UIApplication, and Get, which returns geometry objects for an import
 * instance reference and a layer ElementId.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS.ImportInstanceAnalyserNS
{
    internal interface IImportInstanceAnalyser
    {
        void Init(UIApplication uiApplication);
        IList<GeometryObject> Get (Reference importInstanceReference, ElementId layerId);
    }
}
