namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;

internal interface ITopoDataWriter
{
  void WriteLineGroups(string name, IList<ITriangle> triangles);
  void WriteLineGroups(string name, IList<List<IRevitLine>> lineGroups);
  IList<List<IRevitLine>> ReadLineGroups();
  void WriteTriangle(string name, ITriangle triangle);
  void WriteLineGroups(string name, IList<IRevitLine> lines);
  IList<IRevitLine> ReadLines(int index);
  void WriteLineGroups(string name, IList<XYZ> points);
  void WriteIndices(IList<double> values, string name);
  void WriteIndices(IList<int> values, string name);
}
