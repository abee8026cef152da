using Autodesk.Revit.DB;
using System.Collections.Generic;
using PlantingAreaSchedule.Entities.MeshToSolidCreatorNS;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed partial class MeshToSolidCreator : IMeshToSolidCreator
{
    #region Constructors

    public MeshToSolidCreator()
    {
    }

    #endregion

    #region Logic

    /// <summary>
    /// Returns closed solids when a solid is needed, otherwise open shells built from the same
    /// mesh.
    /// </summary>
    public IList<Solid> Create(Mesh mesh, bool isSolidNeeded)
    {
        return isSolidNeeded ? Solidify(mesh) : Shellify(mesh);
    }

    #endregion
}
