using Autodesk.Revit.UI;
using System.Linq;

internal sealed class InfoDialog : IResourceReleaser
{

    public InfoDialog()
    {

    }

    public void Release()
    {
        // The text does not come from the translator, so it stays English in every language; the
        // "\r\n" pieces split it into four lines.
        TaskDialog.Show("ArchIntelligence_", "Selected element cannot be used for analysis from outside of Revit" +
            "\r\n" +
            " project or chosen for measurement, because it doesn't have Level or/and Host parameters." +
            "\r\n" +
            " You can add Level parameter to the elements you want, or you can manually create and" +
            "\r\n" +
            " select a Reference Plane or Level to use as Level parameter for measure.");
    }
}
