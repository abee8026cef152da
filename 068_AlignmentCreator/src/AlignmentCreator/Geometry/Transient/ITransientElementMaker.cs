using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace AlignmentCreator.Geometry.Transient
{
    /// <summary>
    /// Makes a named direct shape of a category from geometry: SetData, then Execute.
    /// </summary>
    public interface ITransientElementMaker
    {
        void SetData(string elementName, BuiltInCategory builtInCategory, List<GeometryObject> geometryObjects);
        void Execute();
    }
}
