    /*
     * Tells whether an element is a Revit Toposolid. The check is made only when the running Revit
     * version, read once in the constructor, is above 2023.
     */
    using System.Globalization;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.DB;

namespace ShapeByTopography.Entitites.FiltersFactoryNS
{
    public class FiltersFactory
    {
        private bool isToposolidAvailable;

        public FiltersFactory(UIApplication uiApp)
        {
            int version;

            // Parsed with the invariant culture; if parsing fails the flag keeps its default of
            // false, and IsToposolid then returns false for every element.
            if (int.TryParse(uiApp.Application.VersionNumber, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out version))
            {
                this.isToposolidAvailable = version > 2023;
            }
        }
        public bool IsToposolid(Element element)
    {
        bool result;

        if (!this.isToposolidAvailable)
        {
            result = false;
        }
        else
        {
            result = this.ToposolidFilter(element);
        }

        return result;
    }

    private bool ToposolidFilter(Element element)
    {
        // Exact type comparison, so derived types do not match.
        return element.GetType() == typeof(Toposolid);
    }
}

}
