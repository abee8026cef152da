/*
 * Contract that returns a path, given a starting path and the paths that already exist.
 */
using System.Collections.Generic;

namespace InsertCivilData.Entities.Views.ChangePathViewNS
{
    internal interface IChangePathView
    {
        string GetPath(string iniPath, IList<string> existedPaths);
    }
}
