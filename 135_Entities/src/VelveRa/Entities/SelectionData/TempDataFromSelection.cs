/*
 * Declares TempDataFromSelection as an empty public class that has no members.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Resources;
using System.Xaml;
using Unity;

namespace VelveRa.Entities.SelectionData
{
    public class TempDataFromSelection
    {
    }
}
