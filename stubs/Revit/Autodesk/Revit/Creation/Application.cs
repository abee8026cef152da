// Stand-in for the host (Revit API): the host's factory of application-level objects.
using Autodesk.Revit.DB;
namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public CurveLoopsProfile NewCurveLoopsProfile(CurveArrArray profile) => new CurveLoopsProfile { Profile = profile };
        public CategorySet NewCategorySet() => new CategorySet();
        public InstanceBinding NewInstanceBinding(CategorySet categories) => new InstanceBinding(categories);
        public TypeBinding NewTypeBinding(CategorySet categories) => new TypeBinding(categories);
        public ProjectPosition NewProjectPosition(double eastWest, double northSouth, double elevation, double angle) => new ProjectPosition(eastWest, northSouth, elevation, angle);
    }
}
