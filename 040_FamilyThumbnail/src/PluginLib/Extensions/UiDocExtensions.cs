/*
 * Collects Revit elements for a command, either by prompting the user to pick them through a
 * filter that limits what can be chosen, or by reusing the current selection. GetElements tries
 * the existing selection first and only falls back to an interactive pick when nothing matching is
 * already selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PluginLib.SelectionFilters;
using PluginLib.Utils;

namespace PluginLib.Extensions
{
    public static class UiDocExtensions
    {
        public static List<T> SelectElements<T>(this UIDocument uiDoc)
        {
            var selection = uiDoc.Selection.PickObjects(ObjectType.Element, new SelectionClassFilter<T>(uiDoc.Document));

            var selectionElements = selection.Select(b => b.GetElement(uiDoc.Document)).OfType<T>().ToList();

            return selectionElements;
        }

        public static List<Element> SelectElements(this UIDocument uiDoc, params Type[] selections)
        {
            var selection = uiDoc.Selection.PickObjects(ObjectType.Element, new SelectionTypeFilter(uiDoc.Document, selections));

            var selectionElements = selection.Select(b => b.GetElement(uiDoc.Document)).ToList();

            return selectionElements;
        }

        public static List<Element> GetElements(this UIDocument uiDoc, params Type[] types)
        {
            // Matching uses exact runtime type equality, so a subclass of a listed type is
            // dropped; if nothing survives, the same type list drives the pick prompt.
            var selectionElements = uiDoc.Selection.GetElementIds().Select(b => uiDoc.Document.GetElement(b))
                .Where(b => types.Contains(b.GetType()))
                .ToList();
            if (selectionElements.Count == 0)
            {
                selectionElements = uiDoc.SelectElements(types);
            }

            return selectionElements;
        }
    }
}
