/*
 * Copies dimension data between elements via EnvDimensionManager.DimensionManager, either directly
 * or in two phases: GetDimensionFromElements stores each element's data by id, SetDimensionsBack
 * later recreates it, and ResetDictionary clears the store between runs.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.DimentionAndTagsCopierNS
{
    internal class DimensionAndTagsCopier : IDimensionAndTagsCopier
    {
        /// <summary>
        /// Shared between capture and replay until ResetDictionary replaces it.
        /// </summary>
        private Dictionary<ElementId, List<object>> _dict = new Dictionary<ElementId, List<object>>();


        /// <summary>
        /// Reads from the source element's document and writes to the destination's, without
        /// touching the stored data.
        /// </summary>
        public void Copy(Element sourceElem, Element destinationElem)
        {
            var output = EnvDimensionManager.DimensionManager.GetAllDimensionsDataFromElements(sourceElem.Document, new List<ElementId>() { sourceElem.Id });
            EnvDimensionManager.DimensionManager.CreateAllDimensionsIfPossibleOrReturnIds(destinationElem.Document, destinationElem, output, true);
        }

        public void ResetDictionary()
        {
            _dict = new Dictionary<ElementId, List<object>>();
        }

        public void GetDimensionFromElements(Autodesk.Revit.DB.Document doc, IList<Autodesk.Revit.DB.ElementId> ids)
        {
            foreach (var id in ids)
            {
                List<object> GetAllDimensionsDataFromElements = EnvDimensionManager.DimensionManager.GetAllDimensionsDataFromElements(doc, id);
                // Add throws for an id already stored, so capturing that id again needs
                // ResetDictionary first.
                _dict.Add(id, GetAllDimensionsDataFromElements);
            }
        }

        public void SetDimensionsBack(Autodesk.Revit.DB.Document doc, IList<Autodesk.Revit.DB.ElementId> ids)
        {
            foreach (ElementId key in ids)
            {
                // Ids never captured are skipped.
                if (!_dict.ContainsKey(key))
                {
                    continue;
                }


                List<object> list = _dict[key];
                // Errors are swallowed per id, so one failing element does not stop the rest.
                try
                {
                    EnvDimensionManager.DimensionManager.CreateAllDimensionsIfPossibleOrReturnIds(doc, doc.GetElement(key), list, true);
                }
                catch
                {
                }
            }
        }
    }
}
