// Stand-in for the host (Revit API): where the site lies on the earth, and its geographic coordinate system.
namespace Autodesk.Revit.DB
{
    public class SiteLocation : Element
    {
        /// <summary>The host writes the system's XML definition here; the stand-in holds what was put in.</summary>
        public string GeoCoordinateSystemDefinition { get; set; } = string.Empty;

        public string GeoCoordinateSystemId { get; private set; } = string.Empty;

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public void SetGeoCoordinateSystem(string coordSystem) => GeoCoordinateSystemId = coordSystem;
    }
}
