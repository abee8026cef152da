/*
 * Forces the built-in sweep parameter for conforming to the path to 1 on the elements it is given,
 * and keeps the id of every element it has set so the value can be applied again later. Init must
 * run before any other call, because it creates the id set and stores the document that ResetToAll
 * looks ids up in.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Autodesk.Revit.DB;

namespace PasteCurb.Entities.ConformToCurveSetterNS
{
    public class ConformToCurveSetter : IConformToCurveSetter
    {
        [SuppressMessage("CodeQuality", "IDE0052:Remove unread private members", Justification = "<Pending>")]
        private HashSet<ElementId> _ids;

        [SuppressMessage("CodeQuality", "IDE0052:Remove unread private members", Justification = "<Pending>")]
        private Document _doc;

        public ConformToCurveSetter() { }

        public void Init(Document doc)
        {
            _ids = new HashSet<ElementId>();
            _doc = doc;
        }

        public void ResetToAll()
        {
            foreach (ElementId elemId in _ids)
            {
                Element elem = _doc.GetElement(elemId);
                // Ids whose element no longer resolves in the document are skipped.
                if (elem == null)
                {
                    continue;
                }

                Set(elem);
            }
        }

        public void Set(Element elem)
        {
            elem.get_Parameter(BuiltInParameter.PATH_OF_SWEEP_CONFORM_TO_PATH)?.Set(1); // "Ja"

            if (!_ids.Contains(elem.Id))
            {
                _ids.Add(elem.Id);
            }
        }

        public void SetIfContains(Element elem)
        {
            if (!_ids.Contains(elem.Id))
            {
                return;
            }

            Set(elem);
        }
    }
}
