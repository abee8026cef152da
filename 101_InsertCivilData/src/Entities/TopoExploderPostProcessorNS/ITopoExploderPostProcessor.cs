/*
 * Contract that processes pairs of an Origin and an Area TopographySurface and reports a
 * ViewResult.
 */
using Autodesk.Revit.DB.Architecture;
using InsertCivilData.Common;
using System.Collections.Generic;

namespace InsertCivilData.Entities.TopoExploderPostProcessorNS
{
    internal interface ITopoExploderPostProcessor
    {
        ViewResult Proceed(IList<(TopographySurface Origin, TopographySurface Area)> pairsOfTopo);
    }
}
