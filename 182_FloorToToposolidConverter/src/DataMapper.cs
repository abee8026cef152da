using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal interface DataMapper
{
    IList<Element> PickFloors(UIApplication uiapp);
}
