/*
 * Declares a factory that turns one Revit floor into zero or more floor abstractions.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2018.Entities
{
   public interface IFloorsFactory
   {
      IEnumerable<IFloor> Create(Floor floor);
   }
}
