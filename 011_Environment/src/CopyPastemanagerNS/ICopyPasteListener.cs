using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CopyPastemanagerNS.Entities.CopyPasteListenerNS
{
    /// <summary>
    /// What was last copied in the host: the geometry of the copied elements.
    /// </summary>
    internal interface ICopyPasteListener
    {
        IList<GeometryObject> GetGeometryObjects();
    }
}
