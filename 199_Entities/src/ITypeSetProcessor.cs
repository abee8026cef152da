using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface ITypeSetProcessor
{
    /// <summary>
    /// SelectTypes picks types by name, and CopyTypesTo transfers them to the target document.
    /// </summary>
    void CopyTypesTo(Document sourceDoc, IList<string> typeNames, ElementType[] types, Document targetDoc);

    ElementType[] SelectTypes(Document doc, IList<string> typeNames);
}
