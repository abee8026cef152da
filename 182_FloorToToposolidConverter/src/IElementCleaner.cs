using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IElementCleaner
{
    void Convert(Document doc, IList<FloorData> floorToProfileConvertParams);
}
