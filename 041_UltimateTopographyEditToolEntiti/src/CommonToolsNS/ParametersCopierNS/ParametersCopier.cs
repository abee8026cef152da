/*
 * Copies an element's parameter values and its per-view graphic overrides onto another element of
 * the same document. Copy stores the target's document in _doc, which CollectViews then reads, so
 * the private steps work only after Copy has set it. Parameters are matched by definition and
 * written one at a time. Then the source's overrides are reapplied to the target in every view
 * that allows them. Copy opens no transaction, so as with any Revit document change the caller
 * must have one open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ParametersCopierNS
{
    internal class ParametersCopier : IParametersCopier
    {
        /// <summary>
        /// Set on each Copy call; holds the document whose views are collected.
        /// </summary>
        private Document _doc;

        public void Copy(Element toElement, Element fromElement)
        {
            // Copying an element onto itself does nothing, so neither parameters nor overrides are
            // touched.
            var isSameElement = toElement.Id.Equals(fromElement.Id); if (isSameElement) { return; };
            _doc = toElement.Document;
            CopyParameters(toElement, fromElement);
            CopyViewOverRides(toElement, fromElement);
        }
        private void CopyViewOverRides(Element toElem, Element fromElem)
        {
            var views = CollectViews();
            foreach (var view in views)
            {
                CopyOvverridesAtView(view, toElem, fromElem);
            }
        }
        private void CopyOvverridesAtView(View view, Element toElem, Element fromElem)
        {
            // Repeats the filter CollectViews already applies, so this method also holds for any
            // view passed in directly.
            if (view.AreGraphicsOverridesAllowed() is false) return;
            var elemFilters = view.GetElementOverrides(fromElem.Id);
            if (elemFilters is null) return;
            view.SetElementOverrides(toElem.Id, elemFilters);
        }
        private IList<View> CollectViews()
        {
            return new FilteredElementCollector(_doc)
                .OfClass(typeof(View))
                .Cast<View>()
                .Where(x => x.AreGraphicsOverridesAllowed()).ToList();
        }
        private void CopyParameters(Element toTopo, Element fromTopo)
        {
            var parameters = GetParameters(fromTopo);
            SetParameters(toTopo, parameters);
        }
        private void SetParameters(Element elem, IList<Parameter> parameters)
        {
            foreach (Parameter parameter in parameters)
            {
                try
                {
                    // Any exception while setting one parameter is swallowed, so the remaining
                    // parameters are still copied.
                    SetParameterToElem(elem, parameter);
                }
                catch (Exception)
                {
                }
            }
        }
        private void SetParameterToElem(Element elem, Parameter parameter)
        {
            // The target's parameter is looked up by the source's definition, and parameters the
            // target lacks are skipped.
            var elemParameter = elem.get_Parameter(parameter.Definition);
            if (elemParameter is null) return;

            // The switch follows the target's storage type and reads the source with the matching
            // accessor.
            switch (elemParameter.StorageType)
            {
                case StorageType.Integer:
                    var intValue = parameter.AsInteger();
                    elemParameter.Set(intValue);
                    break;
                case StorageType.Double:
                    var doubValue = parameter.AsDouble();
                    elemParameter.Set(doubValue);
                    break;
                case StorageType.String:
                    var strValue = parameter.AsString();
                    elemParameter.Set(strValue);
                    break;
                case StorageType.ElementId:
                    var elemIdValue = parameter.AsElementId();
                    elemParameter.Set(elemIdValue);
                    break;
                case StorageType.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        private IList<Parameter> GetParameters(Element fromTopo)
        {
           return fromTopo.Parameters.Cast<Parameter>().ToList();
        }        
    }
}
