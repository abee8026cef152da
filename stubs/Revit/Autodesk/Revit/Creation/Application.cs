// Stand-in for the host (Revit API): the application's factory of new objects.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public ProjectPosition NewProjectPosition(double eastWest, double northSouth, double elevation, double angle) => new ProjectPosition(eastWest, northSouth, elevation, angle);
    }
}
