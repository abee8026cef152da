/*
 * Collect takes a flat list of Revit faces and returns a list of face lists.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ResultingSurfaceIoC.Entities.ConnectedFaceCollectorNS;

public interface IConnectedFaceCollector
{
  IList<IList<Face>> Collect(IList<Face> faces);
}
