using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface ITypeCopier
{
    /// <summary>
    /// Prepares copied layered types: Initialize takes the types and documents before the other
    /// members are called.
    /// </summary>
    void Initialize(Document sourceDoc, ElementType[] types, Document targetDoc);

    bool IsUpdateRequired();

    void RenameConflictingElements();

    void AssignDefaultMaterials();
}
