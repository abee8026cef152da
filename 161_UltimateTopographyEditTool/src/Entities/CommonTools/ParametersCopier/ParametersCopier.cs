/*
 * Copies one Revit element's per-view graphic overrides and its parameter values onto another
 * element. Copy records the target's document, which CollectViews then queries, so Copy must run
 * before anything else. Overrides are copied view by view first, then each source parameter is
 * written to the matching parameter on the target. Both steps change the document, so Revit
 * requires the caller to hold an open transaction.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ParametersCopierNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ParametersCopierNS
{
    class ParametersCopier : IParametersCopier
    {
        /// <summary>
        /// Set on every Copy call and read by CollectViews; it stays null until Copy has run once.
        /// </summary>
        private Document _doc;

        public void Copy(Element toElement, Element fromElement)
        {
            // Copying an element onto itself does nothing, so nothing is read or written when the
            // two ids match.
            if (toElement.Id.Equals(fromElement.Id))
                return;

            _doc = toElement.Document;
            
            CopyViewOverRides(toElement, fromElement);
            CopyParameters(toElement,fromElement);
        }

        private void CopyViewOverRides(Element toElem, Element fromElem)
        {
            var views = CollectViews();

            foreach (var v in views)
                CopyOvverridesAtView(v, toElem, fromElem);
        }

        private void CopyOvverridesAtView(View view,Element toElem, Element fromElem)
        {
            if (view.AreGraphicsOverridesAllowed() == false)
                return;

            // Only the source's overrides in this one view are read; when the call returns null,
            // the target in this view is left unchanged.
            var overrideSettings = view.GetElementOverrides(fromElem.Id);
            if (overrideSettings == null)
                return;

            view.SetElementOverrides(toElem.Id, overrideSettings);
        }

        private IList<View> CollectViews()
        {
            // Gathers every view in the document that accepts graphic overrides; views that refuse
            // them are dropped here, before any copying.
            return new FilteredElementCollector(_doc)
                .OfClass(typeof(View))
                .Cast<View>()
                .Where(x=>x.AreGraphicsOverridesAllowed())
                .ToList();
        }

        private void CopyParameters(Element toTopo, Element fromTopo)
        {
            var parameters = GetParameters(fromTopo);

            SetParameters(toTopo, parameters);
        }

        private void SetParameters(Element elem, IList<Parameter> parameters)
        {
            // Each parameter is set separately, so one that throws is skipped and the remaining
            // parameters are still copied.
            foreach (var par in parameters)
            {
                try
                {
                    SetParameterToElem(elem, par);
                }
                catch (Exception)
                {
                }
            }
        }

        private void SetParameterToElem(Element elem, Parameter parameter)
        {
            // The destination is looked up by the source's Definition, so only parameters the
            // target shares with the source are written; a missing one comes back null and is
            // skipped.
            var destinationParam = elem.get_Parameter(parameter.Definition);

            if (destinationParam == null)
                return;

            // The value is read with the accessor that matches the destination's storage type.
            // StorageType.None has no value and is skipped, and any other type throws, which
            // SetParameters swallows.
            switch (destinationParam.StorageType)
            {
                case StorageType.Integer:
                    var iValue = parameter.AsInteger();
                    destinationParam.Set(iValue);
                    break;
                case StorageType.Double:
                    var dValue = parameter.AsDouble();
                    destinationParam.Set(dValue);
                    break;
                case StorageType.String:
                    var strValue = parameter.AsString();
                    destinationParam.Set(strValue);
                    break;
                case StorageType.ElementId:
                    var idValue = parameter.AsElementId();
                    destinationParam.Set(idValue);
                    break;
                case StorageType.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private IList<Parameter> GetParameters(Element fromTopo)
        {
            return fromTopo
                .Parameters
                .Cast<Parameter>()
                .ToList();
        }
    }
}
