using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// The other half of the schedule's MeshToSolidCreator: the solids are built by 031's
/// MeshSolidCreator, which holds the same creation (checked solids, or one untested solid per
/// triangle).
/// </summary>
internal sealed partial class MeshToSolidCreator
{
    private IList<Solid> Solidify(Mesh mesh) => new MeshSolidCreator().Create(mesh, true);

    private IList<Solid> Shellify(Mesh mesh) => new MeshSolidCreator().Create(mesh, false);
}
