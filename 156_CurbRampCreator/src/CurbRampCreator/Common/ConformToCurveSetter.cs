/*
 * Sets the STRUCTURAL_REF_EXIST_TOP parameter to 1 on elements and remembers their ids. The value
 * can later be reapplied to every remembered element still in the document, or only to an element
 * already remembered. Init must be called first, since it creates the id set and binds the
 * document. Calling Init again discards the earlier record.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;

namespace CurbRampCreator.Common
{
    public class ConformToCurveSetter
    {
        private HashSet<ElementId> m_elements;
        private Document m_document;

        public ConformToCurveSetter()
        {
        }

        public void Init(Document doc)
        {
            m_elements = new HashSet<ElementId>();
            m_document = doc;
        }

        public void ResetToAll()
        {
            foreach (var id in m_elements)
            {
                var elem = m_document.GetElement(id);
                if (elem == null)
                    continue;

                this.Set(elem);
            }
        }

        public void Set(Element elem)
        {
            // The null-conditional skips elements that lack the parameter, but their id is still
            // recorded below.
            elem.get_Parameter(BuiltInParameter.STRUCTURAL_REF_EXIST_TOP)?.Set(1);

            if (!m_elements.Contains(elem.Id))
            {
                m_elements.Add(elem.Id);
            }
        }

        public void SetIfContains(Element elem)
        {
            if (!m_elements.Contains(elem.Id))
                return;

            this.Set(elem);
        }
    }
}
