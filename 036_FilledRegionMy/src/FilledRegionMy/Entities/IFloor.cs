/*
 * Contracts for floor wrappers that yield boundaries, and a factory that can produce several
 * wrappers per floor.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FilledRegionMy.Entities
{
    public interface IFloor
    {
        Boundaries FindBoundaries();
    }

    public interface IFloorsFactory
    {
        IEnumerable<IFloor> Create(Floor floor);
    }
}
