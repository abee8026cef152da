/*
 * Finds every Material in the document whose color is exactly (255,255,255) and sets it to
 * (254,255,255). It then regenerates the document once. With no such material it returns without
 * changing anything.
 */
using Autodesk.Revit.DB;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class MaterialWhitener : ICommitter
{
    public void Commit(Document document)
    {
        Material[] mats = GetWhiteMaterials(document);

        if (mats.Length < 1)
            return;

        Color col = new Color(254, 255, 255);
        foreach (Material mat in mats)
        {
            mat.Color = col;
        }

        document.Regenerate();
    }

    private Material[] GetWhiteMaterials(Document x)
    {
        var mats
            = new FilteredElementCollector(x)
                .OfClass(typeof(Material)).OfType<Material>()
                .Where(this.IsWhiteMaterial)
                .ToArray();

        return mats;
    }

    /// <summary>
    /// Only an exact match on all three channels counts, so a material already set to 254 by Commit
    /// is not selected again.
    /// </summary>
    private bool IsWhiteMaterial(Color x) => x.Red == 255 && x.Green == 255 && x.Blue == 255;

    private bool IsWhiteMaterial(Material x) => this.IsWhiteMaterial(x.Color);

}
