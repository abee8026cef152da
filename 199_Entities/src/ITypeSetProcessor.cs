using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface ITypeSetProcessor
{
    /// <summary>
    /// GetMainEnvironmentType picks the stored types by name, and CloneEachType records the copied
    /// types under their names.
    /// </summary>
    void CloneEachType(Document sourceDoc, IList<string> typeNames, ElementType[] types, Document targetDoc);

    ElementType[] GetMainEnvironmentType(Document doc, IList<string> typeNames);
}
