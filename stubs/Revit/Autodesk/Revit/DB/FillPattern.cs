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

        /// <summary>Stand-in only: settable; the host's solid fill is the pattern without grid lines.</summary>
        public bool IsSolidFill { get; set; }

        public string Name { get; set; }

        public FillPatternTarget Target { get; set; }
    }
}
