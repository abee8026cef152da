/*
 * Keeps dimension data per element so that it can be recreated later. Save reads each element's
 * dimension data through EnvDimensionManager and stores it by id. Restore, called afterwards on
 * the same document, hands the stored data back for re-creation and skips ids that were never
 * saved.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ShapeByTopography.Common.DimensionCopierNS
{
    public class DimensionCopier
    {
        private Dictionary<ElementId, List<object>> _dimensionStorage;

        private Document _document ;


        public DimensionCopier(Document document)
        {
            _dimensionStorage = new Dictionary<ElementId, List<object>>();

            _document = document;
        }


        public void Save(IList<ElementId> ids)
        {
            foreach (ElementId id in ids)
            {
               
                try
                {
                    List<object> l = EnvDimensionManager.DimensionManager.GetAllDimensionsDataFromElements(_document, id);
                    // Add throws on an id that was already saved, and the catch swallows that, so
                    // the first stored data for an id is kept.
                    _dimensionStorage.Add(id, l);
                }
                catch (Exception ex)
                {
                }
            }
        }


        public void Restore(IList<ElementId> ids)
        {
            foreach (ElementId id in ids)
            {
                if (_dimensionStorage.ContainsKey(id))
                {

                    List<object> l = _dimensionStorage[id];
                    try
                    {
                        EnvDimensionManager.DimensionManager.CreateAllDimensionsIfPossibleOrReturnIds(_document, (Element)_document.GetElement(id), l, false, 100.0);
                    }
                    catch (Exception ex)
                    {
                       
                    }
                }
            }
        }
    }
}
