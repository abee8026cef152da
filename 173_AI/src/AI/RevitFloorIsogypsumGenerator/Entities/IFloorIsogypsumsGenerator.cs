using System.Collections.Generic;

#if REVIT2021
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
#endif

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    public interface IFloorIsogypsumsGenerator
    {
        void Initialize();

        IEnumerable<ModelCurve> CreateIsogypsums(HostObject hostObject, double step,
            ElementId lineStyleId, string elevationBaseId);
    }
}
