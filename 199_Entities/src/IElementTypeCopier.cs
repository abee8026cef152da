using System.Collections.Generic;
using Autodesk.Revit.DB;
using PlantingAreaSchedule.PublicClasses;

internal interface IElementTypeCopier
{
    /// <summary>
    /// Copies types in the direction from an open document to a file path.
    /// </summary>
    ElementTypeCopierResult Copy(Document sourceDoc, IList<string> typeNames, string targetPath);

    /// <summary>
    /// Copies types in the direction from a file path into an open document.
    /// </summary>
    ElementTypeCopierResult Copy(string sourcePath, IList<string> typeNames, Document targetDoc);
}
