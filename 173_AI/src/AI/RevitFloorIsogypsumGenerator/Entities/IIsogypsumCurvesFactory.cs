using System.Collections.Generic;
using AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums;
#if REVIT2021
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB;
#endif

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    public interface IIsogypsumCurvesFactory
    {
        IEnumerable<IsogypsumsCollection> CreateIsogypsums(HostObject floor, double step, string elevationBaseId);
    }
}
