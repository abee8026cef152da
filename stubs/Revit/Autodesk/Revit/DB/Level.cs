// Stand-in for the host (Revit API): a level, held as an element.
namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        public static Level Create(Document document, double elevation) => document.AddElement(new Level { Elevation = elevation });

        public double Elevation { get; set; }

        public double ProjectElevation => Elevation;
    }
}
