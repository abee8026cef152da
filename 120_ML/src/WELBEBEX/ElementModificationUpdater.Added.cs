using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ML.Resources;

namespace WELBEBEX;

internal sealed partial class ElementModificationUpdater
{
    /// <summary>
    /// Возвращает индексы отметок высот, стоящих на недействительных перекрытиях.
    /// </summary>
    /// <param name="infoStoringAnnotation">Аннотация, хранящая связи отметок и перекрытий.</param>
    /// <param name="invalidFloorReferences">Перекрытия под недействительными отметками.</param>
    /// <param name="temp3dView">3д вид, привязанный к лучу.</param>
    /// <returns>Индексы отметок, чей луч вниз попадает в одно из этих перекрытий.</returns>
    private List<int> GetInvalidFloors(
        Element infoStoringAnnotation,
        List<ElementId> invalidFloorReferences,
        View3D temp3dView)
    {
        var schema = Schema.Lookup(new Guid(Resources.CrossLineSchemaId));
        var entity = infoStoringAnnotation.GetEntity(schema);
        if (entity.Schema == null || !invalidFloorReferences.Any())
        {
            return new List<int>();
        }

        var marks = entity.Get<IList<XYZ>>(LangItem.str_8e20623fa3824828a6fb4e1bef313efb1, UnitTypeId.Feet);
        var referenceIntersector = new ReferenceIntersector(
            new ElementClassFilter(typeof(Floor)),
            FindReferenceTarget.Face,
            temp3dView);

        // The same downward ray as GetInvalidFloorReferences, cast from every stored mark.
        return marks
            .Select((mark, index) => (hit: referenceIntersector.FindNearest(mark, XYZ.BasisZ.Negate()), index))
            .Where(m => m.hit != null && invalidFloorReferences.Contains(m.hit.GetReference().ElementId))
            .Select(m => m.index)
            .ToList();
    }
}
