/*
 * Describes one entry in a grouped list. Built from an element, it carries that element's name and
 * id, SpecificType kind and the type group name. Built from a group kind, it carries a generated
 * name, InvalidElementId, AsFloor kind and the other group name.
 */
using Autodesk.Revit.DB;

internal sealed class GroupItem
{
    public string Name { get; }
    private readonly ElementId _id;
    private readonly string _groupName;
    private readonly ElementGroupKind _baseLevel;

    public GroupItem(Element element)
    {
        this.Name = element.Name;
        this._id = element.Id;
        this._baseLevel = ElementGroupKind.SpecificType;
        this._groupName = GroupNames.GetGroupName(GroupKind.Type);
    }

    public GroupItem(ElementGroupKind toBaseLevel)
    {
        // Only the name depends on the argument; _baseLevel is AsFloor for every value.
        this.Name = GroupNameExtensions.GetGroupName(toBaseLevel);
        this._id = ElementId.InvalidElementId;
        this._baseLevel = ElementGroupKind.AsFloor;
        this._groupName = GroupNames.GetGroupName(GroupKind.Other);
    }

    public ElementId GetElementId()
    {
        return this._id;
    }

    public string GetTypeKey()
    {
        return this._groupName;
    }

    public ElementGroupKind GetGroupKind()
    {
        return this._baseLevel;
    }
}
