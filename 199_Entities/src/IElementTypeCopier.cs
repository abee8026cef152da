using System.Collections.Generic;
using Autodesk.Revit.DB;
using PlantingAreaSchedule.PublicClasses;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IElementTypeCopier
{
    /// <summary>
    /// Copies types in the direction from an open document to a file path.
    /// </summary>
    ElementTypeCopierResult CopyTypesToNewDocument(Document sourceDoc, IList<string> typeNames, string targetPath);

    /// <summary>
    /// Copies types in the direction from a file path into an open document.
    /// </summary>
    ElementTypeCopierResult CopyTypesFromFile(string sourcePath, IList<string> typeNames, Document targetDoc);
}
