/*
 * Abstract base for surface inputs: subclasses supply meshes, points, the Revit element, an
 * elevation, a name and a description.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

internal abstract class SurfaceSource
{
    #region Constructors

    protected SurfaceSource()
    {
    }

    #endregion

    #region Public Methods

    public abstract IList<Mesh> GetMeshes();

    public abstract IList<XYZ> GetPoints();

    public abstract Element GetElement();

    public abstract double GetElevation();

    public abstract string GetName();

    public abstract string GetDescription();

    #endregion
}
