/*
 * Wraps a Revit element or category as a name and an ElementId for list display, plus two
 * placeholder entries, ByType and ByCategory, each marked by a reserved id. IsByTypeElement and
 * IsByCategoryElement compare ids only, so a regular entry whose id equals a reserved id also
 * matches. ResetName refreshes regular names from the document held by the main Revit entities.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using InsertCivilData.Annotations;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainRevitEntitiesNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.ViewModel.Misc
{
    internal class ElementWithNameAndId
    {
        public ElementWithNameAndId(Element element)
        {
            Name = element.Name;
            Id = element.Id;
            Type = ElementWithNameAndIdType.Regular;
        }

        public ElementWithNameAndId(Category category)
        {
            Name = category.Name;
            Id = category.Id;
            Type = ElementWithNameAndIdType.Regular;
        }

        private ElementWithNameAndId(string name, ElementWithNameAndIdType type, ElementId id)
        {
            Name = name;
            Id = id;
            Type = type;
        }

        public ElementId Id { get; }
        public string Name { get; private set; }
        public ElementWithNameAndIdType Type { get; }

        /// <summary>
        /// The name is the localized ByType text framed by three dashes: a text X becomes ---X---.
        /// </summary>
        public static ElementWithNameAndId GetByTypeElement()
        {
            return new ElementWithNameAndId(
                "---" + IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.NmByType) + "---",
                ElementWithNameAndIdType.ByType,
                ByTypeElementId);
        }
    
        public static ElementWithNameAndId GetByCategoryElement()
        {
            return new ElementWithNameAndId(
                "---" + IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.NmByCategory) + "---",
                ElementWithNameAndIdType.ByCategory,
                ByCategoryElementId);
        }

        /// <summary>
        /// Parsed from a constant on each access; ElementId equality compares the numeric value, so
        /// separate instances still match.
        /// </summary>
        public static ElementId ByTypeElementId => ElementId.Parse(Data.ByElementTypeIntParameter);

        /// <summary>
        /// The ByCategory placeholder reuses InvalidElementId as its marker.
        /// </summary>
        public static ElementId ByCategoryElementId => ElementId.InvalidElementId;

        public bool IsByTypeElement()
        {
            return Id.Equals(ByTypeElementId);
        }

        public bool IsByCategoryElement()
        {
            return Id.Equals(ByCategoryElementId);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Placeholder names come from localized text and are left as they are. A regular entry
        /// re-reads its name from the current document and gets an empty name if the element or
        /// category no longer exists.
        /// </summary>
        public void ResetName()
        {
            if (!Type.Equals(ElementWithNameAndIdType.Regular))
            {
                return;
            }
            var doc = IoCContainer.ResolveMain<IMainRevitEntities>().Document;
            // Looks for an element with this id first and falls back to a category with the same
            // id.
            Name = doc.GetElement(Id)?.Name ?? Category.GetCategory(doc, Id)?.Name ?? string.Empty;
        }
    }
}
