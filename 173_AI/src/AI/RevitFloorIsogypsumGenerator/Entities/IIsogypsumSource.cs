#if REVIT2021
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB;
#endif

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    /// <summary>Источник изогипс</summary>
    public interface IIsogypsumSource
    {
        void Write(ModelCurve isogypsum, HostObject floor, double step, string elevationBaseId);
    }
}
