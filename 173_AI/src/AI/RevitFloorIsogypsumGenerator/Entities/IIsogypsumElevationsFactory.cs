using System.Collections.Generic;
#if REVIT2021
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB;
#endif

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    public interface IIsogypsumElevationsFactory
    {
        IEnumerable<double> CreateIsogypsumElevations(Solid floor, double step, string elevationBaseId);

        IEnumerable<double> CreateIsogypsumElevations(HostObject floor, MeshTriangle triangle,
            double step, string elevationBaseId);
    }
}
