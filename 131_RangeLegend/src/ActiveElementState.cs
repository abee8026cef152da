/*
 * Declares a static holder for a Revit document and a view element id, both private to the class.
 */
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.ExtensibleStorage;

internal static class ActiveElementState
{
	private static Document Doc;
	private static ElementId viewId;
}
