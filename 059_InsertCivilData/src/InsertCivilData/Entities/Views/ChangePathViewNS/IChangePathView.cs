/*
 * Declares asking for a path, given an initial path and a list of existing paths.
 */
using System.Collections.Generic;

namespace InsertCivilData.Entities.Views.ChangePathViewNS
{
    internal interface IChangePathView
    {
        string GetPath(string iniPath, IList<string> existedPaths);
    }
}
