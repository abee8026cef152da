/*
 * Copies the display state of one curve element to another through static properties, so Get must
 * run on the source before Set runs on the target. Get reads phases, view overrides, hidden state,
 * sketch plane and line style. It does this inside a transaction that is always rolled back, so
 * the temporary view-mode change it needs leaves no trace in the document. Set applies the stored
 * values to the target but opens no transaction of its own, so the caller must already have one
 * open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Autodesk.Revit.DB;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Transaction = Autodesk.Revit.DB.Transaction;

namespace SplitSpline.Common
{
    public static class InitialLineProperties
    {
        public static LineType LineType { get; set; }
        public static ElementId CreatedPhaseId { get; set; }
        public static ElementId DemolishedPhaseId { get; set; }
        public static Element LineStyle { get; set; }
        public static OverrideGraphicSettings OverrideGraphicSettings { get; set; }
        public static bool IsHidden { get; set; }
        public static bool IsElementVisibleInTemporary { get; set; }
        public static SketchPlane SketchPlane { get; set; }

        public static void Get(CurveElement curveElement)
        {
            var doc = curveElement.Document;
            using (var tr = new Transaction(doc))
            {
                // The transaction exists only so the active view's temporary mode can be changed
                // for the visibility check below.
                tr.Start(StringResources.ar(-479588601));
                // Получение типа линии - модельная или детальная:
                LineType = curveElement is ModelCurve ? LineType.Model : LineType.Generic;
                // Запоминание значения на какой фазе была создана родительская линия:
                CreatedPhaseId = curveElement.CreatedPhaseId;
                // Запоминание значения на какой фазе была снесена родительская линия:
                DemolishedPhaseId = curveElement.DemolishedPhaseId;
                // Запоминание переопределений графики родительской линии на активном виде:
                OverrideGraphicSettings = doc.ActiveView.GetElementOverrides(curveElement.Id);
                // Запоминание был ли скрыт родительский объект:
                IsHidden = curveElement.IsHidden(doc.ActiveView);
                // Проверка, виден ли объект на виде при отключенном показе скрытых элементов:
                doc.ActiveView.TemporaryViewModes.RevealHiddenElements = false;
                // A collector scoped to the active view returns only elements shown there, so with
                // reveal-hidden mode off this is false when the curve is hidden in any way,
                // temporary hiding included.
                IsElementVisibleInTemporary = new FilteredElementCollector(doc, doc.ActiveView.Id)
                    .Any(el => el.Id == curveElement.Id);
                // Запоминание плоскости эскиза:
                SketchPlane = curveElement.SketchPlane;
                // Запоминание стиля линии:
                LineStyle = curveElement.LineStyle;

                // Rolling back restores the view's reveal-hidden mode, while the values already
                // read stay in the static properties.
                tr.RollBack();
            }
        }

        public static void Set(CurveElement curveElement)
        {
            var doc = curveElement.Document;
            // An invalid id means no phase was recorded, so the target keeps its own phase value.
            if (!CreatedPhaseId.Equals(ElementId.InvalidElementId))
                curveElement.CreatedPhaseId = CreatedPhaseId;
            if (!DemolishedPhaseId.Equals(ElementId.InvalidElementId))
                curveElement.DemolishedPhaseId = DemolishedPhaseId;
            doc.ActiveView.SetElementOverrides(curveElement.Id, OverrideGraphicSettings);
            // A permanently hidden source makes the target permanently hidden as well.
            if (IsHidden)
                doc.ActiveView.HideElements(new List<ElementId> { curveElement.Id });
            // A source that was not permanently hidden but still missing from the view gets only a
            // temporary hide, matching how it was shown.
            if (!IsHidden && !IsElementVisibleInTemporary)
                doc.ActiveView.HideElementTemporary(curveElement.Id);
            curveElement.LineStyle = LineStyle;
        }
    }
}
