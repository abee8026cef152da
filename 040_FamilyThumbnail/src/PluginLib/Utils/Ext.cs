using System;

namespace PluginLib.Utils
{
    /// <summary>
    /// The short name under which the thumbnail tool and the wall path tool call the library's general
    /// helpers (GeneralExtensions): the same functions, handed on.
    /// </summary>
    public static class Ext
    {
        public static System.Collections.Generic.List<T> CastToList<T>(object car) => GeneralExtensions.CastToList<T>(car);

        public static string CombinePath(string path, string addedPath) => GeneralExtensions.CombinePath(path, addedPath);

        public static T2 Pipe<T, T2>(T f1, Func<T, T2> f2) => GeneralExtensions.Pipe(f1, f2);
    }
}
