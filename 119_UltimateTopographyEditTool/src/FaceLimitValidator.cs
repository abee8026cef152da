using Autodesk.Revit.DB;
using System.Linq;
using SurfaceKind = UltimateTopographyEditTool.Common.EnumsNS.TopoElemType; // SurfaceKind is 161's TopoElemType under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FaceLimitValidator : IEdgeAcceptor
{
    private readonly IRefreshable2 _toastServiceProvider;

    public FaceLimitValidator(IRefreshable2 toastServiceProvider)
    {
        _toastServiceProvider = toastServiceProvider;
    }

    /// <summary>
    /// A null mesh counts as valid, while a mesh of kind Invalid is rejected without showing a
    /// toast.
    /// </summary>
    public bool IsMeshValid(ITopographyElement mesh)
    {
        if (mesh == null)
        {
            return true;
        }

        if (mesh.Type.Equals(SurfaceKind.Invalid))
        {
            return false;
        }

        return NotHaveTooLargeVertex(mesh);
    }

    private bool NotHaveTooLargeVertex(ITopographyElement mesh)
    {
        // All stops at the first vertex that is too far away; the toast is refreshed once per
        // failed check.
        var result = mesh.GetVerticesList().All(NotHaveTooLargeVertex);

        if (!result)
        {
            _toastServiceProvider.Refresh();
        }

        return result;
    }

    private bool NotHaveTooLargeVertex(XYZ vertex)
    {
        // Vertices at 29999 or more from the origin make the whole mesh invalid.
        return vertex.GetLength() < 29999d;
    }
}
