using System.Collections.Generic;
using PasteCurb.Utils.RevitUtilsNS;
using Autodesk.Revit.DB;

namespace PasteCurb.Entities.ConformToCurveSetterNS
{
    public class ConformToCurveSetter : IConformToCurveSetter
    {
        private HashSet<ElementId> _ids;
        private Document _doc;

        public void Init(Document doc)
        {
            _ids = new HashSet<ElementId>();
            _doc = doc;
        }

        /// <summary>
        /// Возвращает флажок обратно, если нужно.
        /// </summary>
        public void ResetToAll()
        {
            // Reapplies the flag to every element ever passed to Set. Init must have been called
            // first, and ids whose element no longer exists are skipped.
            foreach (ElementId id in _ids)
            {
                Element element = _doc.GetElement(id);
                if (element == null) continue;
                Set(element);
            }
        }

        public void Set(Element elem)
        {
            // Elements without this parameter are still recorded in the set.
            elem.get_Parameter(BuiltInParameter.CONSTRUCTION_FRAMEWORK_LOCK)?.Set(RevitConstants.Checked);

            if (!_ids.Contains(elem.Id))
            {
                _ids.Add(elem.Id);
            }
        }

        public void SetIfContains(Element elem)
        {
            // Only elements already recorded by Set get the flag again.
            if (!_ids.Contains(elem.Id)) return;

            Set(elem);
        }
    }
}
