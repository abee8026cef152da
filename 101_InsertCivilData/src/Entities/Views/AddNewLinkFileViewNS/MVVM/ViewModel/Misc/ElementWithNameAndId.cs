/*
 * Wraps an element or category as a name and id pair, and provides two placeholder entries for the
 * by-type and by-category choices. Placeholders carry a localized name in braces and a fixed id.
 * They are recognized by comparing ids, not by Type. ResetName refreshes only regular entries from
 * the active document.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using InsertCivilData.Annotations;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainRevitEntitiesNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.ViewModel.Misc;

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
    private ElementWithNameAndId(string name, 
        ElementWithNameAndIdType type,
        ElementId id)
    {
        Name = name;
        Id = id;
        Type = type;
    }
    public ElementId Id { get; }
    /// <summary>
    /// The private setter lets ResetName refresh the name after construction.
    /// </summary>
    public string Name { get; private set; }
    public ElementWithNameAndIdType Type { get; }
    public static ElementWithNameAndId GetByTypeElement()
    {
        // Example: if the localized text is X, the name becomes {X}.
        return new ElementWithNameAndId("{" 
                                        + IoCContainer
                                            .ResolveMain<IMultiLangManager>()
                                            .GetValue(MultiLangKey.NmByType)
                                        + "}",
            ElementWithNameAndIdType.ByType, 
            ByTypeElementId);
    }
    public static ElementWithNameAndId GetByCategoryElement()
    {
        return new ElementWithNameAndId("{" + 
                                        IoCContainer
                                            .ResolveMain<IMultiLangManager>()
                                            .GetValue(MultiLangKey.NmByCategory)
                                        + "}",
            ElementWithNameAndIdType.ByCategory, 
            ByCategoryElementId);
    }
    public static ElementId ByTypeElementId
    {
        // A fixed id parsed on every read; IsByTypeElement compares against it by value.
        get { return ElementId.Parse("-9999999"); }
    }

    public static ElementId ByCategoryElementId
    {
        // This is the invalid element id, so any entry whose Id is invalid counts as the
        // by-category placeholder.
        get { return ElementId.InvalidElementId; }
    }
    public bool IsByTypeElement()
    {
        return Id.Equals(ByTypeElementId);
    }
    public bool IsByCategoryElement()
    {
        return Id.Equals(ByCategoryElementId);
    }
    public event PropertyChangedEventHandler? PropertyChanged;
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Refreshes the name of a regular entry from the active document; placeholders keep their
    /// text. An id no longer found in the document as an element or a category gives an empty
    /// name.
    /// </summary>
    public void ResetName()
    {
        if (!Type.Equals(ElementWithNameAndIdType.Regular))
        {
            return;
        }
        var doc = IoCContainer
            .ResolveMain<IMainRevitEntities>()
            .Document;
        // The element lookup is tried before the category lookup, and the first non-null name is
        // used.
        Name = doc.GetElement(Id)?.Name ?? Category.GetCategory(doc, Id)?.Name ?? string.Empty;
    }
}
