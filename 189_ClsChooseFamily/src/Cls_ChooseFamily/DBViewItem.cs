/*
 * Wraps a Revit view as a list entry. ToString returns "type name - view name", for example "Floor
 * Plan - Level 1". The view's Id and UniqueId are kept so the entry can be matched back to the
 * view.
 */
using Autodesk.Revit.DB;

namespace Cls_ChooseFamily
{
    public class DBViewItem
    {
        public DBViewItem(View dbView, Document dbDoc)
        {
            ElementType elementType = (ElementType)dbDoc.GetElement(dbView.GetTypeId());
            Name = elementType.Name + " - " + dbView.Name;
            Id = dbView.Id;
            UniqueId = dbView.UniqueId;
        }

        public string Name { get; set; }

        public ElementId Id { get; set; }

        public string UniqueId { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
