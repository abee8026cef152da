/*
 * Save and load calls in pairs that store XYZ point lists and Line lists under a path string and
 * read each kind back by the same path.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.StateSaverNS
{
    internal interface IStateSaver
    {
        void SavePoints(string path, IList<XYZ> points);
        IList<XYZ> GetPoints(string path);
        void SaveLines(string path, IList<Line> lines);
        IList<Line> GetLines(string path);
    }
}
