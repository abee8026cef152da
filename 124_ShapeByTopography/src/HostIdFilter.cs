using Autodesk.Revit.DB;

namespace ShapeByTopography
{
    /// <summary>
    /// Picks the openings hosted by one element.
    /// </summary>
    public class HostIdFilter
    {
        public ElementId HostId;

        public HostIdFilter(HostIdFilter other)
        {
            HostId = other?.HostId;
        }

        public bool IsHostedBy(Opening opening) => opening.Host != null && opening.Host.Id == HostId;
    }
}
