// Stand-in for the host (Revit API): a fill pattern.
namespace Autodesk.Revit.DB
{
    public class FillPattern
    {
        public FillPattern(string name, FillPatternTarget target)
        {
            Name = name;
            Target = target;
        }

        public string Name { get; set; }

        public FillPatternTarget Target { get; set; }
    }
}
