/*
 * Expands one Revit floor into a sequence of IFloor outlines; the facade flattens these across all
 * selected floors.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FilledRegionMy.Entities
{
    public interface IFloorsFactory
    {
        IEnumerable<IFloor> Create(Floor floor);
    }
}
