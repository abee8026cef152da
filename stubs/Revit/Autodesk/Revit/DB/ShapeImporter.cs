// Stand-in for the host (Revit API): the host's shape import service (SAT and 3DM files to geometry). The service is not
// available here, as on a host without it: callers ask first (IsServiceAvailable) and convert nothing.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ShapeImporter : IDisposable
    {
        public IList<GeometryObject> Convert(Document document, string filename) =>
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("The shape import service is not available.");

        public void Dispose() { }

        public static bool IsServiceAvailable() => false;
    }
}
