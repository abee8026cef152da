using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Tags
{
    public interface ITagFacesFactory
    {
        IReadOnlyList<PlanarFace> FindLegendComponentTagFaces(Element legendComponent);
    }
}
